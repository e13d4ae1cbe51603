/*
 * Lists the six armorer string ids, all expected to be male, for characters whose occupation is
 * Armorer; the base class checks and restores their gender.
 */
using System;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;

namespace MixedGenderTroops.Snapshots
{
    class ArmorerSnapshot : AbstractSnapshot
    {
        protected override Func<CharacterObject, bool> Selector()
        {
            return c => c.Occupation == Occupation.Armorer;
        }
        protected override List<Snapshot> Get()
        {
            // Builds a new list on each call.
            return new List<Snapshot>
            {
                new Snapshot("armorer_empire", false),
                new Snapshot("armorer_aserai", false),
                new Snapshot("armorer_sturgia", false),
                new Snapshot("armorer_vlandia", false),
                new Snapshot("armorer_battania", false),
                new Snapshot("armorer_khuzait", false)
            };
        }
    }
}
