// Stand-in for the game's TaleWorlds.Library, TaleWorlds.DotNet and TaleWorlds.Localization:
// only what the mod calls, doing the plain work; the host (the example or a test) sets what the game would.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TaleWorlds.Library
{
    public static class BasePath
    {
        /// <summary>The game's folder, holding Modules/; the host sets it.</summary>
        public static string Name { get; internal set; }
    }

    public class MBReadOnlyList<T> : List<T>
    {
        public MBReadOnlyList() { }
        public MBReadOnlyList(IEnumerable<T> items) : base(items) { }
    }

    public class MBBindingList<T> : List<T> { }

    [AttributeUsage(AttributeTargets.Property)]
    public class DataSourcePropertyAttribute : Attribute { }

    public abstract class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public virtual void RefreshValues() { }
    }
}

namespace TaleWorlds.DotNet
{
    public static class Managed
    {
        internal static string VersionStr = "stand-in";
        /// <summary>One "name#version" line for each loaded module; the host sets it.</summary>
        internal static string ModulesVersionStr = "";

        public static string GetVersionStr() => VersionStr;

        public static string GetModulesVersionStr() => ModulesVersionStr;
    }
}

namespace TaleWorlds.Localization
{
    public class TextObject
    {
        internal readonly string Value;

        public TextObject(string value = "")
        {
            Value = value ?? "";
        }

        /// <summary>"{=id}text" reads as its text, as the game shows it.</summary>
        public override string ToString() => Value.StartsWith("{=") && Value.Contains("}") ? Value.Substring(Value.IndexOf('}') + 1) : Value;
    }
}
