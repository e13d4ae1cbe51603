/*
 * Records the six faction shop worker templates as male, from shop_worker_empire to
 * shop_worker_khuzait, and selects characters by the ShopWorker occupation. It does not override
 * Validate, so the base class's behavior applies.
 */
using System;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;

namespace MixedGenderTroops.Snapshots
{
    internal class ShopWorkerSnapshot
        : AbstractSnapshot
    {
        protected override Func<CharacterObject, bool> Selector()
        {
            return c => c.Occupation == Occupation.ShopWorker;
        }

        protected override List<Snapshot> Get()
        {
            return new List<Snapshot>() {
                new Snapshot("shop_worker_empire", false),
                new Snapshot("shop_worker_aserai", false),
                new Snapshot("shop_worker_sturgia", false),
                new Snapshot("shop_worker_vlandia", false),
                new Snapshot("shop_worker_battania", false),
                new Snapshot("shop_worker_khuzait", false),
            };
        }
    }
}
