/*
 * Holds the two final target lists, deduplicated on construction; Validate resolves overlaps so a
 * unit found in both lists stays only in the in-place list.
 */
using System.Collections.Generic;
using System.Linq;
using Renvarix.Utility;
using TaleWorlds.CampaignSystem;

namespace MixedGenderTroops
{
  internal class TargetCharacters
  {
    internal List<CharacterObject> InPlaceTargets { get; private set; }
    internal List<CharacterObject> Targets { get; private set; }

    internal TargetCharacters(List<CharacterObject> t, List<CharacterObject> ip)
    {
      // To make sure there's no duplicates
      Targets = t.Distinct().ToList();
      // Distinct and Except below compare elements by the type's default equality.
      InPlaceTargets = ip.Distinct().ToList();
    }

    internal void Validate()
    {
      // Overlap is found by StringId, while the Except below removes matching elements by default
      // equality.
      var inPlaceTargets = InPlaceTargets.Where(c => Targets.Any(t => t.StringId == c.StringId));

      if (inPlaceTargets.Any())
      {
        Logger.Log("Dupes for mixed-inplace, doing in-place for these units: " + string.Join(", ", inPlaceTargets.Select(c => c.StringId)));
        Targets = Targets.Except(InPlaceTargets).ToList();
      }
    }
  }
}
