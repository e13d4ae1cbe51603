/*
 * Campaign behavior that rerolls every volunteer slot of eligible notables when a new game is
 * created and on each daily tick. Each slot's troop is replaced by its male or female version,
 * drawn at random against the configured culture ratio. SyncData saves nothing, so the picks are
 * not persisted.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace MixedGenderTroops
{
    public class FemaleRecruitsCampaignBehavior : CampaignBehaviorBase
    {
        private readonly MixedGenderTroopsConfig _config;
        
        public FemaleRecruitsCampaignBehavior(MixedGenderTroopsConfig config)
        {
            this._config = config;
        }

        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, this.DailyTick);
            CampaignEvents.OnNewGameCreatedEvent3.AddNonSerializedListener(this, this.OnNewGameCreatedEvent3);
        }
        
        
        public void OnNewGameCreatedEvent3()
        {
            Renvarix.Utility.Logger.Log("FemaleRecruitsCampaignBehavior OnNewGameCreatedEvent3");
            UpdateVolunteersOfNotables();
        }
        
        
        public void DailyTick()
        {
             Renvarix.Utility.Logger.Log("FemaleRecruitsCampaignBehavior DailyTick");
            UpdateVolunteersOfNotables();
        }
        
        private void UpdateVolunteersOfNotables()
        {
            foreach (Settlement s in Campaign.Current.Settlements)
            {
                // Towns count only while not rebelling; villages use the rebellion state of their
                // bound town.
                if ((s.IsTown && (s.Town.IsRebeling == false))
                    || (s.IsVillage && (s.Village.Bound.Town.IsRebeling == false)))
                {
                    {
                        foreach (Hero p in s.Notables)
                        {
                            if (p.CanHaveRecruits)
                            {                   
                                for (int i = 0; i < p.VolunteerTypes.Length; i++)
                                {
                                    CharacterObject c = p.VolunteerTypes[i];
                                    // Empty slots and units flagged as belonging to other mods are
                                    // left as they are.
                                    if (c != null && c.IsUnitFromOtherModThatShouldBeIgnored() == false)
                                    {
                                        p.VolunteerTypes[i] = RandomizeGender(c);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A uniform draw in [0, 1] at or below the ratio picks the female version, so a ratio of
        /// 0.3 yields the female about 30 percent of the time. If either version is missing, c
        /// itself is used for that side.
        /// </summary>
        private CharacterObject RandomizeGender(CharacterObject c)
        {
            if (c == null)
            {
                return null;
            }

            double ratio = _config.RatioForCharacterCulture(c);
            
            float f = MBRandom.RandomFloatRanged(0.0f, 1f);
            CharacterObject male = c.GetMaleVersion(Game.Current) ?? c;
            CharacterObject female = c.GetFemaleVersion(Game.Current) ?? c;
            return f > ratio  ? male : female;
        }        

        /// <summary>
        /// Left empty: the behavior keeps no state in save files, and the volunteer slots it
        /// changes are game state it does not store.
        /// </summary>
        public override void SyncData(IDataStore dataStore)
        {
        }
    }
}
