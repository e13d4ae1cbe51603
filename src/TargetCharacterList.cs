/*
 * Builds a character list in two stages: ApplyFilter narrows the Source query, while Apply appends
 * Source's current matches to the list itself. A filter therefore affects only Apply calls made
 * after it, never items already added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;

namespace MixedGenderTroops
{
  internal class TargetCharacterList : List<CharacterObject>
  {
    internal IQueryable<CharacterObject> Source { get; private set; }

    internal TargetCharacterList(IQueryable<CharacterObject> source)
    {
      this.Source = source.AsQueryable();
    }

    internal void ApplyFilter(bool isEnabled, Func<CharacterObject, bool> selector)
    {
      if (!isEnabled) return;
      // Passing a Func makes this an in-memory LINQ filter; AsQueryable just rewraps the result so
      // later calls chain the same way.
      this.Source = this.Source.Where(selector).AsQueryable();
    }

    internal void Apply(bool isEnabled, Func<CharacterObject, bool> selector)
    {
      if (!isEnabled) return;
      // Overlapping selectors can add the same character twice; TargetCharacters removes
      // duplicates.
      this.AddRange(this.Source.Where(selector));
    }

    internal void ApplyFilter(Func<CharacterObject, bool> selector)
    {
      this.ApplyFilter(true, selector);
    }
  }
}
