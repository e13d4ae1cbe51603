using System;
using System.IO;
using System.Runtime.CompilerServices;
using MixedGenderTroops;
using Renvarix.Utility;
using Start;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using Xunit;

// The mod's files and options are shared by every test, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MixedGenderTroops.Tests
{
    /// <summary>
    /// The game's part in the tests: the game's folder is the test output, which holds
    /// Modules/MixedGenderTroops/, and Core is called as the game calls it.
    /// </summary>
    internal static class Host
    {
        internal static readonly MBSubModuleBase Module = new Core();

        [ModuleInitializer]
        internal static void SetGameFolder() => BasePath.Name = AppContext.BaseDirectory;

        internal static string Options => PathProvider.ConfigFilePath;

        internal static void LoadModule() => Module.OnSubModuleLoad();

        /// <summary>Writes options.xml as a user would leave it, from the defaults changed by edit.</summary>
        internal static void WriteOptions(Action<MixedGenderTroopsConfig> edit = null)
        {
            var config = new MixedGenderTroopsConfig();
            config.CreateCultureSettingsFromKnownCultures(config.KnownCulturesList);
            edit?.Invoke(config);
            config.Save();
        }

        /// <summary>Starts the example's campaign, new or saved, with these options, as the game does.</summary>
        internal static World Run(bool savedGame = false, Action<MixedGenderTroopsConfig> options = null)
        {
            WriteOptions(options);
            var world = new World(savedGame);
            Logger.ResetLog();
            Module.OnGameInitializationFinished(world.Game);
            Assert.Equal("", ErrorLog);
            return world;
        }

        internal static MixedGenderTroopsConfig ReadOptions() => Serializer.Deserialize<MixedGenderTroopsConfig>(Options);

        internal static string ModLog => File.ReadAllText(PathProvider.LogFilePath);

        internal static string ErrorLog => File.ReadAllText(PathProvider.ErrorFilePath);
    }
}
