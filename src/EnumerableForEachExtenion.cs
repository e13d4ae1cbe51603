/*
 * Adds a List-style ForEach to any IEnumerable, calling the action on each item in order.
 */
using System;
using System.Collections.Generic;

namespace MixedGenderTroops
{
  internal static class EnumerableForEachExtenion
  {
    internal static void ForEach<T>(this IEnumerable<T> enu, Action<T> a)
    {
      foreach (var item in enu)
        a(item);
    }
  }
}
