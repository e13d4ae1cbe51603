// Stand-in for the game's TaleWorlds.ObjectSystem and TaleWorlds.Core: only what the mod calls,
// doing the plain work; the host (the example or a test) builds the objects the game would load.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.ObjectSystem
{
    public abstract class MBObjectBase
    {
        public string StringId { get; set; }

        public virtual void AfterInitialized() { }
    }

    /// <summary>Registers, finds, lists and unregisters objects by type and id.</summary>
    public class MBObjectManager
    {
        private readonly List<MBObjectBase> _objects = new List<MBObjectBase>();

        public static MBObjectManager Instance { get; internal set; }

        public T RegisterObject<T>(T obj) where T : MBObjectBase
        {
            _objects.Add(obj);
            return obj;
        }

        public void UnregisterObject(MBObjectBase obj) => _objects.Remove(obj);

        public T GetObject<T>(string objectName) where T : MBObjectBase => _objects.OfType<T>().FirstOrDefault(o => o.StringId == objectName);

        public MBReadOnlyList<T> GetObjectTypeList<T>() where T : MBObjectBase => new MBReadOnlyList<T>(_objects.OfType<T>());
    }
}

namespace TaleWorlds.Core
{
    public class Game
    {
        public static Game Current { get; private set; }
        public MBObjectManager ObjectManager { get; } = new MBObjectManager();
        public GameTextManager GameTextManager { get; } = new GameTextManager();

        internal Game()
        {
            Current = this;
            MBObjectManager.Instance = ObjectManager;
        }
    }

    public class GameTextManager
    {
        internal readonly Dictionary<string, string> Texts = new Dictionary<string, string>();

        /// <summary>Reads each &lt;string id text/&gt; of the file; a missing file throws.</summary>
        public void LoadGameTexts(string xmlPath)
        {
            foreach (var s in XDocument.Load(xmlPath).Descendants("string"))
                Texts[(string)s.Attribute("id")] = (string)s.Attribute("text");
        }
    }

    public class InformationMessage
    {
        public string Information { get; }

        public InformationMessage(string information)
        {
            Information = information;
        }
    }

    public static class InformationManager
    {
        /// <summary>The game shows it on screen; the stand-in prints it.</summary>
        public static void DisplayMessage(InformationMessage message) => Console.WriteLine(message.Information);
    }

    public static class MBRandom
    {
        private static readonly Random Random = new Random();

        public static float RandomFloat => (float)Random.NextDouble();

        public static float RandomFloatRanged(float min, float max) => min + RandomFloat * (max - min);

        public static int RandomInt(int max) => Random.Next(max);

        public static int RandomInt(int min, int max) => Random.Next(min, max);

        /// <summary>Rounds up with the chance of the fraction: 2.25 gives 3 one time in four.</summary>
        public static int RoundRandomized(float f)
        {
            var floor = (int)Math.Floor(f);
            return RandomFloat < f - floor ? floor + 1 : floor;
        }
    }

    public enum FormationClass { Infantry, Ranged, Cavalry, HorseArcher }

    public enum FormationPositionPreference { Front, Middle, Back }

    /// <summary>The key of a body: here it holds the hair, beard and tattoo indexes.</summary>
    public struct StaticBodyProperties
    {
        public readonly int Hair, Beard, Tattoo;

        public StaticBodyProperties(int hair, int beard, int tattoo)
        {
            Hair = hair;
            Beard = beard;
            Tattoo = tattoo;
        }
    }

    public struct BodyProperties
    {
        public StaticBodyProperties StaticProperties { get; }

        public BodyProperties(StaticBodyProperties staticProperties)
        {
            StaticProperties = staticProperties;
        }
    }

    public struct DynamicBodyProperties
    {
        public float Age, Weight, Build;
    }

    public class Equipment { }

    /// <summary>Skills, traits and feats by name; each copy gets its own values.</summary>
    public class PropertyOwner
    {
        private readonly Dictionary<string, int> _values = new Dictionary<string, int>();

        public PropertyOwner() { }

        public PropertyOwner(PropertyOwner other)
        {
            if (other != null)
                foreach (var v in other._values)
                    _values[v.Key] = v.Value;
        }
    }

    public class CharacterSkills : PropertyOwner
    {
        public CharacterSkills(CharacterSkills other = null) : base(other) { }
    }

    public class CharacterTraits : PropertyOwner
    {
        public CharacterTraits(CharacterTraits other = null) : base(other) { }
    }

    public class CharacterFeats : PropertyOwner
    {
        public CharacterFeats(CharacterFeats other = null) : base(other) { }
    }

    public class BasicCharacterObject : MBObjectBase
    {
        private CultureObject _culture;
#pragma warning disable CS0169, CS0649 // reached by reflection
        private DynamicBodyProperties _dynamicBodyProperties;
        private bool _isBasicHero;
#pragma warning restore CS0169, CS0649
        private MBReadOnlyList<Equipment> _equipments = new MBReadOnlyList<Equipment>();

        public TextObject Name { get; set; } = new TextObject();
        public float Age { get; set; }
        public bool IsFemale { get; set; }
        public int Level { get; set; }
        public CultureObject Culture { get => _culture; set => _culture = value; }
        public string HairTags { get; set; }
        public string BeardTags { get; set; }
        public string TattooTags { get; set; }
        public FormationClass CurrentFormationClass { get; set; }
        public int DefaultFormationGroup { get; set; }
        public FormationPositionPreference FormationPositionPreference { get; set; }
        public bool IsBasicTroop { get; set; }
        public bool IsSoldier { get; set; }
        public bool IsMounted { get; set; }
        public bool IsArcher { get; set; }
        public StaticBodyProperties StaticBodyPropertiesMin { get; set; }
        public StaticBodyProperties StaticBodyPropertiesMax { get; set; }
        public virtual bool IsHero => _isBasicHero;
        public MBReadOnlyList<Equipment> AllEquipments => _equipments;

        public void Initialize() { }

        public void InitializeEquipmentsOnLoad(List<Equipment> equipments) => _equipments = new MBReadOnlyList<Equipment>(equipments);

        public BodyProperties GetBodyPropertiesMin(bool returnBaseValue = false) => new BodyProperties(StaticBodyPropertiesMin);

        public BodyProperties GetBodyPropertiesMax() => new BodyProperties(StaticBodyPropertiesMax);
    }

    public class ItemCategory : MBObjectBase { }

    public class ItemObject : MBObjectBase
    {
        public enum ItemTypeEnum { Invalid, HeadArmor, BodyArmor }

        public ItemTypeEnum ItemType { get; set; }
        public string MultiMeshName { get; set; }
        public ArmorComponent ArmorComponent { get; set; }
    }

    public class ArmorComponent
    {
        public enum HairCoverTypes { None, All }
        public enum BeardCoverTypes { None, All }

        public HairCoverTypes HairCoverType { get; set; }
        public BeardCoverTypes BeardCoverType { get; set; }
    }
}
