/*
 * Lists the six goods trader string ids, all expected to be male, for characters whose occupation
 * is GoodsTrader; the base class checks and restores their gender.
 */
using System;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;

namespace MixedGenderTroops.Snapshots
{
    class GoodsTraderSnapshot : AbstractSnapshot
    {
        protected override Func<CharacterObject, bool> Selector()
        {
            return c => c.Occupation == Occupation.GoodsTrader;
        }
        protected override List<Snapshot> Get()
        {
            // Builds a new list on each call.
            return new List<Snapshot>
            {
                new Snapshot("merchant_empire", false),
                new Snapshot("merchant_aserai", false),
                new Snapshot("merchant_sturgia", false),
                new Snapshot("merchant_vlandia", false),
                new Snapshot("merchant_battania", false),
                new Snapshot("merchant_khuzait", false)
            };
        }
    }
}
