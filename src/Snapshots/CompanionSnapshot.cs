/*
 * Gives AbstractSnapshot a fixed companion table. Selector matches characters whose occupation is
 * Wanderer, and Get returns one Snapshot for each listed companion ID together with a boolean
 * flag.
 */
using System;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;

namespace MixedGenderTroops.Snapshots
{
    class CompanionSnapshot : AbstractSnapshot
    {
        /// <summary>
        /// Matches on occupation alone, so every wanderer qualifies regardless of its ID or
        /// culture.
        /// </summary>
        protected override Func<CharacterObject, bool> Selector()
        {
            return c => c.Occupation == Occupation.Wanderer;
        }
        protected override List<Snapshot> Get()
        {
            // A new list is built on each call. The IDs run from companion_0 to companion_20 but
            // skip companion_4 and companion_19, and each entry's flag is fixed here.
            return new List<Snapshot>
            {
                new Snapshot("companion_0", false),
                new Snapshot("companion_1", false),
                new Snapshot("companion_2", false),
                new Snapshot("companion_3", true),
                new Snapshot("companion_5", false),  
                new Snapshot("companion_6", true),   
                new Snapshot("companion_7", true),   
                new Snapshot("companion_8", false),  
                new Snapshot("companion_9", false),  
                new Snapshot("companion_10", false),
                new Snapshot("companion_11", false), 
                new Snapshot("companion_12", true),  
                new Snapshot("companion_13", false), 
                new Snapshot("companion_14", true),  
                new Snapshot("companion_15", false), 
                new Snapshot("companion_16", false), 
                new Snapshot("companion_17", false), 
                new Snapshot("companion_18", false), 
                new Snapshot("companion_20", false), 
            };
        }
    }
}
