/*
 * Records the single "shop_keeper" template as male and selects characters by the ShopKeeper
 * occupation, leaving Validate to the base class.
 */
using System;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;

namespace MixedGenderTroops.Snapshots
{
    internal class ShopKeeperSnapshot
        : AbstractSnapshot
    {
        protected override Func<CharacterObject, bool> Selector()
        {
            return c => c.Occupation == Occupation.ShopKeeper;
        }

        protected override List<Snapshot> Get()
        {
            return new List<Snapshot>() {
                new Snapshot("shop_keeper", false)
            };
        }
    }
}
