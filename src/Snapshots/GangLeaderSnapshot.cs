/*
 * Gives gang leaders no fixed ids. Instead, every female gang leader whose name contains a word
 * from her culture's name list is set to male.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;

namespace MixedGenderTroops.Snapshots
{
    class GangLeaderSnapshot : AbstractSnapshot
    {
        protected override Func<CharacterObject, bool> Selector()
        {
            return c => c.Occupation == Occupation.GangLeader;
        }
        protected override List<Snapshot> Get()
        {
            return EMPTY_LIST;
        }
        internal override void Validate(IEnumerable<CharacterObject> characters)
        {
            // The base pass does nothing here because Get returns the shared empty list.
            base.Validate(characters);
            foreach(var c in characters.Where(Selector()))
            {
                if(c.IsFemale)
                {
                    if(HasMaleName(c))
                    {
                        ValidateAndAdjust(c, false);
                    }
                }
            }
        }
    }
}
