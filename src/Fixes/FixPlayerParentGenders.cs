/*
 * Looks up the player's parent templates by id and forces "main_hero_father" to male and
 * "main_hero_mother" to female, logging each change. A missing object is skipped, and a parent
 * already of the right gender is left alone.
 */
using Renvarix.Utility;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace MixedGenderTroops.Fixes
{
    internal static class FixPlayerParentGenders
    {
        internal static void Do(Game g)
        {
            Logger.Indent("Fix: FixPlayerParentGenders");

            var father = g.ObjectManager.GetObject<CharacterObject>("main_hero_father");
            if (father != null && father.IsFemale)
            {
                Logger.Log("Making father male");
                father.SetIsFemale(false);
            }

            var mother = g.ObjectManager.GetObject<CharacterObject>("main_hero_mother");
            if (mother != null && mother.IsFemale == false)
            {
                Logger.Log("Making mother female");
                mother.SetIsFemale(true);
            }

            Logger.Undent();
        }
    }
}
