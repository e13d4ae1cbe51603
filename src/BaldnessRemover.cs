/*
 * Rewrites the hair range of female troops so that neither end is hair index 0 and neither end is
 * above a cap. The batch overload applies the single-character overload to each item. Both body
 * property keys are decoded into face generation parameters, new min and max hair indices are
 * worked out, and only an end that changed is re-encoded with its own beard and tattoo and stored
 * back.
 */
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.MountAndBlade;
using Renvarix.Utility;

namespace MixedGenderTroops
{
    internal class BaldnessRemover
    {
        internal static void RemoveBaldness(IEnumerable<CharacterObject> cs, bool alsoAfros = true)
        {
            foreach (CharacterObject c in cs)
            {
                RemoveBaldness(c, alsoAfros);
            }
        }

        internal static void RemoveBaldness(CharacterObject c, bool alsoAfros = true)
        {
            if (!c.IsFemale)
            {
                return;
            }

            var bpmin = c.GetBodyPropertiesMin(false);
            var bpmax = c.GetBodyPropertiesMax();
            var fgpmin = FaceGenerationParams.Create();
            var fgpmax = FaceGenerationParams.Create();
            MBBodyProperties.GetParamsFromKey(ref fgpmin, bpmin, false);
            MBBodyProperties.GetParamsFromKey(ref fgpmax, bpmax, false);

            int newMin = fgpmin._currentHair;
            int newMax = fgpmax._currentHair;
            // A low end of 0 is raised: with both ends at 0 the range becomes 1..8, and with a
            // nonzero high end only the low end becomes 1.
            if (fgpmin._currentHair == 0)
            {
                if (fgpmax._currentHair == 0)
                {
                    newMin = 1;
                    newMax = 8;
                }
                else
                {
                    newMin = 1;
                }
            }
            else if (fgpmax._currentHair == 0)
            {
                Logger.LogWarning($"Troop {c.StringId} has min hair {fgpmin._currentHair} and max hair {fgpmax._currentHair}");
            }

            // With alsoAfros true the cap is 16, otherwise 19. Example with cap 16, min 18, max
            // 20: the first check gives 10..16, the second sets max to 16 again, and the result is
            // 10..16.
            var maxHair = alsoAfros ? 16 : 19;
            if (fgpmin._currentHair > maxHair)
            {
                newMin = 10;
                newMax = maxHair;
            }

            if (fgpmax._currentHair > maxHair)
            {
                newMax = maxHair;
                // A low end exactly at the cap while the high end exceeds it is widened down to
                // 10, giving 10..cap instead of a single value.
                if (fgpmin._currentHair == maxHair)
                {
                    newMin = 10;
                }
            }

            // Change the hair only if we've had to create a new hair stlye
            if (newMin != fgpmin._currentHair)
            {
                MBBodyProperties.SetHair(ref bpmin, newMin, fgpmin._curBeard, fgpmin._curFaceTattoo);
                c.StaticBodyPropertiesMin = bpmin.StaticProperties;
            }

            if (newMax != fgpmax._currentHair)
            {
                MBBodyProperties.SetHair(ref bpmax, newMax, fgpmax._curBeard, fgpmax._curFaceTattoo);
                c.StaticBodyPropertiesMax = bpmax.StaticProperties;
            }
        }
    }
}
