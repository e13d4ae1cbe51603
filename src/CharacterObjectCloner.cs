/*
 * Builds copies of campaign characters and rebases their face ranges on a culture's townsperson.
 * Members the public API does not expose are reached through reflection handles that are looked up
 * once, when the class is first used, and reused on every call. Clone fills a supplied or fresh
 * character from an original, mostly by straight assignment and reflection copies, and gives the
 * clone its own skill, trait and feat objects. UpdateFaceTemplate overwrites only the body ranges
 * and dynamic body properties of an existing character.
 */
using System.Linq;
using System.Reflection;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.ObjectSystem;
using Renvarix.Utility;
using static Renvarix.Utility.ReflectionTools;

namespace MixedGenderTroops
{
    public class CharacterObjectCloner
    {
        // _upgradeTargets
        private static readonly PropertyInfo upgradeTargetsProperty = GetProperty<CharacterObject>("UpgradeTargets");

        // _upgradeRequiresItemFromCategory
        private static readonly PropertyInfo upgradeRequiresItemFromCategoryProperty = GetProperty<CharacterObject>("UpgradeRequiresItemFromCategory");

        // _characterSkills
        private static readonly FieldInfo characterSkillsField = GetField<CharacterObject>("_characterSkills");

        // _characterTraits
        private static readonly FieldInfo characterTraitsField = GetField<CharacterObject>("_characterTraits");

        // _characterFeats
        private static readonly FieldInfo characterFeatsField = GetField<CharacterObject>("_characterFeats");

        // _originCharacterStringId
        private static readonly FieldInfo originCharacterStringIdField = GetField<CharacterObject>("_originCharacterStringId");

        // _civilianEquipmentTemplate
        private static readonly FieldInfo civilianEquipmentTemplateField = GetField<CharacterObject>("_civilianEquipmentTemplate");

        // _battleEquipmentTemplate
        private static readonly FieldInfo battleEquipmentTemplateField = GetField<CharacterObject>("_battleEquipmentTemplate");

        // Occupation
        private static readonly PropertyInfo occupationProperty = GetProperty<CharacterObject>("Occupation");

        // FormationPositionPreference
        private static readonly PropertyInfo formationPositionPreferenceProperty = GetProperty<CharacterObject>("FormationPositionPreference");

        // IsTemplate
        private static readonly PropertyInfo isTemplateProperty = GetProperty<CharacterObject>("IsTemplate");

        // Persona
        private static readonly FieldInfo personaField = GetField<CharacterObject>("_persona");

        // IsSoldier
        private static readonly PropertyInfo isSoldierProperty = GetProperty<BasicCharacterObject>("IsSoldier");

        // _dynamicBodyProperties;
        private static readonly FieldInfo dynamicBodyPropertiesField = GetField<BasicCharacterObject>("_dynamicBodyProperties");

        // _isBasicHero;
        private static readonly FieldInfo isBasicHeroField = GetField<BasicCharacterObject>("_isBasicHero");

        public static CharacterObject Clone(CharacterObject original, string cloneStringId,
            CharacterObject presumedObject)
        {
            // When presumedObject is given it is filled in place and keeps its own StringId;
            // cloneStringId is used only for a new object.
            var clone = presumedObject ?? new CharacterObject();
            clone.Initialize(); // Hack? All other Character Creation mods do it so I suppose there's good reason
            clone.StringId = presumedObject?.StringId ?? cloneStringId;
            clone.Name = original.Name;
            clone.Age = original.Age;
            clone.IsFemale = original.IsFemale;
            clone.Level = original.Level;
            clone.Culture = original.Culture;
            clone.HairTags = original.HairTags;
            clone.BeardTags = original.BeardTags;
            clone.TattooTags = original.TattooTags;
            clone.CurrentFormationClass = original.CurrentFormationClass;
            clone.DefaultFormationGroup = original.DefaultFormationGroup;
            clone.IsBasicTroop = original.IsBasicTroop;
            clone.StaticBodyPropertiesMin = original.StaticBodyPropertiesMin;
            clone.StaticBodyPropertiesMax = original.StaticBodyPropertiesMax;
            Copy(original, clone, isSoldierProperty);
            Copy(original, clone, isBasicHeroField);
            Copy(original, clone, upgradeRequiresItemFromCategoryProperty);
            // ToArray gives the clone a separate array rather than the original's own upgrade
            // target array.
            Copy(original, clone, upgradeTargetsProperty, original.UpgradeTargets?.ToArray());
            // The origin id is set to the clone's own StringId, not taken from the original.
            Copy(original, clone, originCharacterStringIdField, clone.StringId);
            Copy(original, clone, dynamicBodyPropertiesField);
            Copy(original, clone, formationPositionPreferenceProperty);
            // Occupation is read through its public getter and written through reflection.
            Copy(original, clone, occupationProperty, original.Occupation);
            // Skills, traits and feats are wrapped in new objects built from the original's, so
            // the two characters do not hold the same instances; a value of another type would
            // reach the constructor as null through the as cast.
            characterSkillsField.SetValue(clone, new CharacterSkills(characterSkillsField.GetValue(original) as CharacterSkills));
            characterTraitsField.SetValue(clone, new CharacterTraits(characterTraitsField.GetValue(original) as CharacterTraits));
            characterFeatsField.SetValue(clone,new CharacterFeats(characterFeatsField.GetValue(original) as CharacterFeats));
            Copy(original, clone, civilianEquipmentTemplateField);
            Copy(original, clone, battleEquipmentTemplateField);
            Copy(original, clone, isTemplateProperty);
            Copy(original, clone, personaField);
            // Equipment is set from a new list holding the original's AllEquipments.
            clone.InitializeEquipmentsOnLoad(original.AllEquipments.ToList());
            return clone;        
        }

        /// <summary>
        /// A female takes the body ranges and dynamic body properties of
        /// townswoman_&lt;culture id&gt;, a male those of villager_&lt;culture id&gt;. If that object
        /// is not found, the call only logs and leaves the character as it was.
        /// </summary>
        public static void UpdateFaceTemplate(CharacterObject copy)
        {
            // The id is the prefix plus the culture's StringId, so a female of culture empire
            // looks up townswoman_empire.
            var modTroopTempalteToCopy = copy.IsFemale ? "townswoman_" + copy.Culture.StringId : "villager_" + copy.Culture.StringId;
            var toCopy = MBObjectManager.Instance.GetObject<CharacterObject>(modTroopTempalteToCopy);
            if (toCopy == null)
            {
                Logger.Log($"Unable to update face template, {modTroopTempalteToCopy} not found");
                return;
            }
            // Name, equipment and the other data set by Clone stay as they were; only these three
            // values change.
            copy.StaticBodyPropertiesMin = toCopy.StaticBodyPropertiesMin;
            copy.StaticBodyPropertiesMax = toCopy.StaticBodyPropertiesMax;
            Copy(toCopy, copy, dynamicBodyPropertiesField);
        }
    }
}
