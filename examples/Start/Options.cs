using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MBOptionScreen.Settings;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Engine.Screens;
using TaleWorlds.GauntletUI.Data;

namespace Start
{
    /// <summary>
    /// The options menu, as a player works it: clicks the mod's entry, sets each KEY=VALUE on the screen
    /// that opens, presses Done (or Cancel, when "cancel" is given) and prints options.xml. A KEY is a
    /// bound property (FemaleRatio=30, DoLords=true), a culture's ratio or check box (vlandia=80,
    /// vlandia=off), or NamingOption with the start of an option's label (NamingOption=Add).
    /// </summary>
    internal static class Options
    {
        internal static void Run(string[] args)
        {
            SettingsBase.Find("MixedGenderTroops").SetEntry("Click this to open the settings", true);
            var screen = ScreenManager.TopScreen;
            var movie = ((GauntletLayer)screen.Layers.Last()).Movies.Last();
            Console.WriteLine($"Opened {screen.GetType().Name} over {movie.DataSource.GetType().Name}.");

            foreach (var arg in args.Where(a => a.Contains('=')))
            {
                var key = arg.Substring(0, arg.IndexOf('='));
                var value = arg.Substring(arg.IndexOf('=') + 1);
                var culture = Find(movie, "CultureList", label => label == "Apply to " + key.Replace('_', ' '));
                if (key == "NamingOption")
                    movie.Click($"NamingOptionsList/{Find(movie, "NamingOptionsList", label => label.StartsWith(value, StringComparison.OrdinalIgnoreCase))}/ExecuteSelectNaming");
                else if (culture >= 0 && (value == "on" || value == "off"))
                    movie.SetValue($"CultureList/{culture}/IsSelected", value == "on");
                else if (culture >= 0)
                    movie.SetValue($"CultureList/{culture}/FemaleRatio", value);
                else
                    movie.SetValue(key, value);
                Console.WriteLine("Set " + arg);
            }
            Console.WriteLine("Checked on the screen: naming " + string.Join(", ", Checked(movie, "NamingOptionsList")) + "; cultures " + string.Join(", ", Checked(movie, "CultureList")));
            var button = args.Contains("cancel") ? "ExecuteCancel" : "ExecuteDone";
            movie.Click(button);
            Console.WriteLine($"Pressed {button}; the screen is {(ScreenManager.TopScreen == screen ? "still open" : "closed")}.");
            Console.WriteLine(File.ReadAllText(Path.Combine(Program.ModuleFolder, "options.xml")));
        }

        private static string[] Checked(GauntletMovie movie, string list) =>
            Entries(movie, list).Where(i => (bool)movie.GetValue($"{list}/{i}/IsSelected")).Select(i => Label(movie, list, i)).ToArray();

        /// <summary>The index of the entry of a bound list whose label fits, or -1.</summary>
        private static int Find(GauntletMovie movie, string list, Func<string, bool> fits) =>
            Entries(movie, list).FirstOrDefault(i => fits(Label(movie, list, i)), -1);

        private static IEnumerable<int> Entries(GauntletMovie movie, string list) => Enumerable.Range(0, ((IList)movie.GetValue(list)).Count);

        private static string Label(GauntletMovie movie, string list, int i) => (string)movie.GetValue($"{list}/{i}/Label");
    }
}
