/*
 * Hooks the mod into the game's submodule lifecycle. On load it boots settings, logs first-chance
 * exceptions and reads the config; before the main menu it logs the game and submodule versions
 * and sets HAS_MGP. After a campaign finishes initializing, Run reloads the config, records the
 * known cultures, runs snapshot checks and fixes, and on loaded saves may uninstall the mod's
 * female troops. Unless Uninstall is set, ApplyToGame then builds target lists, drops female
 * copies no longer targeted, and creates copies or converts units in place, followed by
 * companions, baldness, helmets and encyclopedia pages.
 */
using Renvarix.Utility;
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace MixedGenderTroops
{
  public class Core : MBSubModuleBase
  {
    /// <summary>
    /// Stripping this suffix from a mod-made female troop's StringId gives the id it is matched
    /// back to, e.g. "archer__ft_female" becomes "archer".
    /// </summary>
    internal static readonly string FEMALE_ID_SUFFIX = "__ft_female";
    /// <summary>
    /// Set to true only when a submodule line's name part equals "Mixed Gender Companions"; nothing
    /// here sets it back to false.
    /// </summary>
    internal static bool HAS_MGP = false;

    protected override void OnSubModuleLoad()
    {
      MixedGenderTroops.Config.SettingsEntry.Boot();

      // Every first-chance exception is logged, including ones later caught;
      // FileNotFoundExceptions for ".XmlSerializers" assemblies are skipped, as XmlSerializer
      // raises and handles these while probing.
      AppDomain.CurrentDomain.FirstChanceException += (e, args) =>
      {
        if (args.Exception is System.IO.FileNotFoundException fe && fe.FileName.Contains(".XmlSerializers"))
          return;

        Logger.LogError(args.Exception);
      };

      base.OnSubModuleLoad();
      Logger.ResetLog();

      // The loaded config is discarded here; Run reads the file again, so edits made before a
      // campaign starts still take effect.
      MixedGenderTroopsConfig.LoadFromFile();
    }

    protected override void OnBeforeInitialModuleScreenSetAsRoot()
    {
      base.OnBeforeInitialModuleScreenSetAsRoot();

      Logger.Log("Game version: " + TaleWorlds.DotNet.Managed.GetVersionStr());

      var modulesVersions = TaleWorlds.DotNet.Managed.GetModulesVersionStr();
      var modules = modulesVersions.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
      Logger.Indent("Loaded submodules:");
      foreach (var module in modules)
      {
        // A line without '#' gets "????" as its version so items[1] exists; with several '#' only
        // the first two parts are printed.
        var items = module.Contains('#') ? module.Split('#') : new[] { module, "????" };
        Logger.Log($"{items[0],40} {items[1],20}");

        if (items[0] == "Mixed Gender Companions")
          Core.HAS_MGP = true;
      }
      Logger.Undent();

      InformationManager.DisplayMessage(new InformationMessage($"Loaded Mixed Gender Troops {typeof(Core).Assembly.GetName().Version}"));
    }

    public override void OnGameInitializationFinished(Game game)
    {
      base.OnGameInitializationFinished(game);

      // Games without a campaign skip Run entirely.
      if (Campaign.Current == null)
      {
        Logger.Log($"OnGameInitializationFinished run skipped since this is a non-campaign state (simulation?)");
        return;
      }

      var st = Campaign.Current.CampaignGameLoadingType;
      Logger.Log($"OnGameInitializationFinished, loading {st}");
      // Errors from Run are logged, not rethrown, so steps finished before the failure stay
      // applied.
      try
      {
        // Only the NewCampaign loading type counts as a new game; any other loading type takes the
        // loaded-save path.
        this.Run(game, st == Campaign.GameLoadingType.NewCampaign);
      }
      catch (Exception e)
      {
        Logger.LogError(e.Message + Environment.NewLine + e.StackTrace);
      }
    }

    private void Run(Game g, bool isNewGame = false)
    {
      Logger.Log($"Adding to game {DateTime.Now}, {g.ObjectManager.GetObjectTypeList<CharacterObject>()?.Count} units, is new game? {isNewGame}");

      var config = MixedGenderTroopsConfig.LoadFromFile();

      Logger.Indent("Options:");
      config.ToLines().ForEach(s => Logger.Log(s));
      Logger.Undent();

      UpdateKnownCulturesInConfig(g, config);

      MixedGenderTroops.Snapshots.SnapshotRunner.CheckSnapshots(g);
      MixedGenderTroops.Fixes.Fixes.Do(g, isNewGame);

      // Snapshots and the uninstall step run only for loaded saves, since a new campaign has no
      // earlier mod units.
      if (!isNewGame)
      {
        MixedGenderTroops.Snapshots.SnapshotRunner.RunForConfig(g, config);

        // With mixed parties off, every mod-made female is removed here, and ApplyToGame then
        // takes the in-place branch instead.
        if (!config.CreateMixedParties || config.Uninstall)
        {
          new Uninstaller(g).UninstallUnits(c => c.IsFemaleTroopFromMod(), c => c.StringId.Replace(Core.FEMALE_ID_SUFFIX, String.Empty));
        }
      }

      if (!config.Uninstall)
      {
        ApplyToGame(g, config);
      }

      Logger.Log($"Added to game {DateTime.Now}");
    }

    private void UpdateKnownCulturesInConfig(Game g, MixedGenderTroopsConfig config)
    {
      var cultures = g.ObjectManager.GetObjectTypeList<CultureObject>().Select(c => c.StringId);
      config.UpdateKnownCultures(cultures);
    }

    private void ApplyToGame(Game g, MixedGenderTroopsConfig config)
    {
      LoadCustomText(g);

      TargetCharacters tc = TargetCharacterListFactory.Create(g, config);

      // Mod-made females whose stripped id no longer appears in Targets, e.g. "archer__ft_female"
      // after "archer" is dropped from the options; this runs for new games too.
      var oldFemalesFromMod = g.ObjectManager.GetObjectTypeList<CharacterObject>().Where(c => c.IsFemaleTroopFromMod() && !tc.Targets.Any(t => t.StringId == c.StringId.Replace(Core.FEMALE_ID_SUFFIX, String.Empty))).ToList();

      if (oldFemalesFromMod.Any())
      {
        Logger.Indent($"Cleaning up {oldFemalesFromMod.Count()} units that are no longer targeted by the options");
        new Uninstaller(g).UninstallUnits(c => oldFemalesFromMod.Any(o => o.StringId == c.StringId), c => c.StringId.Replace(Core.FEMALE_ID_SUFFIX, String.Empty));
        Logger.Undent();
      }

      var newFemales = new System.Collections.Generic.List<CharacterObject>();
      // MakeFemaleInplace runs in both branches over the same targets, differing only in its flag;
      // the recruitment behavior is added only when copies exist.
      if (config.CreateMixedParties)
      {
        Logger.Indent("Doing mixed parties");
        newFemales = FemaleCreator.CreateFemaleVersions(g, tc, config);
        Logger.Log("Adding female recruitment behavior to have recruitable females");
        Campaign.Current.CampaignBehaviorManager.AddBehavior(new FemaleRecruitsCampaignBehavior(config));
        FemaleCreator.MakeFemaleInplace(g, tc, false);
        Logger.Undent();
      }
      else
      {
        Logger.Indent("Doing in-place females");
        FemaleCreator.MakeFemaleInplace(g, tc, true);
        Logger.Undent();
      }

      CompanionCreator.Go(g, config);

      if (config.RemoveBaldness)
      {
        Logger.Indent("Removing baldness");

        // Baldness is removed from the converted units and the new copies; in in-place-only mode
        // the targets themselves were converted.
        BaldnessRemover.RemoveBaldness(tc.InPlaceTargets, alsoAfros: true);
        BaldnessRemover.RemoveBaldness(config.CreateMixedParties ? newFemales : tc.Targets, alsoAfros: true);

        Logger.Undent();
      }

      if (config.HideHelmet)
      {
        Logger.Log("Hiding helmets");
        HelmetHider.HideHelmets(g);
      }

      Logger.Log("Updating encyclopedia...");
      // Pages are rebuilt after all unit changes so the encyclopedia lists the added and converted
      // characters.
      Campaign.Current.EncyclopediaManager.CreateEncyclopediaPages();
      Logger.Log("...succesful");
    }

    private void LoadCustomText(Game g)
    {
      g.GameTextManager.LoadGameTexts(PathProvider.ModFolderPath + "/ModuleData/module_strings.xml");
    }
  }
}
