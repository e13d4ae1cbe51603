/*
 * Stores the recorded IsFemale value for each lord template id and selects live characters by the
 * Lord occupation. Selector and Get are the hooks it overrides from AbstractSnapshot, and Validate
 * is inherited unchanged. CreateSnapshotString formats the current targets in the same constructor
 * syntax as the entries of Get, so its output can be pasted in to rebuild the list.
 */
using MixedGenderTroops.Config;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace MixedGenderTroops.Snapshots
{
    /// <summary>
    /// SnapshotRunner.GetSnapshots finds this class by reflection and creates it with
    /// Activator.CreateInstance. It must therefore stay non-abstract and keep a public
    /// parameterless constructor, which the implicit one supplies.
    /// </summary>
    internal class LordSnapshots
        : AbstractSnapshot
    {
        /// <summary>
        /// Under Conditional("DEBUG"), calls to this method are left out of any build where the
        /// DEBUG symbol is not defined, so nothing here runs in a release build.
        /// </summary>
        [Conditional("DEBUG")]
        public static void CreateSnapshotString(Game g)
        {
            // A fresh config with lords, merchants and notables all switched on is passed to the
            // factory, rather than any loaded config.
            var config = new MixedGenderTroopsConfig()
            {
                DoLords = true,
                DoMerchants = true,
                DoNotables = true
            };

            // Only the InPlaceTargets collection of the result is read.
            var targetCharacters = TargetCharacterListFactory.Create(g, config);
            // Each line is a constructor call ready to paste into a Get list, with the name in a
            // trailing comment, e.g. new Snapshot("lord_1_1", false), // name. Sorting by
            // occupation keeps each group together for copying.
            List<string> sortedCharacters = targetCharacters.InPlaceTargets.OrderBy(c => c.Occupation).Select(c => $"new Snapshot(\"{c.StringId}\", {(c.IsFemale ? "true" : "false")}), // {c.Name}").ToList();
            // Joining with Environment.NewLine gives one constructor call per line.
            string joinedCharacters = string.Join(System.Environment.NewLine, sortedCharacters);
        }

        /// <summary>
        /// Matches on Occupation.Lord alone, so every lord is selected whether or not its id
        /// appears in Get.
        /// </summary>
        protected override System.Func<CharacterObject, bool> Selector()
        {
            return c => c.Occupation == Occupation.Lord;
        }

        /// <summary>
        /// Builds a new list on each call, so changing one result does not affect later ones.
        /// </summary>
        protected override List<Snapshot> Get()
        {
            // Entries are grouped by the middle number of the id but are not sorted within a
            // group: lord_1_75 sits between lord_1_24 and lord_1_25, and lord_1_20 comes after
            // lord_1_46. Some ids carry extra digits or a third part, as lord_1_111 or lord_2_7_1.
            // Some numbers are absent, such as lord_1_13 or lord_5_2, so those ids have no
            // recorded value here. Each bool is the IsFemale value stored for that id.
            return new List<Snapshot>() {
                new Snapshot("lord_1_1", false),
                new Snapshot("lord_1_2", true),
                new Snapshot("lord_1_3", false),
                new Snapshot("lord_1_4", true),
                new Snapshot("lord_1_5", false),
                new Snapshot("lord_1_6", false),
                new Snapshot("lord_1_7", false),
                new Snapshot("lord_1_8", true),
                new Snapshot("lord_1_9", false),
                new Snapshot("lord_1_10", true),
                new Snapshot("lord_1_11", false),
                new Snapshot("lord_1_111", false),
                new Snapshot("lord_1_12", true),
                new Snapshot("lord_1_14", true),
                new Snapshot("lord_1_15", false),
                new Snapshot("lord_1_155", false),
                new Snapshot("lord_1_16", true),
                new Snapshot("lord_1_17", false),
                new Snapshot("lord_1_177", false),
                new Snapshot("lord_1_18", true),
                new Snapshot("lord_1_21", false),
                new Snapshot("lord_1_22", false),
                new Snapshot("lord_1_23", false),
                new Snapshot("lord_1_24", false),
                new Snapshot("lord_1_75", false),
                new Snapshot("lord_1_25", false),
                new Snapshot("lord_1_26", false),
                new Snapshot("lord_1_27", false),
                new Snapshot("lord_1_277", false),
                new Snapshot("lord_1_28", false),
                new Snapshot("lord_1_29", false),
                new Snapshot("lord_1_31", true),
                new Snapshot("lord_1_32", true),
                new Snapshot("lord_1_33", true),
                new Snapshot("lord_1_34", true),
                new Snapshot("lord_1_35", true),
                new Snapshot("lord_1_36", true),
                new Snapshot("lord_1_37", true),
                new Snapshot("lord_1_38", true),
                new Snapshot("lord_1_39", true),
                new Snapshot("lord_1_41", false),
                new Snapshot("lord_1_411", false),
                new Snapshot("lord_1_42", false),
                new Snapshot("lord_1_422", false),
                new Snapshot("lord_1_43", false),
                new Snapshot("lord_1_44", false),
                new Snapshot("lord_1_47", false),
                new Snapshot("lord_1_49", false),
                new Snapshot("lord_1_46", false),
                new Snapshot("lord_1_20", false),
                new Snapshot("lord_1_50", false),
                new Snapshot("lord_1_51", false),
                new Snapshot("lord_1_58", false),
                new Snapshot("lord_1_64", false),
                new Snapshot("lord_1_66", false),
                new Snapshot("lord_1_67", false),
                new Snapshot("lord_1_70", true),
                new Snapshot("lord_1_40", false),
                new Snapshot("lord_1_45", false),
                new Snapshot("lord_1_52", false),
                new Snapshot("lord_1_53", false),
                new Snapshot("lord_1_71", false),
                new Snapshot("lord_1_73", false),
                new Snapshot("lord_1_57", false),
                new Snapshot("lord_1_62", false),
                new Snapshot("lord_1_30", false),
                new Snapshot("lord_1_48", false),
                new Snapshot("lord_1_54", false),
                new Snapshot("lord_1_55", false),
                new Snapshot("lord_1_56", false),
                new Snapshot("lord_1_63", false),
                new Snapshot("lord_1_68", false),
                new Snapshot("lord_1_69", false),
                new Snapshot("lord_1_72", false),
                new Snapshot("lord_1_74", false),
                new Snapshot("lord_2_1", false),
                new Snapshot("lord_2_2", true),
                new Snapshot("lord_2_3", false),
                new Snapshot("lord_2_4", true),
                new Snapshot("lord_2_5", false),
                new Snapshot("lord_2_6", true),
                new Snapshot("lord_2_7", false),
                new Snapshot("lord_2_7_1", false),
                new Snapshot("lord_2_8", false),
                new Snapshot("lord_2_9", false),
                new Snapshot("lord_2_10", true),
                new Snapshot("lord_2_11", true),
                new Snapshot("lord_2_111", false),
                new Snapshot("lord_2_12", true),
                new Snapshot("lord_2_121", false),
                new Snapshot("lord_2_13", false),
                new Snapshot("lord_2_14", false),
                new Snapshot("lord_2_15", false),
                new Snapshot("lord_2_16", false),
                new Snapshot("lord_2_17", false),
                new Snapshot("lord_2_18", false),
                new Snapshot("lord_2_19", false),
                new Snapshot("lord_2_20", false),
                new Snapshot("lord_2_21", false),
                new Snapshot("lord_2_22", false),
                new Snapshot("lord_2_23", false),
                new Snapshot("lord_2_24", false),
                new Snapshot("lord_3_1", false),
                new Snapshot("lord_3_2", true),
                new Snapshot("lord_3_3", false),
                new Snapshot("lord_3_3_1", false),
                new Snapshot("lord_3_4", true),
                new Snapshot("lord_3_5", false),
                new Snapshot("lord_3_51", false),
                new Snapshot("lord_3_6", true),
                new Snapshot("lord_3_7", false),
                new Snapshot("lord_3_8", false),
                new Snapshot("lord_3_9", false),
                new Snapshot("lord_3_10", true),
                new Snapshot("lord_3_11", true),
                new Snapshot("lord_3_12", true),
                new Snapshot("lord_3_13", false),
                new Snapshot("lord_3_14", false),
                new Snapshot("lord_3_15", false),
                new Snapshot("lord_3_16", false),
                new Snapshot("lord_3_17", false),
                new Snapshot("lord_3_18", false),
                new Snapshot("lord_3_19", false),
                new Snapshot("lord_3_20", false),
                new Snapshot("lord_3_21", false),
                new Snapshot("lord_3_22", false),
                new Snapshot("lord_3_23", false),
                new Snapshot("lord_4_1", false),
                new Snapshot("lord_4_2", true),
                new Snapshot("lord_4_3", false),
                new Snapshot("lord_4_4", true),
                new Snapshot("lord_4_5", false),
                new Snapshot("lord_4_6", true),
                new Snapshot("lord_4_7", false),
                new Snapshot("lord_4_8", false),
                new Snapshot("lord_4_9", false),
                new Snapshot("lord_4_10", true),
                new Snapshot("lord_4_11", true),
                new Snapshot("lord_4_12", true),
                new Snapshot("lord_4_121", false),
                new Snapshot("lord_4_13", false),
                new Snapshot("lord_4_14", false),
                new Snapshot("lord_4_141", false),
                new Snapshot("lord_4_15", false),
                new Snapshot("lord_4_16", false),
                new Snapshot("lord_4_17", true),
                new Snapshot("lord_4_18", false),
                new Snapshot("lord_4_181", false),
                new Snapshot("lord_4_19", true),
                new Snapshot("lord_4_20", false),
                new Snapshot("lord_4_21", false),
                new Snapshot("lord_4_22", false),
                new Snapshot("lord_4_23", false),
                new Snapshot("lord_4_24", false),
                new Snapshot("lord_4_25", false),
                new Snapshot("lord_4_26", false),
                new Snapshot("lord_4_27", false),
                new Snapshot("lord_4_28", false),
                new Snapshot("lord_5_1", false),
                new Snapshot("lord_5_3", false),
                new Snapshot("lord_5_4", true),
                new Snapshot("lord_5_5", false),
                new Snapshot("lord_5_6", true),
                new Snapshot("lord_5_7", false),
                new Snapshot("lord_5_8", false),
                new Snapshot("lord_5_9", false),
                new Snapshot("lord_5_91", false),
                new Snapshot("lord_5_10", true),
                new Snapshot("lord_5_11", true),
                new Snapshot("lord_5_12", true),
                new Snapshot("lord_5_13", false),
                new Snapshot("lord_5_131", false),
                new Snapshot("lord_5_15", false),
                new Snapshot("lord_5_14", false),
                new Snapshot("lord_5_16", false),
                new Snapshot("lord_5_17", false),
                new Snapshot("lord_5_18", false),
                new Snapshot("lord_5_19", false),
                new Snapshot("lord_5_20", false),
                new Snapshot("lord_5_21", false),
                new Snapshot("lord_5_22", false),
                new Snapshot("lord_6_1", false),
                new Snapshot("lord_6_2", true),
                new Snapshot("lord_6_3", false),
                new Snapshot("lord_6_4", true),
                new Snapshot("lord_6_5", false),
                new Snapshot("lord_6_51", false),
                new Snapshot("lord_6_6", false),
                new Snapshot("lord_6_7", false),
                new Snapshot("lord_6_8", false),
                new Snapshot("lord_6_81", false),
                new Snapshot("lord_6_9", false),
                new Snapshot("lord_6_10", true),
                new Snapshot("lord_6_101", true),
                new Snapshot("lord_6_11", true),
                new Snapshot("lord_6_12", true),
                new Snapshot("lord_6_13", false),
                new Snapshot("lord_6_15", false),
                new Snapshot("lord_6_16", false),
                new Snapshot("lord_6_17", false),
                new Snapshot("lord_6_18", false),
                new Snapshot("lord_6_19", false),
                new Snapshot("lord_6_20", false),
                new Snapshot("lord_6_21", false),
                new Snapshot("lord_6_22", false),
                new Snapshot("lord_6_23", false),
                new Snapshot("lord_6_24", false),
            };
        }
    }
}
