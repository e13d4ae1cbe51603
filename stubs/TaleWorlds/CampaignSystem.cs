// Stand-in for the game's TaleWorlds.CampaignSystem and Helpers: only what the mod calls, doing the
// plain work; the host (the example or a test) builds the campaign and fires its events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem
{
    public enum Occupation
    {
        NotAssigned, Wanderer, Bandit, Gangster, GangLeader, Artisan, ArtisanMerchant, Merchant, Headman, RuralNotable,
        Lord, Villager, Townsman, Soldier, Special, ShopKeeper, Tavernkeeper, PrisonGuard, DesertBandit,
        Blacksmith, ShopWorker, CaravanGuard, Armorer, GoodsTrader, HorseTrader, Musician, Weaponsmith
    }

    public class CharacterObject : BasicCharacterObject
    {
#pragma warning disable CS0169 // reached by reflection
        private CharacterSkills _characterSkills = new CharacterSkills();
        private CharacterTraits _characterTraits = new CharacterTraits();
        private CharacterFeats _characterFeats = new CharacterFeats();
        private string _originCharacterStringId;
        private CharacterObject _civilianEquipmentTemplate;
        private CharacterObject _battleEquipmentTemplate;
        private object _persona;
#pragma warning restore CS0169

        public CharacterObject[] UpgradeTargets { get; set; }
        public ItemCategory UpgradeRequiresItemFromCategory { get; set; }
        public Occupation Occupation { get; set; }
        public bool IsTemplate { get; set; }
        public bool IsChildTemplate { get; set; }
        public bool IsPlayerCharacter { get; set; }
        public Hero HeroObject { get; internal set; }
        public override bool IsHero => HeroObject != null;
    }

    public class Hero : MBObjectBase
    {
        internal Hero(CharacterObject character)
        {
            StringId = character.StringId;
            CharacterObject = character;
            character.HeroObject = this;
            IsFemale = character.IsFemale;
        }

        public CharacterObject CharacterObject { get; }
        public TextObject Name => CharacterObject.Name;
        public bool IsFemale { get; private set; }
        public CharacterObject Template { get; set; }
        public bool IsNoble { get; set; }
        public bool CanHaveRecruits { get; set; }
        public CharacterObject[] VolunteerTypes { get; } = new CharacterObject[6];

        public void UpdatePlayerGender(bool isFemale) => IsFemale = isFemale;
    }

    public class CultureObject : MBObjectBase
    {
        public CharacterObject BasicTroop { get; set; }
        public CharacterObject EliteBasicTroop { get; set; }
        public CharacterObject MeleeMilitiaTroop { get; set; }
        public CharacterObject MeleeEliteMilitiaTroop { get; set; }
        public CharacterObject RangedMilitiaTroop { get; set; }
        public CharacterObject RangedEliteMilitiaTroop { get; set; }
        public MBReadOnlyList<TextObject> MaleNameList { get; set; }
        public MBReadOnlyList<TextObject> FemaleNameList { get; set; }
    }

    public class Clan : MBObjectBase
    {
        private CharacterObject _basicTroop;

        public CharacterObject BasicTroop { get => _basicTroop; internal set => _basicTroop = value; }
    }

    public class NameGenerator
    {
        public static NameGenerator Current { get; } = new NameGenerator();

        private string[] GetNameListForCulture(CultureObject culture, bool isFemale, bool isNoble)
        {
            return (isFemale ? culture.FemaleNameList : culture.MaleNameList).Select(n => n.Value).ToArray();
        }
    }

    public class Settlement : MBObjectBase
    {
        public Town Town { get; internal set; }
        public Village Village { get; internal set; }
        public bool IsTown => Town != null;
        public bool IsVillage => Village != null;
        public List<Hero> Notables { get; } = new List<Hero>();
    }

    public class Town : MBObjectBase
    {
        public bool IsRebeling { get; set; }
        public TownMercenaryData MercenaryData { get; } = new TownMercenaryData();
    }

    public class TownMercenaryData
    {
        public CharacterObject TroopType { get; private set; }
        public int Number { get; private set; }

        public void ChangeMercenaryType(CharacterObject troopType, int number)
        {
            TroopType = troopType;
            Number = number;
        }
    }

    public class Village : MBObjectBase
    {
        public Settlement Bound { get; internal set; }
    }

    public class Campaign
    {
        public enum GameLoadingType { NewCampaign, SavedCampaign }

        public static Campaign Current { get; private set; }
        public GameLoadingType CampaignGameLoadingType { get; }
        public MBReadOnlyList<PartyBase> Parties { get; } = new MBReadOnlyList<PartyBase>();
        public MBReadOnlyList<Settlement> Settlements { get; } = new MBReadOnlyList<Settlement>();
        public CampaignBehaviorManager CampaignBehaviorManager { get; } = new CampaignBehaviorManager();
        public EncyclopediaManager EncyclopediaManager { get; } = new EncyclopediaManager();
        internal CampaignEvents CampaignEvents { get; } = new CampaignEvents();
        /// <summary>From 0 at the start to 1 late in the game; the host sets it.</summary>
        internal float GameProgress { get; set; }

        internal Campaign(GameLoadingType loadingType)
        {
            Current = this;
            CampaignGameLoadingType = loadingType;
        }
    }

    public class CampaignBehaviorManager
    {
        private readonly List<CampaignBehaviorBase> _behaviors = new List<CampaignBehaviorBase>();

        public void AddBehavior(CampaignBehaviorBase behavior)
        {
            _behaviors.Add(behavior);
            behavior.RegisterEvents();
        }
    }

    public class EncyclopediaManager
    {
        /// <summary>One page for each unit, by id.</summary>
        internal List<string> Pages { get; private set; } = new List<string>();

        public void CreateEncyclopediaPages()
        {
            // This stub lists one id for each unit that is not a template, whereas the game's
            // manager builds page objects for whole categories rather than one per unit.
            Pages = Game.Current.ObjectManager.GetObjectTypeList<CharacterObject>().Where(c => !c.IsTemplate).Select(c => c.StringId).ToList();
        }
    }

    public interface IDataStore { }

    public abstract class CampaignBehaviorBase
    {
        public abstract void RegisterEvents();

        public abstract void SyncData(IDataStore dataStore);
    }

    public class MbEvent
    {
        private readonly List<Action> _listeners = new List<Action>();

        /// <summary>
        /// This stub ignores the owner, so listeners cannot be cleared by owner, unlike the game's
        /// MbEvent, which records the owner for ClearListeners.
        /// </summary>
        public void AddNonSerializedListener(object owner, Action action) => _listeners.Add(action);

        internal void Invoke() => _listeners.ForEach(l => l());
    }

    /// <summary>The events of the current campaign, fired by the host.</summary>
    public class CampaignEvents
    {
        private readonly MbEvent _dailyTickEvent = new MbEvent();
        private readonly MbEvent _onNewGameCreatedEvent3 = new MbEvent();

        public static MbEvent DailyTickEvent => Campaign.Current.CampaignEvents._dailyTickEvent;
        public static MbEvent OnNewGameCreatedEvent3 => Campaign.Current.CampaignEvents._onNewGameCreatedEvent3;
    }

    public struct TroopRosterElement
    {
        public CharacterObject Character;
        public int Number, WoundedNumber, Xp;
    }

    /// <summary>Counts troops by character, merging counts of one character and dropping empty entries.</summary>
    public class TroopRoster : IEnumerable<TroopRosterElement>
    {
        private readonly List<TroopRosterElement> _data = new List<TroopRosterElement>();

        public int TotalManCount => _data.Sum(e => e.Number);

        public void AddToCounts(CharacterObject character, int count, bool insertAtFront = false, int woundedCount = 0, int xpChange = 0, bool removeDepleted = true, int index = -1)
        {
            var i = _data.FindIndex(e => e.Character == character);
            if (i < 0)
            {
                i = insertAtFront ? 0 : _data.Count;
                _data.Insert(i, new TroopRosterElement { Character = character });
            }
            var element = _data[i];
            element.Number += count;
            element.WoundedNumber += woundedCount;
            element.Xp += xpChange;
            _data[i] = element;
            if (removeDepleted && element.Number <= 0)
                _data.RemoveAt(i);
        }

        public void RemoveZeroCounts() => _data.RemoveAll(e => e.Number <= 0);

        public IEnumerator<TroopRosterElement> GetEnumerator() => _data.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum RosterTroopState { Active, WoundedInThisBattle, KilledInThisBattle }

    public struct UniqueTroopDescriptor
    {
        internal readonly int Id;

        internal UniqueTroopDescriptor(int id)
        {
            Id = id;
        }
    }

    public struct FlattenedTroopRosterElement
    {
        public CharacterObject Troop { get; }
        public RosterTroopState State { get; }
        public int Xp { get; }
        public UniqueTroopDescriptor Descriptor { get; }
        public int XpGained { get; }

        public FlattenedTroopRosterElement(CharacterObject troop, RosterTroopState state, int xp, UniqueTroopDescriptor descriptor, int xpGained)
        {
            Troop = troop;
            State = state;
            Xp = xp;
            Descriptor = descriptor;
            XpGained = xpGained;
        }
    }

    /// <summary>One element for each troop of a battle, each with its own descriptor.</summary>
    public class FlattenedTroopRoster : IEnumerable<FlattenedTroopRosterElement>
    {
        private static int _lastDescriptor;
        private readonly List<FlattenedTroopRosterElement> _elements = new List<FlattenedTroopRosterElement>();

        /// <summary>An element with no descriptor (the default) gets a new one.</summary>
        public void Add(IEnumerable<FlattenedTroopRosterElement> elements)
        {
            foreach (var e in elements)
                _elements.Add(e.Descriptor.Id != 0 ? e : new FlattenedTroopRosterElement(e.Troop, e.State, e.Xp, new UniqueTroopDescriptor(++_lastDescriptor), e.XpGained));
        }

        public void Remove(UniqueTroopDescriptor descriptor) => _elements.RemoveAll(e => e.Descriptor.Id == descriptor.Id);

        public IEnumerator<FlattenedTroopRosterElement> GetEnumerator() => _elements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PartyTemplateStack
    {
        public CharacterObject Character;
        public int MinValue, MaxValue;

        public PartyTemplateStack(CharacterObject character, int minValue, int maxValue)
        {
            Character = character;
            MinValue = minValue;
            MaxValue = maxValue;
        }
    }

    public class PartyTemplateObject : MBObjectBase
    {
        public List<PartyTemplateStack> Stacks { get; } = new List<PartyTemplateStack>();
    }

    public class PartyBase
    {
        internal PartyBase(MobileParty mobileParty)
        {
            MobileParty = mobileParty;
            MemberRoster = mobileParty.MemberRoster;
            PrisonRoster = mobileParty.PrisonRoster;
        }

        public MobileParty MobileParty { get; }
        public TroopRoster MemberRoster { get; }
        public TroopRoster PrisonRoster { get; }
    }

    public class MobileParty
    {
        public enum PartyTypeEnum { Default, Lord, Bandit }

        internal MobileParty()
        {
            Party = new PartyBase(this);
        }

        public PartyBase Party { get; }
        public TroopRoster MemberRoster { get; } = new TroopRoster();
        public TroopRoster PrisonRoster { get; } = new TroopRoster();

        public void AddElementToMemberRoster(CharacterObject element, int numberToAdd, bool insertAtFront = false)
        {
            MemberRoster.AddToCounts(element, numberToAdd, insertAtFront);
        }

        /// <summary>The game's own fill: each stack between its MinValue and MaxValue, the party kept under
        /// troopNumberLimit where one is given. Not inlined, so that a Harmony patch reaches every call.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FillPartyStacks(PartyTemplateObject pt, PartyTypeEnum partyType, int troopNumberLimit = -1)
        {
            foreach (var stack in pt.Stacks)
            {
                var number = MBRandom.RandomInt(stack.MinValue, stack.MaxValue + 1);
                if (troopNumberLimit >= 0)
                    number = Math.Min(number, troopNumberLimit - MemberRoster.TotalManCount);
                if (number > 0)
                    AddElementToMemberRoster(stack.Character, number);
            }
        }
    }

    public class MapEventParty
    {
        private readonly TroopRoster _casualtiesInBattle = new TroopRoster();

        internal MapEventParty(PartyBase party)
        {
            Party = party;
            PartyToReceiveLoot = party;
        }

        public PartyBase Party { get; }
        public PartyBase PartyToReceiveLoot { get; internal set; }
        public FlattenedTroopRoster Troops { get; } = new FlattenedTroopRoster();
        internal TroopRoster CasualtiesInBattle => _casualtiesInBattle;
    }

    public class MapEventSide
    {
        public List<MapEventParty> PartyRecs { get; } = new List<MapEventParty>();
    }

    public class MapEvent : MBObjectBase
    {
        public List<PartyBase> InvolvedParties { get; } = new List<PartyBase>();
        public MapEventSide AttackerSide { get; } = new MapEventSide();
        public MapEventSide DefenderSide { get; } = new MapEventSide();
    }
}

namespace Helpers
{
    public static class MiscHelper
    {
        public static float GetGameProcess() => TaleWorlds.CampaignSystem.Campaign.Current.GameProgress;
    }
}
