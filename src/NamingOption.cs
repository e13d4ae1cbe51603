/*
 * Defines three naming choices, numbered 1 to 3 in declaration order.
 */
namespace MixedGenderTroops
{
    public enum NamingOption
    {
        Genderize = 1, AddSuffix, Untouched
    }
}
