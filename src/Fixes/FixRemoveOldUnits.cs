using Renvarix.Utility;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace MixedGenderTroops.Fixes
{
    internal static class FixRemoveOldUnits
    {
        internal static void Do(Game g)
        {
            Logger.Indent("Fix: FixRemoveOldUnits");

            // Character-creation units and ignored units from other mods are left out. Only the
            // trailing "_f" is removed.
            new Uninstaller(g).UninstallUnits(
                c => !CharacterObjectExtensions.IsWithPrefix(c, "player_char_creation")
                  && !CharacterObjectExtensions.IsUnitFromOtherModThatShouldBeIgnored(c)
                  && (CharacterObjectExtensions.IsWithSuffix(c, "_f")),
                c => c.StringId.Substring(0, c.StringId.Length - "_f".Length)
            );

            Logger.Undent();
        }
    }
}
