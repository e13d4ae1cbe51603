/*
 * Merchant snapshot that records the eight caravan leader templates as male. Its Validate runs the
 * base check first, then also calls ValidateAndAdjust with false on each female merchant for whom
 * HasMaleName returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;

namespace MixedGenderTroops.Snapshots
{
    internal class MerchantSnapshot
        : AbstractSnapshot
    {
        protected override Func<CharacterObject, bool> Selector()
        {
            return c => c.Occupation == Occupation.Merchant;
        }

        protected override List<Snapshot> Get()
        {
            return new List<Snapshot>() {
                new Snapshot("caravan_leader_playerland", false),
                new Snapshot("caravan_leader_empire", false),
                new Snapshot("caravan_leader_sturgia", false),
                new Snapshot("caravan_leader_aserai", false),
                new Snapshot("caravan_leader_vlandia", false),
                new Snapshot("caravan_leader_battania", false),
                new Snapshot("caravan_leader_khuzait", false),
                new Snapshot("caravan_leader_world", false),
            };
        }

        internal override void Validate(IEnumerable<CharacterObject> characters)
        {
            base.Validate(characters);

            // Where is lazy and is run once, by the foreach below.
            var merchants = characters.Where(Selector());

            // Male merchants, and female merchants without a male name, are not passed on here.
            foreach (var merchant in merchants.Where(c => c.IsFemale && HasMaleName(c)))
            {
                ValidateAndAdjust(merchant, false);
            }
        }
    }
}
