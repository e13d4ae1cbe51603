/*
 * Finds every snapshot class by reflection and runs them against characters. UndoAll calls
 * Validate on each snapshot over the given characters, CheckSnapshots asks each one to report
 * missing ids, and RunForConfig chooses what to undo from the config. Each call to GetSnapshots
 * creates fresh instances, so no snapshot state survives between runs.
 */
using MixedGenderTroops.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Renvarix.Utility;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace MixedGenderTroops.Snapshots
{
    internal static class SnapshotRunner
    {
        private static List<AbstractSnapshot> GetSnapshots()
        {
            List<AbstractSnapshot> result = new List<AbstractSnapshot>();

            // Any non-abstract class in this assembly that derives from AbstractSnapshot, directly
            // or indirectly, is picked up with no registration. Each such class needs a public
            // parameterless constructor for Activator.CreateInstance.
            var allSnapshots = Assembly.GetAssembly(typeof(AbstractSnapshot)).GetTypes()
                .Where(myType => myType.IsClass && !myType.IsAbstract && myType.IsSubclassOf(typeof(AbstractSnapshot)));

            foreach (var snapshot in allSnapshots)
            {
                result.Add((AbstractSnapshot)Activator.CreateInstance(snapshot));
            }

            return result;
        }

        internal static void UndoAll(IEnumerable<CharacterObject> characters)
        {
            Logger.Indent("Running snapshot restore");

            var snapshots = GetSnapshots();

            foreach (var snapshot in snapshots)
            {
                snapshot.Validate(characters);
            }

            Logger.Undent();
        }

        internal static void RunForConfig(Game g, MixedGenderTroopsConfig config)
        {
            // Uninstall takes precedence: all characters are validated, and the per-group flags
            // are ignored.
            if (config.Uninstall)
            {
                UndoAll(g.ObjectManager.GetObjectTypeList<CharacterObject>());
                return;
            }

            // Each disabled group is undone separately from its own base query. With DoLords and
            // DoMerchants both false, for example, lords and then merchants each go through
            // UndoAll.
            if (!config.DoLords)
            {
                UndoLords(TargetCharacterListFactory.CreateBaseQuery(g));
            }
            if (!config.DoNotables)
            {
                UndoNotables(TargetCharacterListFactory.CreateBaseQuery(g));
            }
            if (!config.DoMerchants)
            {
                UndoMerchants(TargetCharacterListFactory.CreateBaseQuery(g));
            }
        }

        internal static void CheckSnapshots(Game g)
        {
            Logger.Indent("Validating snapshot data");

            var characters = g.ObjectManager.GetObjectTypeList<CharacterObject>();

            var snapshots = GetSnapshots();

            bool found = false;
            foreach (var snapshot in snapshots)
            {
                // The |= keeps found true once any snapshot reports a missing id, while every
                // snapshot still runs.
                found |= snapshot.CheckForMissingStringIds(characters);
            }

            if (!found)
            {
                Logger.Log("Nothing missing");
            }

            Logger.Undent();
        }

        internal static void UndoLords(IEnumerable<CharacterObject> characters)
        {
            Logger.Indent("Undoing lord changes");
            // UndoAll opens its own nested log block inside this one.
            UndoAll(characters.Where(TargetCharacterListFactory.DoLordsSelector));
            Logger.Undent();
        }
        
        internal static void UndoNotables(IEnumerable<CharacterObject> characters)
        {
            Logger.Indent("Undoing notable changes");
            UndoAll(characters.Where(TargetCharacterListFactory.DoNotablesSelector));
            Logger.Undent();
        }

        internal static void UndoMerchants(IEnumerable<CharacterObject> characters)
        {
            Logger.Indent("Undoing merchant changes");
            UndoAll(characters.Where(TargetCharacterListFactory.DoMerchantsSelector));
            Logger.Undent();
        }
    }
}
