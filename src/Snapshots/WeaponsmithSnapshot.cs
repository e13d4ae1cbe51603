/*
 * Records the six faction weaponsmith templates as male, from weaponsmith_empire through
 * weaponsmith_khuzait, and selects characters by the Weaponsmith occupation. It does not override
 * Validate, so the base class's behavior applies to these entries.
 */
using System;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;

namespace MixedGenderTroops.Snapshots
{
    internal class WeaponsmithSnapshot
        : AbstractSnapshot
    {
        protected override Func<CharacterObject, bool> Selector()
        {
            return c => c.Occupation == Occupation.Weaponsmith;
        }

        protected override List<Snapshot> Get()
        {
            return new List<Snapshot>() {
                new Snapshot("weaponsmith_empire", false),
                new Snapshot("weaponsmith_aserai", false),
                new Snapshot("weaponsmith_sturgia", false),
                new Snapshot("weaponsmith_vlandia", false),
                new Snapshot("weaponsmith_battania", false),
                new Snapshot("weaponsmith_khuzait", false)
            };
        }
    }
}
