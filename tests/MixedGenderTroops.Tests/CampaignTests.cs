/*
 * These tests run the mod through Host.Run, which returns a World holding the registered objects,
 * party templates and named troops, and then check what the mod left there. The options lambda
 * passed to Host.Run changes the mod's settings before the run. The tests check several things:
 * female copies and their names, how template stacks are split, in-place mode with and without a
 * save, baldness removal, the target lists and the bandit fill patch. Stacks and Roster turn
 * templates and rosters into strings, so one Assert.Equal compares a whole list in order. The
 * static fills counter is the only state the tests here share, and only the patch test reads it.
 */
using System.Linq;
using Start;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using Xunit;

namespace MixedGenderTroops.Tests
{
    /// <summary>A campaign starts with the mod; and the target lists, names and
    /// stack splits they rest on.</summary>
    public class CampaignTests
    {
        /// <summary>
        /// Gives one "id min-max" string per stack, in the template's stack order, such as
        /// "vlandian_recruit 2-5", so an expected array checks ids, ranges and their order all at
        /// once.
        /// </summary>
        internal static string[] Stacks(World world, string template) =>
            world.Template(template).Stacks.Select(s => $"{s.Character.StringId} {s.MinValue}-{s.MaxValue}").ToArray();

        /// <summary>
        /// Joins the entries as "count id" with ", " between them; callers can match just a prefix,
        /// as the saved-game test does with "15 vlandian_recruit, ".
        /// </summary>
        internal static string Roster(TroopRoster roster) => string.Join(", ", roster.Select(e => $"{e.Number} {e.Character.StringId}"));

        [Fact]
        public void NewCampaignGetsFemaleCopiesInMixedPartiesAndChosenLordsFemale()
        {
            // DoLords is on, so lord_1_1 can be checked as made female in place alongside the
            // copies.
            var world = Host.Run(options: c => c.DoLords = true);

            var copy = Assert.Single(world.Objects.GetObjectTypeList<CharacterObject>(), c => c.StringId == "vlandian_recruit__ft_female");
            Assert.True(copy.IsFemale);
            Assert.Equal("Vlandian Female Recruit", copy.Name.ToString());
            Assert.Equal("Battanian Recruit (F)", world.Troop("battanian_recruit__ft_female").Name.ToString());
            // The copy's upgrade targets point to the female copies of the original targets, not
            // to the male troops.
            Assert.Equal(new[] { "vlandian_footman__ft_female", "vlandian_bowman__ft_female" }, copy.UpgradeTargets.Select(t => t.StringId));
            // Each original stack is directly followed by its female copy. Compared with the
            // unsplit 4-10, 2-6 and 1-3 of in-place mode, these expected values show 4-10 becoming
            // 2-5 plus 2-5 and 1-3 becoming 0-2 plus 1-2.
            Assert.Equal(new[] { "vlandian_recruit 2-5", "vlandian_recruit__ft_female 2-5", "vlandian_footman 1-3", "vlandian_footman__ft_female 1-3", "vlandian_bowman 0-2", "vlandian_bowman__ft_female 1-2" },
                Stacks(world, "vlandia_template"));
            // The main hero's party template keeps its single stack, with no copy added.
            Assert.Equal(new[] { "vlandian_recruit 1-1" }, Stacks(world, "main_hero_party_template"));
            Assert.True(world.Troop("lord_1_1").IsFemale);
            Assert.True(world.Troop("lord_1_1").HeroObject.IsFemale);
            // The merchant is not a target, so it stays male.
            Assert.False(world.Merchant.IsFemale);
            // After the run the saved options list the cultures seen, joined by ";".
            Assert.Equal("vlandia;battania", Host.ReadOptions().KnownCultures);
            MetaMesh.GetMultiMesh("vlandian_helmet_mesh", out var helmet);
            MetaMesh.GetMultiMesh("empire_crown_mesh", out var crown);
            // The expected counts are zero meshes left in the Vlandian helmet and both meshes kept
            // in the crown; the multi-mesh table is static, so it keeps what the run set.
            Assert.Equal(0, helmet.MeshCount);
            Assert.Equal(2, crown.MeshCount);
            Assert.Contains("vlandian_recruit__ft_female", world.Campaign.EncyclopediaManager.Pages);
        }

        [Fact]
        public void CopiesAndFemalesInPlaceTakeTheFaceOfTheCulturesTownswoman()
        {
            var world = Host.Run(options: c =>
            {
                c.DoLords = true;
                // With baldness removal off, the hair ends stay as copied, so they can equal the
                // townswoman's exactly.
                c.RemoveBaldness = false;
            });

            var townswoman = world.Troop("townswoman_vlandia");
            foreach (var female in new[] { world.Troop("vlandian_recruit__ft_female"), world.Troop("lord_1_1") })
            {
                // Both a copy and a lord made female in place are expected to carry the
                // townswoman's min and max body keys unchanged.
                Assert.Equal(townswoman.StaticBodyPropertiesMin, female.StaticBodyPropertiesMin);
                Assert.Equal(townswoman.StaticBodyPropertiesMax, female.StaticBodyPropertiesMax);
            }
        }

        [Fact]
        public void BaldnessIsRemovedFromFemalesOnlyKeepingEachEndsBeardAndTattoo()
        {
            var female = new CharacterObject { IsFemale = true, StaticBodyPropertiesMin = new StaticBodyProperties(0, 2, 1), StaticBodyPropertiesMax = new StaticBodyProperties(20, 4, 3) };
            var bald = new CharacterObject { IsFemale = true, StaticBodyPropertiesMin = new StaticBodyProperties(0, 0, 0), StaticBodyPropertiesMax = new StaticBodyProperties(0, 0, 0) };
            var male = new CharacterObject { StaticBodyPropertiesMin = new StaticBodyProperties(0, 2, 1) };

            // Works on hand-made characters without a world, so only RemoveBaldness touches them.
            BaldnessRemover.RemoveBaldness(new[] { female, bald, male });

            // Traced from the expected values: the female's min hair goes from 0 to 1 and her max
            // hair from 20 to 16, while beard and tattoo stay the same at each end.
            Assert.Equal(new StaticBodyProperties(1, 2, 1), female.StaticBodyPropertiesMin);
            Assert.Equal(new StaticBodyProperties(16, 4, 3), female.StaticBodyPropertiesMax);
            // An all-zero female gets min hair 1 and max hair 8; the male is left exactly as he
            // was.
            Assert.Equal(new StaticBodyProperties(1, 0, 0), bald.StaticBodyPropertiesMin);
            Assert.Equal(new StaticBodyProperties(8, 0, 0), bald.StaticBodyPropertiesMax);
            Assert.Equal(new StaticBodyProperties(0, 2, 1), male.StaticBodyPropertiesMin);
        }

        [Fact]
        public void InPlaceOnlyModeMakesTheTargetsFemaleAndRemovesCopiesOfASave()
        {
            // With mixed parties off, no female copy should exist, and the targets themselves
            // become female.
            var world = Host.Run(options: c => c.CreateMixedParties = false);

            Assert.DoesNotContain(world.Objects.GetObjectTypeList<CharacterObject>(), c => c.StringId.EndsWith(Core.FEMALE_ID_SUFFIX));
            Assert.True(world.Troop("vlandian_recruit").IsFemale);
            Assert.True(world.Troop("vlandian_horseman").IsFemale);
            // The name is kept as it was, with no suffix added, when the troop is changed in
            // place.
            Assert.Equal("Vlandian Recruit", world.Troop("vlandian_recruit").Name.ToString());
            Assert.Equal(16, world.Troop("vlandian_recruit").StaticBodyPropertiesMax.Hair);
            // The stacks keep their full, unsplit ranges.
            Assert.Equal(new[] { "vlandian_recruit 4-10", "vlandian_footman 2-6", "vlandian_bowman 1-3" }, Stacks(world, "vlandia_template"));

            // A second run loads a save; a save's copies must be gone again, while the lord
            // party's roster is expected to begin with 15 of the original recruit.
            var saved = Host.Run(savedGame: true, options: c => c.CreateMixedParties = false);

            Assert.DoesNotContain(saved.Objects.GetObjectTypeList<CharacterObject>(), c => c.StringId.EndsWith(Core.FEMALE_ID_SUFFIX));
            Assert.StartsWith("15 vlandian_recruit, ", Roster(saved.LordParty.MemberRoster));
            Assert.True(saved.Troop("vlandian_recruit").IsFemale);
        }

        [Fact]
        public void BanditPartiesAreFilledByTheModAndOthersByTheGame()
        {
            var world = Host.Run();
            var bandits = new MobileParty();
            var lords = new MobileParty();

            // The game's own fill keeps under the limit; the mod's fill of bandits does not.
            bandits.FillPartyStacks(world.Template("looters_template"), MobileParty.PartyTypeEnum.Bandit, 0);
            lords.FillPartyStacks(world.Template("vlandia_template"), MobileParty.PartyTypeEnum.Lord, 0);

            Assert.InRange(bandits.MemberRoster.TotalManCount, 5, 17);
            // With a last argument of 0, the game's own fill adds no one to the lord party, while
            // the bandit party still gets 5 to 17.
            Assert.Equal(0, lords.MemberRoster.TotalManCount);
            lords.FillPartyStacks(world.Template("vlandia_template"), MobileParty.PartyTypeEnum.Lord);
            // Without that argument, the same template fills the lord party with 7 to 20 men.
            Assert.InRange(lords.MemberRoster.TotalManCount, 7, 20);

            // A postfix under the prefix's own id is applied beside it.
            Renvarix.Utility.HarmonyPatchFactory.Postfix<MobileParty, CampaignTests>("mgt.fixes.fillpartystack", nameof(MobileParty.FillPartyStacks), nameof(CountFill));
            lords.FillPartyStacks(world.Template("vlandia_template"), MobileParty.PartyTypeEnum.Lord);
            // Exactly one postfix call is expected, from the single fill made after the patch.
            Assert.Equal(1, fills);
        }

        /// <summary>
        /// Static, because the postfix is a static method, and the counter is bumped only by
        /// CountFill.
        /// </summary>
        private static int fills;

        private static void CountFill() => fills++;

        [Fact]
        public void TargetListsFollowTheClassTogglesCulturesListsAndIgnoredUnits()
        {
            // Built without Host.Run, so the mod has not run and the lists come from the raw
            // objects. The extra soldier of the Vlandian culture is expected in neither list.
            var world = new World();
            world.Objects.RegisterObject(new CharacterObject { StringId = "chael_nadra_guard", Culture = world.Troop("vlandian_recruit").Culture, Occupation = Occupation.Soldier, IsSoldier = true });
            // Cavalry is off and lords are on, with per-culture settings only. Battania's ratio of
            // 0 keeps its troops out of both lists, the listed mounted archer is a target unit,
            // and vlandian_bowman is excluded.
            var config = new MixedGenderTroopsConfig { DoCavalry = false, DoLords = true, DoAllCultures = false, TargetUnits = "vlandian_mounted_archer", ExcludedUnits = "vlandian_bowman", CultureSettings = new CultureSettings() };
            config.CultureSettings.AddOrUpdate("vlandia", 0.5);
            config.CultureSettings.AddOrUpdate("battania", 0);

            var targets = TargetCharacterListFactory.Create(world.Game, config);

            // Soldiers come only through the class toggles; a listed unit goes in place.
            Assert.Equal(new[] { "vlandian_footman", "vlandian_recruit", "villager_vlandia", "townswoman_vlandia" }, targets.Targets.Select(c => c.StringId));
            // The target unit goes in place even though cavalry is off, and the lord joins it
            // there.
            Assert.Equal(new[] { "vlandian_mounted_archer", "lord_1_1" }, targets.InPlaceTargets.Select(c => c.StringId));
        }

        [Theory]
        [InlineData(NamingOption.AddSuffix, "Vlandian Footman (F)")]
        [InlineData(NamingOption.Untouched, "Vlandian Footman")]
        public void CopiesAreNamedByTheNamingOption(NamingOption naming, string name)
        {
            // Only the naming option changes, so only the copy's name can differ between the two
            // cases.
            var world = Host.Run(options: c => c.NamingOption = naming);

            Assert.Equal(name, world.Troop("vlandian_footman__ft_female").Name.ToString());
        }

        [Fact]
        public void StacksAreSplitByEachCulturesRatio()
        {
            // Vlandia's ratio of 1 makes every stack female, and Battania's 0.2 gives a small
            // female share.
            var world = Host.Run(options: c =>
            {
                c.DoAllCultures = false;
                c.CultureSettings.AddOrUpdate("vlandia", 1);
                c.CultureSettings.AddOrUpdate("battania", 0.2);
            });

            // At ratio 1 the originals drop out, and each copy takes the full range: 4-10, 2-6 and
            // 1-3.
            Assert.Equal(new[] { "vlandian_recruit__ft_female 4-10", "vlandian_footman__ft_female 2-6", "vlandian_bowman__ft_female 1-3" }, Stacks(world, "vlandia_template"));
            // At 0.2 the female copy gets the smaller part of each range, down to 0-1 for the
            // footmen and bowmen.
            Assert.Equal(new[] { "battanian_recruit 3-8", "battanian_recruit__ft_female 1-2", "battanian_footman 2-5", "battanian_footman__ft_female 0-1", "battanian_bowman 1-2", "battanian_bowman__ft_female 0-1" },
                Stacks(world, "battania_template"));
        }
    }
}
