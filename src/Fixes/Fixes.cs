/*
 * For a loaded save, first corrects the parent genders, then uninstalls suffixed units. In every
 * case it then installs the bandit party-stack patch.
 */
using Renvarix.Utility;
using TaleWorlds.Core;

namespace MixedGenderTroops.Fixes
{
    internal static class Fixes
    {
        internal static void Do(Game g, bool isNewGame)
        {
            Logger.Indent("Applying fixes");

            if (isNewGame == false)
            {
                FixPlayerParentGenders.Do(g);
                FixBuggedSuffix.Do(g);
                FixRemoveOldUnits.Do(g);
            }

            FixFillPartyStacksLimitation.Do();

            Logger.Undent();
        }
    }
}
