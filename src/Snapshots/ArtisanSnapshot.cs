/*
 * Lists six artisan string ids with mixed expected genders. Beyond the base check, it sets to male
 * every artisan whose string id starts with the CharacterObject type name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;

namespace MixedGenderTroops.Snapshots
{
    class ArtisanSnapshot : AbstractSnapshot
    {
        protected override Func<CharacterObject, bool> Selector()
        {
            return c => c.Occupation == Occupation.Artisan;
        }
        internal override void Validate(IEnumerable<CharacterObject> characters)
        {
            base.Validate(characters);
            // Such characters have no entry in the fixed list, so they are matched by this prefix
            // instead and all set to male.
            foreach(var c in characters.Where(Selector()).Where(c => c.StringId.StartsWith("TaleWorlds.CampaignSystem.CharacterObject")))
            {
                ValidateAndAdjust(c, false);
            }
        }
        protected override List<Snapshot> Get()
        {
            return new List<Snapshot>
            {
                new Snapshot("spc_e3_character_1", false),
                new Snapshot("spc_e3_character_2", true),
                new Snapshot("spc_e3_character_3", false),
                new Snapshot("spc_e3_character_4", false),
                new Snapshot("spc_e3_character_5", true),
                new Snapshot("spc_e3_character_6", false)
            };
        }
    }
}
