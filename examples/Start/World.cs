/*
 * Builds a small campaign in one constructor. Every unit, hero, culture, template, helmet, town
 * part, clan and battle is registered in the Game's object manager, so that Troop and Template can
 * later fetch them by id. The order matters: the Campaign comes first, the cultures and their
 * troops come before any lookup by troop id, the notables come before their volunteers, and the
 * lord's party comes before the battle party that wraps it. For a saved game,
 * AddWhatAnEarlierRunLeft then adds more units and reassigns slots on top of this base.
 */
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace Start
{
    /// <summary>
    /// The game's part: a small campaign, built as the game would load it. Two cultures, each with troops
    /// of every class in an upgrade tree, villagers and townswomen, a lord; a bandit; helmets; party
    /// templates; a town with a village, notables with volunteers and mercenaries; a clan; a lord's party
    /// and a battle with rosters. A saved game also holds what an earlier run of the mod left in it.
    /// </summary>
    public class World
    {
        /// <summary>
        /// Objects reads this Game's ObjectManager, so this Game is the registry for everything
        /// built here.
        /// </summary>
        public readonly Game Game = new Game();
        public readonly Campaign Campaign;
        public readonly MobileParty LordParty = new MobileParty();
        public readonly MapEvent Battle = new MapEvent { StringId = "battle_1" };
        public readonly MapEventParty BattleParty;
        public readonly Settlement Town = new Settlement { StringId = "town_V1", Town = new Town { StringId = "town_V1_town" } };
        public readonly Settlement Village = new Settlement { StringId = "village_V1", Village = new Village { StringId = "village_V1_village" } };
        public readonly Clan Clan = new Clan { StringId = "clan_vlandia" };
        /// <summary>
        /// Assigned in the constructor and used again by AddWhatAnEarlierRunLeft to fill free
        /// volunteer slots.
        /// </summary>
        public readonly Hero Merchant, Headman;

        public World(bool savedGame = false)
        {
            // Created before anything else; the Campaign constructor sets Campaign.Current, which
            // the CampaignEvents statics read.
            Campaign = new Campaign(savedGame ? Campaign.GameLoadingType.SavedCampaign : Campaign.GameLoadingType.NewCampaign);
            // The people name drives the troop ids: "Vlandian" with "Recruit" gives
            // "vlandian_recruit", and the Troop lookups below depend on that.
            AddCulture("vlandia", "Vlandian", "lord_1_1");
            AddCulture("battania", "Battanian", "lord_1_3");
            var vlandia = Objects.GetObject<CultureObject>("vlandia");

            Unit("main_hero", "You", vlandia, Occupation.Lord).IsPlayerCharacter = true;
            Unit("main_hero_father", "Your father", vlandia, Occupation.Lord);
            Unit("main_hero_mother", "Your mother", vlandia, Occupation.Lord, female: true);
            // The looter is the only unit made through Unit that is marked as a soldier here, so
            // it can fill the looters_template stack of 5 to 12.
            var looter = Unit("looter", "Looter", vlandia, Occupation.Bandit);
            looter.IsSoldier = true;
            Template("looters_template", (looter, 5, 12));
            // Refers to vlandian_recruit, so this line must follow AddCulture.
            Template("main_hero_party_template", (Troop("vlandian_recruit"), 1, 1));

            Helmet("vlandian_helmet");
            Helmet("empire_crown");

            Village.Village.Bound = Town;
            // The town's mercenaries start as 6 Vlandian footmen.
            Town.Town.MercenaryData.ChangeMercenaryType(Troop("vlandian_footman"), 6);
            Merchant = Hero("TaleWorlds.CampaignSystem.CharacterObject_merchant_1", "Aldric", vlandia, Occupation.Merchant);
            Headman = Hero("TaleWorlds.CampaignSystem.CharacterObject_headman_1", "Osric", vlandia, Occupation.Headman);
            // Slots fill from index 0: the merchant gets slots 0 to 2 and the headman gets slots 0
            // and 1, which leaves slot 3 and slot 2 free for the saved-game copies.
            Volunteers(Merchant, Town, "vlandian_recruit", "vlandian_recruit", "vlandian_footman");
            Volunteers(Headman, Village, "vlandian_recruit", "vlandian_bowman");
            Campaign.Settlements.AddRange(new[] { Town, Village });
            // The Town part goes into the object manager rather than the Settlement, and the clan
            // is registered after its BasicTroop is set.
            Objects.RegisterObject(Town.Town);
            Clan.BasicTroop = Troop("vlandian_recruit");
            Objects.RegisterObject(Clan);

            // The lord's party starts with 10 recruits and 5 footmen, and holds 3 Battanian
            // recruits as prisoners.
            LordParty.MemberRoster.AddToCounts(Troop("vlandian_recruit"), 10);
            LordParty.MemberRoster.AddToCounts(Troop("vlandian_footman"), 5);
            LordParty.PrisonRoster.AddToCounts(Troop("battanian_recruit"), 3);
            Campaign.Parties.Add(LordParty.Party);
            // The battle party wraps LordParty.Party, whose rosters are the same objects as the
            // mobile party's.
            BattleParty = new MapEventParty(LordParty.Party);
            // Enumerable.Repeat yields one element three times, each with a default descriptor
            // whose Id is 0, so FlattenedTroopRoster.Add gives each of the three its own new
            // descriptor.
            BattleParty.Troops.Add(Enumerable.Repeat(new FlattenedTroopRosterElement(Troop("vlandian_recruit"), RosterTroopState.Active, 0, default(UniqueTroopDescriptor), 0), 3));
            BattleParty.CasualtiesInBattle.AddToCounts(Troop("vlandian_recruit"), 2);
            Battle.InvolvedParties.Add(LordParty.Party);
            Battle.AttackerSide.PartyRecs.Add(BattleParty);
            Objects.RegisterObject(Battle);

            if (savedGame)
                AddWhatAnEarlierRunLeft();
        }

        public MBObjectManager Objects => Game.ObjectManager;

        public CharacterObject Troop(string id) => Objects.GetObject<CharacterObject>(id);

        public PartyTemplateObject Template(string id) => Objects.GetObject<PartyTemplateObject>(id);

        /// <summary>
        /// Female copies of the mod in rosters, volunteers, mercenaries, culture and clan troops and the
        /// battle, one that the options no longer target (the looter's), old "_f" and "__ft-female" units,
        /// lords and notables made female, the player's parents swapped, and a companion made from an old
        /// mod template.
        /// </summary>
        private void AddWhatAnEarlierRunLeft()
        {
            var vlandia = Objects.GetObject<CultureObject>("vlandia");
            // FemaleCopy registers id + "__ft_female", for example "vlandian_recruit__ft_female".
            var recruit = FemaleCopy("vlandian_recruit");
            var footman = FemaleCopy("vlandian_footman");
            // Registered, but not placed in any roster or slot.
            FemaleCopy("looter");
            // AddToCounts matches entries by character, so each copy gets its own entry: the party
            // ends with 10 recruits, 5 footmen, 4 and 2 of the copies, 2 "_f" footwomen and 1
            // "__ft-female" recruit.
            LordParty.MemberRoster.AddToCounts(recruit, 4);
            LordParty.MemberRoster.AddToCounts(footman, 2);
            LordParty.MemberRoster.AddToCounts(Unit("vlandian_footman_f", "Vlandian Footwoman", vlandia, Occupation.Soldier, female: true), 2);
            LordParty.MemberRoster.AddToCounts(Unit("vlandian_recruit__ft-female", "Vlandian Female Recruit", vlandia, Occupation.Soldier, female: true), 1);
            LordParty.PrisonRoster.AddToCounts(FemaleCopy("battanian_recruit"), 1);
            // Slot 3 is the first slot left free by the merchant's three volunteers.
            Merchant.VolunteerTypes[3] = recruit;
            // Slot 2 is the first slot left free by the headman's two volunteers.
            Headman.VolunteerTypes[2] = footman;
            // Replaces the footman as the mercenary type and keeps the number at 6.
            Town.Town.MercenaryData.ChangeMercenaryType(footman, 6);
            vlandia.BasicTroop = recruit;
            Clan.BasicTroop = recruit;
            // Adds two more battle entries, each given a new descriptor like the first three.
            BattleParty.Troops.Add(Enumerable.Repeat(new FlattenedTroopRosterElement(recruit, RosterTroopState.Active, 0, default(UniqueTroopDescriptor), 0), 2));
            BattleParty.CasualtiesInBattle.AddToCounts(footman, 1);

            // Both flags are set because Hero keeps its own IsFemale, which is copied from the
            // character only when the hero is made.
            foreach (var id in new[] { "lord_1_1", Merchant.StringId, Headman.StringId })
            {
                Troop(id).IsFemale = true;
                Troop(id).HeroObject.UpdatePlayerGender(true);
            }
            // The player's father is made female and the mother male, which swaps the parents.
            Troop("main_hero_father").IsFemale = true;
            Troop("main_hero_mother").IsFemale = false;
            Unit("spc_wanderer_vlandia", "Wanderer", vlandia, Occupation.Wanderer).IsTemplate = true;
            Unit("spc_wanderer_vlandia__mtg_companion", "Wanderer", vlandia, Occupation.Wanderer, female: true).IsTemplate = true;
            // Both wanderers are templates, and the companion's Template points at the
            // "__mtg_companion" one.
            Hero("companion_v", "Elys", vlandia, Occupation.Wanderer, female: true).Template = Troop("spc_wanderer_vlandia__mtg_companion");
        }

        private void AddCulture(string id, string people, string lord)
        {
            var culture = Objects.RegisterObject(new CultureObject
            {
                StringId = id,
                MaleNameList = new MBReadOnlyList<TextObject> { new TextObject("{=m1}Aldric"), new TextObject("{=m2}Osric") },
                FemaleNameList = new MBReadOnlyList<TextObject> { new TextObject("{=f1}Elys"), new TextObject("{=f2}Ida") },
            });
            // Built from the top of the tree down, because each Soldier takes its upgrade targets
            // as units that already exist: the recruit upgrades to footman and bowman, the footman
            // to horseman, and the bowman to mounted archer.
            var horseArcher = Soldier(people, "Mounted Archer", culture, FormationClass.HorseArcher);
            var horseman = Soldier(people, "Horseman", culture, FormationClass.Cavalry);
            var bowman = Soldier(people, "Bowman", culture, FormationClass.Ranged, horseArcher);
            var footman = Soldier(people, "Footman", culture, FormationClass.Infantry, horseman);
            var recruit = Soldier(people, "Recruit", culture, FormationClass.Infantry, footman, bowman);
            culture.BasicTroop = recruit;
            culture.EliteBasicTroop = footman;
            culture.MeleeMilitiaTroop = footman;
            culture.MeleeEliteMilitiaTroop = horseman;
            culture.RangedMilitiaTroop = bowman;
            culture.RangedEliteMilitiaTroop = horseArcher;
            Unit("villager_" + id, people + " Villager", culture, Occupation.Villager);
            var townswoman = Unit("townswoman_" + id, people + " Townswoman", culture, Occupation.Townsman, female: true);
            // Overrides the body range that Unit gives every unit, so this one unit prints
            // different values in Program's Body.
            townswoman.StaticBodyPropertiesMin = new StaticBodyProperties(2, 0, 0);
            townswoman.StaticBodyPropertiesMax = new StaticBodyProperties(18, 1, 2);
            Hero(lord, people + " Lord Aldric", culture, Occupation.Lord).IsNoble = true;
            // For example "vlandia_template"; Program fills the lord's party from it.
            Template(id + "_template", (recruit, 4, 10), (footman, 2, 6), (bowman, 1, 3));
        }

        private CharacterObject Soldier(string people, string rank, CultureObject culture, FormationClass formation, params CharacterObject[] upgrades)
        {
            // "Mounted Archer" becomes "vlandian_mounted_archer" for the Vlandian people:
            // lowercase, with spaces turned into underscores.
            var troop = Unit(people.ToLower() + "_" + rank.ToLower().Replace(' ', '_'), people + " " + rank, culture, Occupation.Soldier);
            troop.IsSoldier = true;
            troop.CurrentFormationClass = formation;
            // The Cavalry and HorseArcher classes are mounted, and the Ranged and HorseArcher
            // classes are archers, so a horse archer is both.
            troop.IsMounted = formation == FormationClass.Cavalry || formation == FormationClass.HorseArcher;
            troop.IsArcher = formation == FormationClass.Ranged || formation == FormationClass.HorseArcher;
            troop.UpgradeTargets = upgrades;
            return troop;
        }

        private CharacterObject Unit(string id, string name, CultureObject culture, Occupation occupation, bool female = false)
        {
            // Every unit gets the same body range, and the object that is registered is the one
            // returned.
            return Objects.RegisterObject(new CharacterObject
            {
                StringId = id,
                Name = new TextObject(name),
                Culture = culture,
                Occupation = occupation,
                IsFemale = female,
                StaticBodyPropertiesMin = new StaticBodyProperties(0, 5, 0),
                StaticBodyPropertiesMax = new StaticBodyProperties(0, 9, 2),
            });
        }

        private Hero Hero(string id, string name, CultureObject culture, Occupation occupation, bool female = false)
        {
            // The unit and the hero share one id, and the Hero constructor links the character's
            // HeroObject back to the hero.
            return Objects.RegisterObject(new Hero(Unit(id, name, culture, occupation, female)));
        }

        private CharacterObject FemaleCopy(string id)
        {
            var male = Troop(id);
            // The copy's name is the male's name + " (F)", for example "Vlandian Recruit (F)";
            // only the culture, occupation and IsSoldier carry over, not the upgrade targets or
            // formation.
            var copy = Unit(id + "__ft_female", male.Name + " (F)", male.Culture, male.Occupation, female: true);
            copy.IsSoldier = male.IsSoldier;
            return copy;
        }

        private void Template(string id, params (CharacterObject, int, int)[] stacks)
        {
            var template = Objects.RegisterObject(new PartyTemplateObject { StringId = id });
            // Each tuple is (troop, min, max), in that order.
            template.Stacks.AddRange(stacks.Select(s => new PartyTemplateStack(s.Item1, s.Item2, s.Item3)));
        }

        private void Helmet(string id)
        {
            // The mesh instance is not kept here, so other code reaches it only through
            // MetaMesh.GetMultiMesh with the name that the item's MultiMeshName holds.
            new MetaMesh(id + "_mesh", id + "_lod0", id + "_lod1");
            Objects.RegisterObject(new ItemObject
            {
                StringId = id,
                ItemType = ItemObject.ItemTypeEnum.HeadArmor,
                MultiMeshName = id + "_mesh",
                ArmorComponent = new ArmorComponent { HairCoverType = ArmorComponent.HairCoverTypes.All, BeardCoverType = ArmorComponent.BeardCoverTypes.All },
            });
        }

        private void Volunteers(Hero notable, Settlement settlement, params string[] troops)
        {
            notable.CanHaveRecruits = true;
            // Troop i goes into slot i; passing more than six troops would throw, since
            // VolunteerTypes has six slots.
            for (var i = 0; i < troops.Length; i++)
                notable.VolunteerTypes[i] = Troop(troops[i]);
            settlement.Notables.Add(notable);
        }
    }
}
