/*
 * Installs a Harmony prefix on MobileParty's FillPartyStacks that fills only bandit parties itself
 * and returns false to skip the original; other party types return true so the game's method runs.
 */
using HarmonyLib;
using Renvarix.Utility;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace MixedGenderTroops.Fixes
{
    internal class FixFillPartyStacksLimitation
    {
        private static readonly string PATCH_ID = "mgt.fixes.fillpartystack";

        internal static void Do()
        {
            Logger.Indent("FillPartyStacksLimitation");

            HarmonyPatchFactory.Prefix<MobileParty, FixFillPartyStacksLimitation>(PATCH_ID, nameof(FillPartyStacks));

            Logger.Undent();
        }

        private static bool FillPartyStacks(MobileParty __instance, PartyTemplateObject pt, MobileParty.PartyTypeEnum partyType, int troopNumberLimit = -1)
        {
            if (partyType != MobileParty.PartyTypeEnum.Bandit)
            {
                return true;
            }

            float gameProcess = Helpers.MiscHelper.GetGameProcess();
            // A game progress of 0 gives 0.33, and a progress of 1 gives 1.0.
            float initGameProcessFactor = 0.33f + 0.67f * gameProcess;
            int randomMode = MBRandom.RandomInt(2);
            float randomFactor = (randomMode == 0) ? MBRandom.RandomFloat : (MBRandom.RandomFloat * MBRandom.RandomFloat * MBRandom.RandomFloat * 4f);
            // Mode 0 yields 0.2 to 1.0. Mode 1 yields 1 to 5, because the product of three random
            // floats times 4 spans 0 to 4.
            float fromOneToTwoValueFactor = (randomMode == 0) ? (randomFactor * 0.8f + 0.2f) : (1f + randomFactor);
            foreach (PartyTemplateStack stack in pt.Stacks)
            {
                float randomStackingValue = MBRandom.RandomFloat;
                // Example: with Min 2, Max 10, progress factor 0.5, factor 1.2 and random 0.5, the
                // size is 2 + 0.5·1.2·0.5·8 = 4.4, which is randomly rounded to 4 or 5.
                float dynamicBalancedStackSize = stack.MinValue + initGameProcessFactor * fromOneToTwoValueFactor * randomStackingValue * (stack.MaxValue - stack.MinValue);
                __instance.AddElementToMemberRoster(stack.Character, MBRandom.RoundRandomized(dynamicBalancedStackSize), false);
            }

            return false;
        }
    }
}
