/*
 * Lists the six horse trader string ids, all expected to be male, for characters whose occupation
 * is HorseTrader; the base class checks and restores their gender.
 */
using System;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;

namespace MixedGenderTroops.Snapshots
{
    class HorseTraderSnapshot : AbstractSnapshot
    {
        protected override Func<CharacterObject, bool> Selector()
        {
            return c => c.Occupation == Occupation.HorseTrader;
        }
        protected override List<Snapshot> Get()
        {
            // Builds a new list on each call.
            return new List<Snapshot>
            {
                new Snapshot("horseMerchant_empire", false),
                new Snapshot("horseMerchant_aserai", false),
                new Snapshot("horseMerchant_sturgia", false),
                new Snapshot("horseMerchant_vlandia", false),
                new Snapshot("horseMerchant_battania", false),
                new Snapshot("horseMerchant_khuzait", false)
            };
        }
    }
}
