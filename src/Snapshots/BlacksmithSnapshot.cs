/*
 * Lists the six blacksmith string ids, all expected to be male, for characters whose occupation is
 * Blacksmith; the base class checks and restores their gender.
 */
using System;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;

namespace MixedGenderTroops.Snapshots
{
    class BlacksmithSnapshot : AbstractSnapshot
    {
        protected override Func<CharacterObject, bool> Selector()
        {
            return c => c.Occupation == Occupation.Blacksmith;
        }
        protected override List<Snapshot> Get()
        {
            // Builds a new list on each call.
            return new List<Snapshot>
            {
                new Snapshot("blacksmith_empire", false),
                new Snapshot("blacksmith_aserai", false),
                new Snapshot("blacksmith_sturgia", false),
                new Snapshot("blacksmith_vlandia", false),
                new Snapshot("blacksmith_battania", false),
                new Snapshot("blacksmith_khuzait", false)
            };
        }
    }
}
