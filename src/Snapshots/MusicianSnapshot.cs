/*
 * Records the six faction musician templates as male and selects characters by the Musician
 * occupation. It does not override Validate, so the base class's behavior applies.
 */
using System;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;

namespace MixedGenderTroops.Snapshots
{
    internal class MusicianSnapshot
        : AbstractSnapshot
    {
        protected override Func<CharacterObject, bool> Selector()
        {
            return c => c.Occupation == Occupation.Musician;
        }

        protected override List<Snapshot> Get()
        {
            return new List<Snapshot>() {
                new Snapshot("musician_empire", false),
                new Snapshot("musician_aserai", false),
                new Snapshot("musician_sturgia", false),
                new Snapshot("musician_vlandia", false),
                new Snapshot("musician_battania", false),
                new Snapshot("musician_khuzait", false)
            };
        }
    }
}
