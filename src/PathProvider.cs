/*
 * Builds the mod's file paths and caches them. Each property computes its path on first read with
 * Path.Combine and stores it in a static field for later reads. All three files sit under
 * Modules/MixedGenderTroops in the game's base path.
 */
using TaleWorlds.Library;
using System.IO;
using Path = System.IO.Path;

namespace MixedGenderTroops.Utility
{
    public class PathProvider
    {
        private static string _modFolderPath = null;
        public static string ModFolderPath => _modFolderPath ?? (_modFolderPath = Path.Combine(BasePath.Name, "Modules", "MixedGenderTroops"));

        private static string _configFilePath = null;
        /// <summary>
        /// Depends on ModFolderPath, so reading it also fills that cache if it is still empty.
        /// </summary>
        public static string ConfigFilePath => _configFilePath ?? (_configFilePath = Path.Combine(ModFolderPath, "options.xml"));
        private static string _logFilePath = null;
        public static string LogFilePath => _logFilePath ?? (_logFilePath = Path.Combine(ModFolderPath, "mod.log"));
        private static string _errorFilePath = null;
        public static string ErrorFilePath => _errorFilePath ?? (_errorFilePath = Path.Combine(ModFolderPath, "error.log"));
    }
}
