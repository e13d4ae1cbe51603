/*
 * Headman snapshot with no stored entries. Its Validate replaces the base check without calling
 * it: ValidateAndAdjust runs with false on each headman whose id starts with
 * "TaleWorlds.CampaignSystem.CharacterObject".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;

namespace MixedGenderTroops.Snapshots
{
    internal class HeadmanSnapshot
        : AbstractSnapshot
    {
        protected override Func<CharacterObject, bool> Selector()
        {
            return c => c.Occupation == Occupation.Headman;
        }

        protected override List<Snapshot> Get()
        {
            return EMPTY_LIST;
        }

        internal override void Validate(IEnumerable<CharacterObject> characters)
        {
            var headmen = characters.Where(Selector());

            foreach (var headman in headmen.Where(c => c.StringId.StartsWith("TaleWorlds.CampaignSystem.CharacterObject")))
            {
                ValidateAndAdjust(headman, false);
            }
        }
    }
}
