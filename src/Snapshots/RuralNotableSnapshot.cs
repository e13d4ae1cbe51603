/*
 * Rural notable snapshot with an empty stored list. Validate replaces the base check, calling
 * ValidateAndAdjust with false for each rural notable whose id starts with
 * "TaleWorlds.CampaignSystem.CharacterObject" and skipping all others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;

namespace MixedGenderTroops.Snapshots
{
    internal class RuralNotableSnapshot
        : AbstractSnapshot
    {
        protected override Func<CharacterObject, bool> Selector()
        {
            return c => c.Occupation == Occupation.RuralNotable;
        }

        internal override void Validate(IEnumerable<CharacterObject> characters)
        {
            var ruralNotables = characters.Where(Selector());

            foreach (var ruralNotable in ruralNotables.Where(c => c.StringId.StartsWith("TaleWorlds.CampaignSystem.CharacterObject")))
            {
                ValidateAndAdjust(ruralNotable, false);
            }
        }

        protected override List<Snapshot> Get()
        {
            return EMPTY_LIST;
        }
    }
}
