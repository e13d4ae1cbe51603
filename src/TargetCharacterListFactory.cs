/*
 * Builds the two lists of characters to change from one base query that drops templates, the
 * player, Special occupations and listed ids or prefixes. Female-copy targets are non-hero
 * soldiers picked by class toggles plus villagers and townsmen of cultures with a positive ratio;
 * in-place targets are lords, notables and merchants picked by toggles. Both first pass the common
 * filters, then TargetCharacters removes duplicates and Validate keeps units found in both lists
 * only in the in-place list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renvarix.Utility;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace MixedGenderTroops
{
  internal class TargetCharacterListFactory
  {
    internal static Func<CharacterObject, bool> DoLordsSelector = c => c.Occupation == Occupation.Lord;
    internal static Func<CharacterObject, bool> DoNotablesSelector = (c => c.Occupation == Occupation.Headman || c.Occupation == Occupation.Gangster || c.Occupation == Occupation.Wanderer);
    internal static Func<CharacterObject, bool> DoMerchantsSelector = (c => c.Occupation == Occupation.ShopKeeper || c.Occupation == Occupation.Tavernkeeper || c.Occupation == Occupation.RuralNotable || c.Occupation == Occupation.Merchant || c.Occupation == Occupation.ArtisanMerchant || c.Occupation == Occupation.PrisonGuard || c.Occupation == Occupation.DesertBandit || c.Occupation == Occupation.Blacksmith || c.Occupation == Occupation.ShopWorker || c.Occupation == Occupation.CaravanGuard);

    /// <summary>
    /// Matched with IsWithPrefix in CreateBaseQuery; ids in ignoredStringIds below must match
    /// exactly.
    /// </summary>
    private static readonly List<string> ignoredPrefixes = new List<string>
    {
      "player_char_creation_",
      "brother_char_creation_",
      "mother_char_creation_",
      "father_char_creation_",
      "tutorial_",
      "villager_infant_",
      "villager_child_",
      "villager_teenager_",
      "townswoman_infant_",
      "townswoman_child_",
      "townswoman_teenager_",
      "townsman_infant_",
      "townsman_child_",
      "townsman_teenager_",
      "weapon_dummy",
      "weapon_practice_stage",
      "gear_dummy",
      "gear_practice_dummy",
      "duel_style_",
    };

    private static readonly List<string> ignoredStringIds = new List<string>
    {
      "main_hero_father",
      "main_hero_mother",
      "crazy_man_test3",
      "main_hero_for_perf",
      "crazy_man_for_perf",
      "archer_for_perf",
      "champion_fighter_for_perf",
      "dead_lord_2_1",
      "dead_lord_2_2",
      "dead_lord_3_1",
      "dead_lord_6_1",
      "dead_lord_6_2",
      "dead_lord_6_3",
      "dead_lord_6_4",
      "battania_lord_lady_battle_equipment_heavy",
      "aserai_lord_lady_battle_equipment_heavy",
      "empire_lord_lady_battle_equipment_heavy",
      "khuzait_lord_lady_battle_equipment_heavy",
      "sturgia_lord_lady_battle_equipment_heavy",
      "vlandia_lord_lady_battle_equipment_heavy",
      "aserai_unarmored_noble_equipment",
      "empire_unarmored_noble_equipment",
      "khuzait_unarmored_noble_equipment",
      "sturgia_unarmored_noble_equipment",
      "vlandia_unarmored_noble_equipment",
      "poacher",
      "hardy_contender",
      "dignified_contender",
      "confident_contender",
      "bold_contender",
    };

    internal static TargetCharacters Create(Game g, MixedGenderTroopsConfig config)
    {
      Logger.Indent("Building female target lists");

      var everythingButStillFiltered = CreateBaseQuery(g);

      var targetsFemale = new TargetCharacterList(everythingButStillFiltered);
      // Both lists start from the same query, but ApplyFilter reassigns only its own list's
      // Source, so filters on one never narrow the other.
      var targetsInplace = new TargetCharacterList(everythingButStillFiltered);

      Logger.Log($"Pre filter targets: {targetsFemale.Count}/{targetsInplace.Count}");

      ApplyFemaleVerion(targetsFemale, config);
      ApplyInplaceFemale(targetsInplace, config);

      var tc = new TargetCharacters(targetsFemale, targetsInplace);

      tc.Validate();

      Logger.Undent($"Done building lists: {tc.Targets.Count}/{tc.InPlaceTargets.Count}");
      return tc;
    }

    private static void ApplyFemaleVerion(TargetCharacterList targets, MixedGenderTroopsConfig config)
    {
      Logger.Log($"Applying female version filters, pre count is: {targets.Count}");
      ApplyCommonFilters(targets, config);

      // These run after ApplyCommonFilters, so units named in TargetUnitsList are already added
      // even if they are heroes, lords or bandits.
      targets.ApplyFilter(c => !c.IsHero);
      targets.ApplyFilter(c => c.Occupation != Occupation.Headman && c.Occupation != Occupation.Gangster && c.Occupation != Occupation.Lord && c.Occupation != Occupation.Bandit);

      // The four toggles split by IsArcher and IsMounted, so each unit fits one class; a mounted
      // archer matches only DoCavalryArchers, and infantry must also be IsSoldier.
      targets.Apply(config.DoInfantry, c => c.IsSoldier && !c.IsArcher && !c.IsMounted);
      targets.Apply(config.DoArchers, c => c.IsArcher && !c.IsMounted);
      targets.Apply(config.DoCavalry, c => c.IsMounted && !c.IsArcher);
      targets.Apply(config.DoCavalryArchers, c => c.IsMounted && c.IsArcher);

      // Villagers and townsmen of cultures with a ratio above 0 are added whatever the class
      // toggles; soldiers come only through the toggles above.
      foreach (var cs in config.CultureSettings.Where(c => c.Ratio > 0))
      {
        // A culture with ratio 0.005 passes the check above, but with DoAllCultures off its units
        // were already filtered out for being below 0.01, so nothing is added.
        targets.Apply(isEnabled: true, selector: c => c.Culture?.StringId == cs.Culture && (c.Occupation == Occupation.Villager || c.Occupation == Occupation.Townsman));
      }

      Logger.Log($"Post filter targets: {targets.Count}");
    }

    private static void ApplyInplaceFemale(TargetCharacterList targets, MixedGenderTroopsConfig config)
    {
      Logger.Log($"Applying inplace filters, pre count is: {targets.Count}");
      ApplyCommonFilters(targets, config);

      targets.Apply(config.DoLords, DoLordsSelector);
      targets.Apply(config.DoNotables, DoNotablesSelector);
      targets.Apply(config.DoMerchants, DoMerchantsSelector);

      Logger.Log($"Post filter targets: {targets.Count}");
    }

    internal static IQueryable<CharacterObject> CreateBaseQuery(Game g)
    {
      return g.ObjectManager.GetObjectTypeList<CharacterObject>().AsQueryable()
              .Where(c => !c.IsChildTemplate
                       && !c.IsTemplate
                       && !c.IsPlayerCharacter
                       && c.Occupation != Occupation.Special)
              .Where(c => !ignoredPrefixes.Any(pf => c.IsWithPrefix(pf)))
              .Where(c => !ignoredStringIds.Any(si => c.StringId == si));
    }

    private static void ApplyCommonFilters(TargetCharacterList targets, MixedGenderTroopsConfig config)
    {
      var others = targets.Source.Where(c => c.IsUnitFromOtherModThatShouldBeIgnored()).Select(c => c.StringId);
      if (others.Any()) Logger.Log("Ignoring units from other mods: " + String.Join(", ", others));
      targets.ApplyFilter(c => !c.IsUnitFromOtherModThatShouldBeIgnored());

      // Ids are lowercased before lookup, so entries must be lowercase to match; this Apply
      // precedes the exclusion and culture filters, so an explicitly targeted unit stays even if
      // excluded.
      targets.Apply(config.TargetUnitsList?.Any() == true, c => config.TargetUnitsList.Contains(c.StringId.ToLower()));
      targets.ApplyFilter(config.ExcludedUnitsList?.Any() == true, c => !config.ExcludedUnitsList.Contains(c.StringId.ToLower()));

      if (!config.DoAllCultures)
      {
        foreach (var cultureSetting in config.CultureSettings)
        {
          // Ratios under 0.01 remove that culture's units, while 0.01 itself is kept; units with
          // no culture compare as null and are never removed here.
          if (cultureSetting.Ratio < 0.01)
          {
            targets.ApplyFilter(c => c.Culture?.StringId != cultureSetting.Culture);
          }
        }
      }
    }
  }
}
