// Stand-in for the options-menu library MBOptionScreen, written from the mod's calls: it finds the
// settings classes of the loaded mods and works their entries as the options menu would.
using System;
using System.Linq;
using System.Reflection;
using MBOptionScreen.Attributes.v2;

namespace MBOptionScreen.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SettingPropertyGroupAttribute : Attribute
    {
        public SettingPropertyGroupAttribute(string groupName, int order = -1, bool isMainToggle = false)
        {
            GroupName = groupName;
        }

        public string GroupName { get; }
    }
}

namespace MBOptionScreen.Attributes.v2
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SettingPropertyBoolAttribute : Attribute
    {
        public SettingPropertyBoolAttribute(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; }
        public bool RequireRestart { get; set; } = true;
    }
}

namespace MBOptionScreen.Settings
{
    public abstract class SettingsBase
    {
        public abstract string ModName { get; }
        public abstract string ModuleFolderName { get; }
        public abstract string Id { get; set; }

        /// <summary>The settings with this id among the loaded assemblies that use this library.</summary>
        public static SettingsBase Find(string id) => AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == typeof(SettingsBase).Assembly.GetName().Name))
            .SelectMany(a => a.GetTypes())
            .Where(t => !t.IsAbstract && typeof(SettingsBase).IsAssignableFrom(t))
            .Select(t => (SettingsBase)Activator.CreateInstance(t))
            .FirstOrDefault(s => s.Id == id);

        /// <summary>Ticks or unticks the check box that the menu shows with this text.</summary>
        public void SetEntry(string displayName, bool value) => GetType().GetProperties()
            .First(p => p.GetCustomAttribute<SettingPropertyBoolAttribute>()?.DisplayName == displayName)
            .SetValue(this, value);
    }

    public abstract class AttributeSettings<T> : SettingsBase where T : SettingsBase
    {
    }
}
