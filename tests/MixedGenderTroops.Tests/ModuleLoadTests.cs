/*
 * Each test drives the module the way the game does, through Host, and then reads back
 * options.xml, the mod log and the error log from their PathProvider paths. Every test shares
 * those files, so each one first deletes or writes the options itself. The last three tests check
 * the Logger indenting and error rules and the Serializer's handling of a good file and a broken
 * one.
 */
using System;
using System.IO;
using System.Linq;
using Renvarix.Utility;
using TaleWorlds.DotNet;
using Xunit;

namespace MixedGenderTroops.Tests
{
    /// <summary>The game loads the module and shows its main menu; and the
    /// Renvarix.Utility rules they rest on.</summary>
    public class ModuleLoadTests
    {
        [Fact]
        public void FirstStartWritesTheDefaultsAndEmptiesTheLogs()
        {
            // With no options file, the first load writes the defaults. That load also creates the
            // files, which are then overwritten with stale text so the second load can be seen to
            // empty both logs.
            File.Delete(Host.Options);
            Host.LoadModule();
            File.WriteAllText(PathProvider.LogFilePath, "old run");
            File.WriteAllText(PathProvider.ErrorFilePath, "old error");

            Host.LoadModule();

            Assert.DoesNotContain("old run", Host.ModLog);
            Assert.DoesNotContain("old error", Host.ErrorLog);
            var options = Host.ReadOptions();
            Assert.Equal(0.5, options.FemaleRatio);
            Assert.True(options.CreateMixedParties);
            // The defaults hold one culture setting for each known culture, in the same order, and
            // every setting starts at 0.5.
            Assert.Equal(options.KnownCulturesList, options.CultureSettings.Select(c => c.Culture));
            Assert.All(options.CultureSettings, c => Assert.Equal(0.5, c.Ratio));
        }

        [Fact]
        public void AnUnreadableFileIsReplacedByTheDefaultsAndItsErrorLogged()
        {
            Host.LoadModule();
            // The file is cut off inside an element, so it cannot be read as XML. The next load
            // must swap in the defaults and write an error that names XML.
            File.WriteAllText(Host.Options, "<MixedGenderTroopsConfig><FemaleRatio>");

            Host.LoadModule();

            Assert.Equal(0.5, Host.ReadOptions().FemaleRatio);
            Assert.Contains("ERROR: ", Host.ErrorLog);
            Assert.Contains("XML", Host.ErrorLog);
        }

        [Fact]
        public void ALaterStartKeepsStoredRatiosAndFillsMissingCultures()
        {
            // A stored global ratio of 0.3 and a vlandia ratio of 0.8 must both survive a load
            // unchanged.
            Host.WriteOptions(c =>
            {
                c.FemaleRatio = 0.3;
                c.CultureSettings.AddOrUpdate("vlandia", 0.8);
            });
            Host.LoadModule();
            var options = Host.ReadOptions();
            Assert.Equal(0.3, options.FemaleRatio);
            Assert.Equal(0.8, options.CultureSettings.Single(c => c.Culture == "vlandia").Ratio);

            // With the culture list emptied, the load adds a setting for each known culture again,
            // which is 16 here.
            Host.WriteOptions(c => c.CultureSettings.Clear());
            Host.LoadModule();
            Assert.Equal(16, Host.ReadOptions().CultureSettings.Count);
        }

        [Fact]
        public void MainMenuLogsTheGameAndModulesShowsTheMessageAndYieldsCompanions()
        {
            Host.WriteOptions(c => c.DoCompanions = true);
            // Entries are separated by newlines and each is written as name#version. "NoVersion"
            // has no '#', so the log shows "????" in place of its version.
            Managed.ModulesVersionStr = "Native#v1.0.0\nMixed Gender Companions#v2.0\nNoVersion";
            var shown = new StringWriter();
            Console.SetOut(shown);
            try
            {
                Logger.ResetLog();
                Host.Module.OnBeforeInitialModuleScreenSetAsRoot();

                Assert.Equal("Loaded Mixed Gender Troops 1.0.0.0", shown.ToString().Trim());
                Assert.Contains("Game version: stand-in", Host.ModLog);
                // The log right-aligns the name in 40 columns and the version in 20 columns. So
                // "v2.0" gets 16 spaces of padding in front of it.
                Assert.Contains($"{"Mixed Gender Companions",40} {"v2.0",20}", Host.ModLog);
                Assert.Contains($"{"NoVersion",40} {"????",20}", Host.ModLog);
                // Because the companions module is in the list, the freshly loaded options have
                // DoCompanions off. The stored file still says true, as the next line checks.
                Assert.False(MixedGenderTroopsConfig.LoadFromFile().DoCompanions);
                Assert.True(Host.ReadOptions().DoCompanions);
            }
            finally
            {
                Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
                // HAS_MGP is static, so it is reset along with the console and the module list,
                // and later tests start from false.
                Core.HAS_MGP = false;
                Managed.ModulesVersionStr = "";
            }
        }

        [Fact]
        public void LoggerNestsByTwoSpacesAndNeverBelowZero()
        {
            Logger.ResetLog();
            // Indent("a") writes "a" at depth 0 and then moves to 2, and Indent() moves to 4.
            // Undent("c") writes "c" at 4 before dropping to 2. The two bare Undent calls go to 0
            // and then stay at 0, so "d" has no indent.
            Logger.Indent("a");
            Logger.Indent();
            Logger.Log("b");
            Logger.Undent("c");
            Logger.Undent();
            Logger.Undent();
            Logger.Log("d");

            Assert.Equal(new[] { "a", "    b", "    c", "d" }, File.ReadAllLines(PathProvider.LogFilePath));
        }

        [Fact]
        public void AnErrorGoesToErrorLogWithAWarningInModLog()
        {
            Logger.ResetLog();
            // The full message goes to error.log with the "ERROR: " prefix. The mod log gets only
            // a one-line warning.
            Logger.LogError("broken");

            Assert.StartsWith("ERROR: broken", Host.ErrorLog);
            Assert.Equal("WARNING: An error has occured, see error.log", File.ReadAllLines(PathProvider.LogFilePath).Single());
        }

        [Fact]
        public void SerializerRoundTripsAndDropsAnUnreadableFile()
        {
            var path = PathProvider.ModFilePath("roundtrip.xml");
            // TargetUnits is split on ';' to give TargetUnitsList, so "a;b" reads back as ["a",
            // "b"].
            var config = new MixedGenderTroopsConfig { NamingOption = NamingOption.AddSuffix, TargetUnits = "a;b", CultureSettings = new CultureSettings() };
            config.CultureSettings.AddOrUpdate("nord", 0.25);

            Serializer.Serialize(path, config);
            var read = Serializer.Deserialize<MixedGenderTroopsConfig>(path);

            Assert.Equal(NamingOption.AddSuffix, read.NamingOption);
            Assert.Equal(new[] { "a", "b" }, read.TargetUnitsList);
            Assert.Equal("nord", read.CultureSettings.Single().Culture);
            Assert.Equal(0.25, read.CultureSettings.Single().Ratio);

            // Deserialize returns null when the file cannot be read, and it also deletes that
            // file.
            File.WriteAllText(path, "not xml");
            Assert.Null(Serializer.Deserialize<MixedGenderTroopsConfig>(path));
            Assert.False(File.Exists(path));
        }
    }
}
