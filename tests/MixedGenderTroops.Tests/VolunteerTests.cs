/*
 * Host.Run starts a new campaign, which adds the volunteer behavior. The tests then fire
 * CampaignEvents by hand to make it roll the notables' volunteers. Volunteers lists the merchant's
 * slots and then the headman's, skips empty slots, and returns their ids.
 */
using System.Linq;
using Start;
using TaleWorlds.CampaignSystem;
using Xunit;

namespace MixedGenderTroops.Tests
{
    /// <summary>The behavior that a campaign start adds rolls the volunteers of notables.</summary>
    public class VolunteerTests
    {
        /// <summary>
        /// Null entries are empty volunteer slots and are left out of the result.
        /// </summary>
        private static string[] Volunteers(World world) =>
            new[] { world.Merchant, world.Headman }.SelectMany(n => n.VolunteerTypes).Where(v => v != null).Select(v => v.StringId).ToArray();

        [Fact]
        public void AtRatioOneANewGameGivesOnlyFemaleVolunteers()
        {
            var world = Host.Run(options: c => c.FemaleRatio = 1);

            // At ratio 1, starting a new game gives every filled slot the female copy of its unit.
            CampaignEvents.OnNewGameCreatedEvent3.Invoke();

            Assert.Equal(new[] { "vlandian_recruit", "vlandian_recruit", "vlandian_footman", "vlandian_recruit", "vlandian_bowman" }.Select(v => v + Core.FEMALE_ID_SUFFIX), Volunteers(world));
        }

        [Fact]
        public void AtRatioZeroADailyTickTurnsFemaleVolunteersMale()
        {
            var world = Host.Run(options: c => c.FemaleRatio = 0);
            // Female copies are put in two slots by hand. At ratio 0 the daily tick must turn them
            // back into their male units.
            world.Merchant.VolunteerTypes[0] = world.Troop("vlandian_recruit__ft_female");
            world.Headman.VolunteerTypes[1] = world.Troop("vlandian_bowman__ft_female");

            CampaignEvents.DailyTickEvent.Invoke();

            Assert.Equal(new[] { "vlandian_recruit", "vlandian_recruit", "vlandian_footman", "vlandian_recruit", "vlandian_bowman" }, Volunteers(world));
        }

        [Fact]
        public void ARebellingTownAndItsVillagesAndNotablesWithoutRecruitsAreLeftAlone()
        {
            var world = Host.Run(options: c => c.FemaleRatio = 1);
            // While the town rebels, the tick turns nothing female, even at ratio 1.
            world.Town.Town.IsRebeling = true;

            CampaignEvents.DailyTickEvent.Invoke();
            Assert.DoesNotContain(Volunteers(world), v => v.EndsWith(Core.FEMALE_ID_SUFFIX));

            world.Town.Town.IsRebeling = false;
            // Once the town stops rebelling, a notable that cannot have recruits still keeps its
            // two slots unchanged.
            world.Headman.CanHaveRecruits = false;
            CampaignEvents.DailyTickEvent.Invoke();
            Assert.Equal(new[] { "vlandian_recruit", "vlandian_bowman" }, world.Headman.VolunteerTypes.Where(v => v != null).Select(v => v.StringId));
        }
    }
}
