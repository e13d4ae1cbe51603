/*
 * Extension helpers that classify characters by StringId and map between a troop and its female
 * counterpart. Every id test returns false for a null character, either through the
 * null-conditional chain or an explicit null check. The gender lookups go through the game's
 * object manager, appending or removing Core.FEMALE_ID_SUFFIX.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.ObjectSystem;
using static Renvarix.Utility.Logger;

namespace MixedGenderTroops
{
    internal static class CharacterObjectExtensions
    {
        internal static bool IsWithSuffix(this CharacterObject c, string suffix)
        {
            return c?.StringId.EndsWith(suffix) ?? false;
        }

        internal static bool IsWithPrefix(this CharacterObject c, string prefix)
        {
            return c?.StringId.StartsWith(prefix) ?? false;
        }

        internal static bool IsFemaleTroopFromMod(this CharacterObject c)
        {
            return c?.StringId.EndsWith(Core.FEMALE_ID_SUFFIX) ?? false;
        }

        internal static bool IsCompanionTemplateFromMod(this CharacterObject c)
        {
            return c?.StringId.EndsWith(CompanionCreator.SUFFIX) ?? false;

        }

        /// <summary>
        /// Matches any id ending in _f unless it starts with player_char_creation_, so recruit_f is
        /// true and player_char_creation_f is false.
        /// </summary>
        internal static bool IsOldFemaleTroopFromMod(this CharacterObject c)
        {
            return c != null
                && !c.StringId.StartsWith("player_char_creation_")
                && c.StringId.EndsWith("_f");
        }

        internal static bool IsUnitFromOtherModThatShouldBeIgnored(this CharacterObject c) 
        {
            return c?.StringId.StartsWith("chael_nadra") ?? false;
        }

        internal static CharacterObject GetFemaleVersion(this CharacterObject c, Game g)
        {
            if (c.IsFemale)
            {
                return c;
            }
            else
            {
                return g.ObjectManager.GetObject<CharacterObject>(c.StringId + Core.FEMALE_ID_SUFFIX);
            }
        }

        internal static CharacterObject GetMaleVersion(this CharacterObject c, Game g)
        {
            if (!c.IsFemale)
            {
                return c;
            }
            else
            {
                // string.Replace removes every occurrence of the suffix in the id, not only a
                // trailing one.
                return g.ObjectManager.GetObject<CharacterObject>(c.StringId.Replace(Core.FEMALE_ID_SUFFIX, string.Empty));
            }
        }

        /// <summary>
        /// When the character belongs to a hero, the hero's gender is updated as well, so the two
        /// stay in step.
        /// </summary>
        internal static void SetIsFemale(this CharacterObject c, bool isFemale)
        {
            c.IsFemale = isFemale;
            if (c.HeroObject != null)
            {
                c.HeroObject.UpdatePlayerGender(isFemale);
            }
        }
    }
}
