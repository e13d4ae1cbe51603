/*
 * Each test opens the mod's options screen through its options-menu entry and then works the
 * GauntletMovie by binding path, with list entries addressed as List/index/Property. Values on
 * screen are percents, while the file stores fractions, so 30 on screen is saved as 0.3. Each test
 * ends with Done or Cancel so that no screen is left open for the next one.
 */
using System.IO;
using System.Linq;
using MBOptionScreen.Settings;
using MixedGenderTroops.Config;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Engine.Screens;
using TaleWorlds.GauntletUI.Data;
using Xunit;

namespace MixedGenderTroops.Tests
{
    /// <summary>The options menu's entry opens the options screen, whose Done saves.</summary>
    public class OptionsScreenTests
    {
        /// <summary>Clicks the mod's entry in the options menu, as a player would.</summary>
        private static GauntletMovie Open()
        {
            Host.LoadModule();
            // Setting the entry's label to true acts as the player's click, and that click pushes
            // the options screen.
            SettingsBase.Find("MixedGenderTroops").SetEntry("Click this to open the settings", true);
            var screen = Assert.IsType<OptionsScreen>(ScreenManager.TopScreen);
            // The screen has exactly one Gauntlet layer, and that layer carries exactly one movie.
            return ((GauntletLayer)screen.Layers.Single()).Movies.Single();
        }

        [Fact]
        public void DoneWritesTheChangedOptionsAndClosesTheScreen()
        {
            Host.WriteOptions();
            var movie = Open();

            movie.SetValue("FemaleRatio", 30);
            movie.SetValue("DoLords", true);
            // Entry 1 of CultureList is vlandia, as the check further down confirms.
            movie.SetValue("CultureList/1/FemaleRatio", 80);
            // Naming option 1 selects AddSuffix.
            movie.Click("NamingOptionsList/1/ExecuteSelectNaming");
            movie.Click("ExecuteDone");

            Assert.Null(ScreenManager.TopScreen);
            var options = Host.ReadOptions();
            Assert.Equal(0.3, options.FemaleRatio);
            Assert.True(options.DoLords);
            Assert.Equal(0.8, options.CultureSettings.Single(c => c.Culture == "vlandia").Ratio);
            Assert.Equal(NamingOption.AddSuffix, options.NamingOption);
        }

        [Fact]
        public void CancelClosesTheScreenAndLeavesTheFile()
        {
            Host.WriteOptions();
            var before = File.ReadAllText(Host.Options);
            var movie = Open();

            movie.SetValue("FemaleRatio", 30);
            movie.Click("NamingOptionsList/2/ExecuteSelectNaming");
            movie.Click("ExecuteCancel");

            Assert.Null(ScreenManager.TopScreen);
            // Cancel must leave the file exactly as it was, even after a ratio change and a naming
            // choice.
            Assert.Equal(before, File.ReadAllText(Host.Options));
        }

        [Fact]
        public void ACultureAtFullRatioShowsCheckedAndTheFirstUntickSetsItToZero()
        {
            Host.WriteOptions(c => c.CultureSettings.AddOrUpdate("vlandia", 1));
            var movie = Open();

            Assert.Equal(true, movie.GetValue("CultureList/1/IsSelected"));
            // A culture stored at ratio 1 shows as ticked. The first untick drops its ratio to 0.
            movie.SetValue("CultureList/1/IsSelected", false);
            Assert.Equal(0, movie.GetValue("CultureList/1/FemaleRatio"));
            movie.Click("ExecuteCancel");
        }

        [Fact]
        public void ChoosingANamingOptionLeavesOnlyItSelected()
        {
            Host.WriteOptions();
            var movie = Open();

            movie.Click("NamingOptionsList/2/ExecuteSelectNaming");

            // Choosing one naming option clears the selection on the other two.
            Assert.Equal(new object[] { false, false, true }, Enumerable.Range(0, 3).Select(i => movie.GetValue($"NamingOptionsList/{i}/IsSelected")));
            movie.Click("ExecuteCancel");
        }

        [Fact]
        public void WithNoKnownCulturesTheScreenListsTheDefaultOnes()
        {
            // With an empty KnownCultures, the screen falls back to the default culture list of 16
            // entries.
            Host.WriteOptions(c => c.KnownCultures = "");
            var movie = Open();

            Assert.Equal(16, ((OptionsViewModel)movie.DataSource).CultureList.Count);
            Assert.Equal("Apply to sea raiders", movie.GetValue("CultureList/7/Label"));
            movie.Click("ExecuteCancel");
        }
    }
}
