/*
 * Drives the loaded mod through the calls the game would make, then prints what changed. Main must
 * set BasePath.Name before anything else, because ModuleFolder is built from it, and LoadModule
 * and Options.Run both depend on ModuleFolder. It then runs the mod's two load hooks with the
 * version string set between them, and hands off to Options.Run or RunCampaign according to the
 * first argument. RunCampaign records each unit's gender before the mod sees the campaign, fires
 * the campaign events, fills two parties from templates and reports each result under a Section
 * title.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.DotNet;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace Start
{
    /// <summary>
    /// The game's part, and no more: it reads the module's SubModule.xml, creates the class named there
    /// and calls it as the game does, on the campaign of World. The game's folder is this program's
    /// folder, which holds Modules/MixedGenderTroops/ and so options.xml.
    ///   new       a new campaign
    ///   load      that campaign loaded as a saved game, with what an earlier run left in it
    ///   options   the options menu's entry (see Options.cs)
    /// </summary>
    internal static class Program
    {
        private const string ModuleId = "MixedGenderTroops";

        private static int Main(string[] args)
        {
            // With no arguments the mode is "new"; the arguments after the mode are used only by
            // the options mode.
            var mode = args.Length > 0 ? args[0] : "new";
            // Has to come before LoadModule, since ModuleFolder and so the SubModule.xml and DLL
            // paths are built from this value.
            BasePath.Name = AppContext.BaseDirectory;
            var module = LoadModule(out var loaded);
            module.OnSubModuleLoad();
            // Set after OnSubModuleLoad and before the next hook; the second line is the loaded
            // module's Name#Version, read from SubModule.xml by LoadModule.
            Managed.ModulesVersionStr = "Native#v1.0.0\n" + loaded;
            module.OnBeforeInitialModuleScreenSetAsRoot();

            if (mode == "options")
                Options.Run(args.Skip(1).ToArray());
            else if (mode == "new" || mode == "load")
                RunCampaign(module, mode == "load");
            else
            {
                // An unknown mode exits with 2 and does not print the mod.log path.
                Console.WriteLine("usage: Start [new | load | options KEY=VALUE... [cancel]]");
                return 2;
            }
            Console.WriteLine("mod.log: " + Path.Combine(ModuleFolder, "mod.log"));
            return 0;
        }

        /// <summary>
        /// For example, a program in folder B gives B/Modules/MixedGenderTroops, which holds
        /// SubModule.xml, bin, options.xml and mod.log.
        /// </summary>
        internal static string ModuleFolder => Path.Combine(BasePath.Name, "Modules", ModuleId);

        /// <summary>Creates the submodule class that SubModule.xml names, from the module's assembly.</summary>
        private static MBSubModuleBase LoadModule(out string nameAndVersion)
        {
            var module = XDocument.Load(Path.Combine(ModuleFolder, "SubModule.xml")).Root;
            // Reads the value attribute of a named child; a missing attribute gives null, while a
            // missing element throws NullReferenceException.
            string Value(XElement e, string name) => (string)e.Element(name).Attribute("value");
            nameAndVersion = Value(module, "Name") + "#" + Value(module, "Version");
            // Only the first SubModule element is used.
            var subModule = module.Element("SubModules").Element("SubModule");
            var assembly = Assembly.LoadFrom(Path.Combine(ModuleFolder, "bin", "Win64_Shipping_Client", Value(subModule, "DLLName")));
            // The named type is created through its parameterless constructor and cast to
            // MBSubModuleBase.
            return (MBSubModuleBase)Activator.CreateInstance(assembly.GetType(Value(subModule, "SubModuleClassType")));
        }

        private static void RunCampaign(MBSubModuleBase module, bool savedGame)
        {
            var world = new World(savedGame);
            // Keyed by the unit objects and taken before the mod runs, so that the later sections
            // can compare against the state the mod started from.
            var before = world.Objects.GetObjectTypeList<CharacterObject>().ToDictionary(c => c, c => c.IsFemale);

            module.OnGameInitializationFinished(world.Game);
            // Only a new campaign fires the new-game event; a saved game gets initialization and
            // the daily tick only.
            if (!savedGame)
                CampaignEvents.OnNewGameCreatedEvent3.Invoke();
            CampaignEvents.DailyTickEvent.Invoke();
            // These parties are filled after the events, so that whatever the mod changed in
            // templates or in the fill applies to them.
            var bandits = new MobileParty();
            bandits.FillPartyStacks(world.Template("looters_template"), MobileParty.PartyTypeEnum.Bandit);
            var lords = new MobileParty();
            lords.FillPartyStacks(world.Template("vlandia_template"), MobileParty.PartyTypeEnum.Lord);

            var now = world.Objects.GetObjectTypeList<CharacterObject>();
            Console.WriteLine(savedGame ? "Saved campaign loaded." : "New campaign started.");
            // Female copies are recognised only by the "__ft_female" suffix; a null UpgradeTargets
            // is printed as an empty list.
            Section("Female copies", now.Where(c => c.StringId.EndsWith("__ft_female")).Select(c =>
                $"{c.StringId} \"{c.Name}\", upgrades to [{string.Join(", ", (c.UpgradeTargets ?? new CharacterObject[0]).Select(t => t.StringId))}], {Body(c)}"));
            // Units that were registered before the mod ran but are missing from the current list.
            Section("Units removed", before.Keys.Except(now).Select(c => c.StringId));
            // Only units present before can be compared, so units added by the mod show up under
            // Female copies instead.
            Section("Genders changed in place", now.Where(c => before.ContainsKey(c) && before[c] != c.IsFemale).Select(c =>
                $"{c.StringId} \"{c.Name}\" is now {(c.IsFemale ? "female" : "male")}, {Body(c)}"));
            Section("Party templates", world.Objects.GetObjectTypeList<PartyTemplateObject>().Select(t =>
                t.StringId + ": " + string.Join(", ", t.Stacks.Select(s => $"{s.Character.StringId} {s.MinValue}-{s.MaxValue}"))));
            // Empty volunteer slots are skipped; with the six-slot arrays, a notable with three
            // volunteers prints three ids.
            Section("Volunteers", world.Campaign.Settlements.SelectMany(s => s.Notables).Select(n =>
                $"{n.Name} ({(n.IsFemale ? "female" : "male")}): {string.Join(", ", n.VolunteerTypes.Where(v => v != null).Select(v => v.StringId))}"));
            var mercenaries = world.Town.Town.MercenaryData;
            Section("Town and culture troops", new[]
            {
                $"mercenaries of {world.Town.StringId}: {mercenaries.Number} {mercenaries.TroopType?.StringId}",
                $"{world.Clan.StringId} basic troop: {world.Clan.BasicTroop?.StringId}",
            }.Concat(world.Objects.GetObjectTypeList<CultureObject>().Select(c => $"{c.StringId} basic troop: {c.BasicTroop?.StringId}")));
            Section("Rosters", new[]
            {
                "lord's party: " + Roster(world.LordParty.MemberRoster),
                "lord's prisoners: " + Roster(world.LordParty.PrisonRoster),
                "battle troops: " + string.Join(", ", world.BattleParty.Troops.GroupBy(t => t.Troop.StringId).Select(g => $"{g.Count()} {g.Key}")),
                "battle casualties: " + Roster(world.BattleParty.CasualtiesInBattle),
            });
            Section("Companions", world.Objects.GetObjectTypeList<Hero>().Where(h => h.Template != null).Select(h => $"{h.Name}: template {h.Template.StringId}"));
            Section("Helmets", world.Objects.GetObjectTypeList<TaleWorlds.Core.ItemObject>().Select(i =>
            {
                // Looks up the mesh by the name that the item holds.
                MetaMesh.GetMultiMesh(i.MultiMeshName, out var mesh);
                return $"{i.StringId}: {mesh.MeshCount} meshes, hair cover {i.ArmorComponent.HairCoverType}, beard cover {i.ArmorComponent.BeardCoverType}";
            }));
            Section("Parties filled", new[] { $"bandits: {bandits.MemberRoster.TotalManCount} troops ({Roster(bandits.MemberRoster)})", $"lord's party: {lords.MemberRoster.TotalManCount} troops ({Roster(lords.MemberRoster)})" });
            Console.WriteLine($"Encyclopedia: {world.Campaign.EncyclopediaManager.Pages.Count} pages");
        }

        private static string Body(CharacterObject c)
        {
            var min = c.StaticBodyPropertiesMin;
            var max = c.StaticBodyPropertiesMax;
            return $"hair {min.Hair}-{max.Hair}, beard {min.Beard}-{max.Beard}, tattoo {min.Tattoo}-{max.Tattoo}";
        }

        private static string Roster(TroopRoster roster) => string.Join(", ", roster.Select(e => $"{e.Number} {e.Character.StringId}"));

        /// <summary>
        /// The lines are often lazy queries, so they are evaluated here; an empty sequence prints
        /// "none" under the title.
        /// </summary>
        private static void Section(string title, IEnumerable<string> lines)
        {
            Console.WriteLine(title + ":");
            var any = false;
            foreach (var line in lines)
            {
                Console.WriteLine("  " + line);
                any = true;
            }
            if (!any)
                Console.WriteLine("  none");
        }
    }
}
