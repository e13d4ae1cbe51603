/*
 * Extension helpers on CharacterObject that classify characters by their StringId and switch
 * between a troop and its female counterpart. The ID tests return false for a null character
 * instead of throwing. The two lookups ask the game's ObjectManager for the object whose ID
 * differs by Core.FEMALE_ID_SUFFIX.
 */
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace MixedGenderTroops.Utility
{
    static class MixedGenderTroopsCharacterObjectExtensions
    {
        internal static bool IsWithSuffix(this CharacterObject c, string suffix)
        {
            return c?.StringId.EndsWith(suffix) == true;
        }
        internal static bool IsWithPrefix(this CharacterObject c, string prefix)
        {
            return c?.StringId.StartsWith(prefix) == true;
        }
        internal static bool IsFemaleTroopFromMod(this CharacterObject c)
        {
            return c?.StringId.EndsWith(Core.FEMALE_ID_SUFFIX) == true;
        }
        internal static bool IsOldFemaleTroopFromMod(this CharacterObject c)
        {
            // IDs starting with player_char_creation_ are excluded even when they end in _f; any
            // other ID ending in _f counts.
            return (c == null || c.StringId.StartsWith("player_char_creation_"))
                ? false
                : c?.StringId.EndsWith("_f") == true;
        }
        internal static bool IsUnitFromOtherModThatShouldBeIgnored(this CharacterObject c)
        {
            return c?.StringId.StartsWith("chael_nadra") == true;
        }
        internal static CharacterObject GetFemaleVersion(this CharacterObject c, Game g)
        {
            // A character already flagged female is returned unchanged; otherwise the female twin
            // is looked up by appending the suffix to the male ID.
            return c.IsFemale ? c : g.ObjectManager.GetObject<CharacterObject>(c.StringId + Core.FEMALE_ID_SUFFIX);
        }
        internal static CharacterObject GetMaleVersion(this CharacterObject c, Game g)
        {
            return c.IsFemale
                ? g.ObjectManager.GetObject<CharacterObject>(c.StringId.Replace(Core.FEMALE_ID_SUFFIX, String.Empty))
                : c;
        }
        internal static void SetIsFemale(this CharacterObject c, bool isFemale)
        {
            c.IsFemale = isFemale;
            // Keeps a linked hero's gender in step with the character's own flag.
            if (c.HeroObject != null) c.HeroObject.UpdatePlayerGender(isFemale);
        }
    }
}
