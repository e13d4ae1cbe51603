/*
 * Inside an indented log block, hands the uninstaller every character whose id has the
 * "__ft-female" suffix, with each one mapped to its id with every "__ft-female" removed.
 */
using Renvarix.Utility;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace MixedGenderTroops.Fixes
{
    internal static class FixBuggedSuffix
    {
        internal static void Do(Game g)
        {
            Logger.Indent("Fix: FixBuggedSuffix");
            new Uninstaller(g).UninstallUnits(
                c => CharacterObjectExtensions.IsWithSuffix(c, "__ft-female"),
                c => c.StringId.Replace("__ft-female", string.Empty).Replace("__ft-female", string.Empty).Replace("__ft-female", string.Empty)
            );

            Logger.Undent();
        }
    }
}
