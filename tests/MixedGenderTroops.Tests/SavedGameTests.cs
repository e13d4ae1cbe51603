/*
 * Host.Run with savedGame set loads the example's saved campaign, and the mod repairs it when game
 * initialization finishes. Roster and Stacks come from CampaignTests: Roster lists each entry as
 * "count id", separated by ", ". With default options, the lords and notables come back male and
 * the female copies are rebuilt under the __ft_female id. With Uninstall set, every copy is
 * removed and each place that held one points at the male unit again.
 */
using System.Linq;
using TaleWorlds.CampaignSystem;
using Xunit;
using static MixedGenderTroops.Tests.CampaignTests;

namespace MixedGenderTroops.Tests
{
    /// <summary>A saved campaign is repaired, or the mod uninstalled from it.</summary>
    public class SavedGameTests
    {
        [Fact]
        public void ALoadedSaveIsRepairedThenMixedAgain()
        {
            var world = Host.Run(savedGame: true);

            // Under the default options the father and the lord are male again and the mother
            // stays female. The merchant and the headman are male again too.
            Assert.False(world.Troop("main_hero_father").IsFemale);
            Assert.True(world.Troop("main_hero_mother").IsFemale);
            Assert.False(world.Troop("lord_1_1").IsFemale);
            Assert.False(world.Merchant.IsFemale);
            Assert.False(world.Headman.IsFemale);
            // The ids "__ft-female" and "looter__ft_female" must not survive the repair. Only one
            // vlandian_recruit__ft_female may be left, named "Vlandian Female Recruit".
            Assert.Null(world.Troop("vlandian_recruit__ft-female"));
            Assert.Null(world.Troop("looter__ft_female"));
            // The companion's template is a wanderer template that has no __ft id.
            Assert.Equal("spc_wanderer_vlandia", world.Objects.GetObject<Hero>("companion_v").Template.StringId);
            Assert.Single(world.Objects.GetObjectTypeList<CharacterObject>(), c => c.StringId == "vlandian_recruit__ft_female");
            Assert.Equal("Vlandian Female Recruit", world.Troop("vlandian_recruit__ft_female").Name.ToString());
            Assert.NotNull(world.Troop("vlandian_horseman__ft_female"));
        }

        [Fact]
        public void OldUnitsWithTheFSuffixFoldIntoTheirMaleUnit()
        {
            var world = Host.Run(savedGame: true);

            Assert.Null(world.Troop("vlandian_footman_f"));
            // The old _f unit is gone, and its men are counted under vlandian_footman in the
            // lord's party, which now holds 7 of them.
            Assert.Contains("7 vlandian_footman,", Roster(world.LordParty.MemberRoster));
        }

        [Fact]
        public void ASwitchedOnGroupKeepsItsFemales()
        {
            // With lords switched on, the female lord stays female, while the merchant, whose
            // group is off, is still made male.
            var world = Host.Run(savedGame: true, options: c => c.DoLords = true);

            Assert.True(world.Troop("lord_1_1").IsFemale);
            Assert.False(world.Merchant.IsFemale);
        }

        [Fact]
        public void UninstallRestoresGendersAndPutsMaleUnitsWhereCopiesWere()
        {
            var world = Host.Run(savedGame: true, options: c => c.Uninstall = true);

            // After uninstall, no character id holds "__ft" at all.
            Assert.DoesNotContain(world.Objects.GetObjectTypeList<CharacterObject>(), c => c.StringId.Contains("__ft"));
            Assert.False(world.Troop("lord_1_1").IsFemale);
            // Copies in the party roster are merged into the male unit's stack, so the roster
            // starts with 15 vlandian_recruit. Prisoners are merged the same way.
            Assert.StartsWith("15 vlandian_recruit, ", Roster(world.LordParty.MemberRoster));
            Assert.Equal("4 battanian_recruit", Roster(world.LordParty.PrisonRoster));
            // In the battle, all 5 troop slots and the casualty list name male units only.
            Assert.All(world.BattleParty.Troops, t => Assert.Equal("vlandian_recruit", t.Troop.StringId));
            Assert.Equal(5, world.BattleParty.Troops.Count());
            Assert.Equal("2 vlandian_recruit, 1 vlandian_footman", Roster(world.BattleParty.CasualtiesInBattle));
            // Volunteer slots, the culture's and the clan's basic troop, and the template stacks
            // all point at male ids again. The template stacks keep their min-max counts.
            Assert.Equal("vlandian_recruit", world.Merchant.VolunteerTypes[3].StringId);
            Assert.Equal("vlandian_footman", world.Headman.VolunteerTypes[2].StringId);
            Assert.Equal("vlandian_recruit", world.Objects.GetObject<CultureObject>("vlandia").BasicTroop.StringId);
            Assert.Equal("vlandian_recruit", world.Clan.BasicTroop.StringId);
            Assert.Equal(new[] { "vlandian_recruit 4-10", "vlandian_footman 2-6", "vlandian_bowman 1-3" }, Stacks(world, "vlandia_template"));
        }

        [Fact]
        public void UninstallPutsTheTownsMercenariesBackOnTheMaleUnit()
        {
            var world = Host.Run(savedGame: true, options: c => c.Uninstall = true);

            // The town's mercenaries go back to vlandian_footman and keep their number of 6.
            Assert.Equal("vlandian_footman", world.Town.Town.MercenaryData.TroopType.StringId);
            Assert.Equal(6, world.Town.Town.MercenaryData.Number);
        }
    }
}
