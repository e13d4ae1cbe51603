/*
 * Turns troop characters female, either by flipping existing characters in place or by cloning
 * each target into a registered female copy whose id carries the female suffix.
 * CreateFemaleVersions clones the targets, rewires the clones' upgrade trees to point at the
 * female clones, and then splits party template stacks between male and female versions by the
 * configured culture ratio. MakeFemaleInplace first uninstalls female copies the mod made earlier
 * for its targets, then switches the originals. NameToFemale derives the display name for both
 * paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Renvarix.Utility;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace MixedGenderTroops
{
    class FemaleCreator
    {
        /// <summary>
        /// With both set, the clone targets are unioned into the in-place set, so they are also
        /// switched in place instead of being cloned.
        /// </summary>
        internal static void MakeFemaleInplace(Game g, TargetCharacters tc, bool both = false)
        {
            Logger.Indent("Doing inplace switch");
            IEnumerable<CharacterObject> l = both 
                ? tc.InPlaceTargets.Union(tc.Targets)
                : tc.InPlaceTargets;
                
            // An empty set is only logged; the steps below then run over nothing, and the final
            // Undent still closes the indent opened above.
            if (!l.Any())
            {
                Logger.Log("Nothing to do");
            }
            // Maps each in-place target to its existing female version and keeps only the ones
            // this mod created, since those copies would otherwise sit beside the switched
            // originals.
            var toUninstall = l.Select(c => c.GetFemaleVersion(Game.Current)).Where(c => c.IsFemaleTroopFromMod()).ToList();

            // Uninstall all the targets we're planning on turning into females.
            // This is because we will have a young and old version, these may have been
            // marked before this mod was ran. Uninstalling everything will mean those will be removed.
            Logger.Indent($"Cleaning up {toUninstall.Count()} units that are targeted by the inplace switch");
            // The first delegate selects units whose id matches a planned removal; the second maps
            // a female id back to its male id by stripping the suffix, so an id of "x" plus the
            // suffix becomes "x".
            new Uninstaller(g).UninstallUnits(
                c => toUninstall.Any(
                    o => o.StringId == c.StringId),
                c => c.StringId.Replace(Core.FEMALE_ID_SUFFIX, string.Empty));
            Logger.Undent();

            foreach (CharacterObject c in l)
            {            
                Logger.Log($"Making {c.Name} female");
                c.SetIsFemale(true);
                // Runs after SetIsFemale, in the same order as CreateFemaleVersion uses for new
                // clones.
                CharacterObjectCloner.UpdateFaceTemplate(c);

                // Untouched makes NameToFemale return the name as is, so in-place troops keep
                // their names whatever the config's naming option.
                c.Name = NameToFemale(c.Name, false, NamingOption.Untouched);
            }
            Logger.Undent();

        }

        /// <summary>
        /// Returns one female clone per entry of tc.Targets, in the same order. Upgrade rewiring
        /// runs only once every clone exists, and party templates are changed after that.
        /// </summary>
        internal static List<CharacterObject> CreateFemaleVersions(Game g, TargetCharacters tc, MixedGenderTroopsConfig config)
        {
            List<CharacterObject> targets = tc.Targets;

            Logger.Indent("Creating female versions");

            // Let's have a look if female versions have already been created. If the game has been started
            // with the female mod enabled, we will encounter that scenario
            var existingFemale = targets.FirstOrDefault(c => c.IsFemaleTroopFromMod());
            
            if (existingFemale != null)
            {
                Logger.Log("Game already existing female(s): " + existingFemale.StringId);
            }

            List<CharacterObject> newTargets = new List<CharacterObject>();
            foreach (CharacterObject c in targets)
            {
                CharacterObject newCharacterObject = CreateFemaleVersion(g, c, config);
                newTargets.Add(newCharacterObject);
            }

            // Must follow the loop, because it finds female upgrade targets by looking up ids in
            // the complete list of clones.
            MakeUpgradeTargetsFemale(newTargets, tc);

            Logger.Undent();

            // Runs once after all clones are made and edits every party template in the game,
            // apart from the one skipped inside.
            IncludeFemalesInParties(g, config);
            
            return newTargets;            
        }

        /// <summary>
        /// Accepts either an original male or a female the mod already made. In both cases the
        /// clone is built from the male and takes the existing female, if any, as its template. For
        /// a male "m" with no female version, template is null, the clone's id becomes "m" plus the
        /// suffix, it is registered with the object manager and the log shows New=True. When a
        /// female already exists, the clone is not registered.
        /// </summary>
        private static CharacterObject CreateFemaleVersion(Game g, CharacterObject c, MixedGenderTroopsConfig config)
        {
            var template = c.IsFemaleTroopFromMod()
                ? c
                : c.GetFemaleVersion(g);

            var male = c.IsFemaleTroopFromMod()
                ? c.GetMaleVersion(g)
                : c;
            
            CharacterObject characterObject = CharacterObjectCloner.Clone(male, $"{male.StringId}{Core.FEMALE_ID_SUFFIX}", template);
            characterObject.SetIsFemale(true);
            CharacterObjectCloner.UpdateFaceTemplate(characterObject);
            
            // Names always derive from the male's name; passing true adds " (F)" when no word
            // replacement applies.
            characterObject.Name = NameToFemale(male.Name, true, config.NamingOption);
            // Called only after the gender, face and name are set on the clone.
            characterObject.AfterInitialized();
            
            if (template == null)
            {
                g.ObjectManager.RegisterObject<CharacterObject>(characterObject);
            }
            Logger.Log($"Made female version of {male.Name,40} {male.StringId,40}      => {characterObject.Name,40}      New={template == null}");
            return characterObject;
        }

        /// <summary>
        /// For each clone with upgrades, builds a new upgrade array. Targets that are already
        /// female are kept. A male target is replaced by the clone whose id is its id plus the
        /// suffix; if there is none but the target is in the in-place list, it is kept, since that
        /// character becomes female itself. Any other target is dropped, so the clone loses that
        /// upgrade path and only a log line records it.
        /// </summary>
        private static void MakeUpgradeTargetsFemale(List<CharacterObject> created, TargetCharacters tc)
        {
            // UpgradeTargets is written through a reflected PropertyInfo rather than by direct
            // assignment.
            PropertyInfo upgradesProp = ReflectionTools.GetProperty<CharacterObject>(nameof(CharacterObject.UpgradeTargets));

            var fixedTargets = new List<CharacterObject>();
            foreach (var c in created.Where(x => x.UpgradeTargets != null))
            {
                for (int t = 0; t < c.UpgradeTargets.Length; t++)
                {
                    var target = c.UpgradeTargets[t];
                    if (target.IsFemale)
                    {
                        fixedTargets.Add(target);
                        continue;
                    }

                    var newTarget = created.FirstOrDefault(x => x.StringId == target.StringId + Core.FEMALE_ID_SUFFIX);
                    if (newTarget != null)
                    {
                        fixedTargets.Add(newTarget);
                    }
                    else if (tc.InPlaceTargets.FirstOrDefault(x => x.StringId == target.StringId) != null)
                    {
                        Logger.Log($"Creating upgrade list for {c.StringId}, no female alternative to {target.StringId} but found it in in-place list, leaving it as {target.StringId}");
                        fixedTargets.Add(target);
                    }
                    else
                    {
                        Logger.Log($"Creating upgrade list for {c.StringId}, no female alternative to {target.StringId}");
                    }
                }
                // ToArray copies the list before Clear, so the list can be reused for the next
                // clone.
                upgradesProp.SetValue(c, fixedTargets.ToArray());
                fixedTargets.Clear();
            }
        }

        /// <summary>
        /// Splits each stack of every party template except the main hero's into a male stack and a
        /// female stack by the culture ratio. Stacks whose character has no female version are left
        /// alone.
        /// </summary>
        private static void IncludeFemalesInParties(Game g, MixedGenderTroopsConfig config)
        {
            Logger.Log("Including new female versions in parties");
            MBReadOnlyList<PartyTemplateObject> list = g.ObjectManager.GetObjectTypeList<PartyTemplateObject>();
            if (list == null)
            {
                Logger.LogError("IncludingFemalesInParties can't run because there are no party templates");
                return;
            }
            foreach (PartyTemplateObject partyTemplateObject in list)
            {
                if (partyTemplateObject.StringId != "main_hero_party_template")
                {
                    if (partyTemplateObject.Stacks == null)
                    {
                        Logger.LogError("Party " + partyTemplateObject.StringId + " has null stack");
                    }
                    else
                    {
                        // Iterates over a snapshot because the loop adds and removes stacks; the
                        // stacks it adds are not in the snapshot and are not split again.
                        foreach (PartyTemplateStack partyTemplateStack in partyTemplateObject.Stacks.ToList())
                        {
                            CharacterObject character = partyTemplateStack.Character;
                            double ratio = config.RatioForCharacterCulture(character);
                            // Female counts round away from zero, while the male counts below use
                            // the default banker's rounding. With min 3, max 5 and ratio 0.5, the
                            // female stack gets 2 to 3 (1.5 to 2, 2.5 to 3) and the male stack 2
                            // to 2 (1.5 to 2, 2.5 to 2).
                            int newMinV = (int)Math.Round(partyTemplateStack.MinValue * ratio, MidpointRounding.AwayFromZero);
                            int newMaxV = (int)Math.Round(partyTemplateStack.MaxValue * ratio, MidpointRounding.AwayFromZero);
                            int minV = (int)Math.Round(partyTemplateStack.MinValue * (1 - ratio));
                            int maxV = (int)Math.Round(partyTemplateStack.MaxValue * (1 - ratio));
                            
                            var female = character.GetFemaleVersion(g);
                            if (female != null)
                            {
                                bool added = false;
                                
                                // A side whose max rounds to zero gets no stack; with ratio 0 the
                                // male stack is a copy of the original and no female stack is
                                // added.
                                if (maxV > 0)
                                {
                                    partyTemplateObject.Stacks.Add(new PartyTemplateStack(character, minV, maxV));
                                    added = true;
                                }
                                if (newMaxV > 0)
                                {
                                    partyTemplateObject.Stacks.Add(new PartyTemplateStack(female, newMinV, newMaxV));
                                    added = true;
                                }
                                // The original stack is removed only if at least one replacement
                                // was added; otherwise it stays unchanged.
                                if (added)
                                {
                                    partyTemplateObject.Stacks.Remove(partyTemplateStack);
                                }
                                else
                                {
                                    if (partyTemplateObject.StringId != "crazyman_party_template")
                                    {
                                        Logger.LogError($"IncludingFemalesInParties didn't add anything, partyId={partyTemplateObject.StringId}, character={character.StringId}, ratio={ratio}, min={partyTemplateStack.MinValue} max={partyTemplateStack.MaxValue}");
                                    }
                                }

                                // Puts the original stack back if the template ended up with no
                                // stacks.
                                if (partyTemplateObject.Stacks.Count == 0)
                                {
                                    Logger.LogError($"IncludingFemalesInParties caused a stack to become empty: partyId={partyTemplateObject.StringId}, character={character.StringId}, ratio={ratio}, min={partyTemplateStack.MinValue} max={partyTemplateStack.MaxValue}");
                                    partyTemplateObject.Stacks.Add(partyTemplateStack);
                                }

                                if (partyTemplateObject.Stacks.Any(s => s.Character == null))
                                {
                                    Logger.LogError($"IncludingFemalesInParties detected a stack with a null character: partyId={partyTemplateObject.StringId}, character=null, ratio={ratio}, min={partyTemplateStack.MinValue} max={partyTemplateStack.MaxValue}");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Untouched returns the same TextObject, and AddSuffix appends " (F)". Otherwise, gendered
        /// words are replaced anywhere in the name, with case-sensitive matching, so "Bowman" does
        /// not hit "Crossbowman". The switch then handles names that only match whole.
        /// </summary>
        private static TextObject NameToFemale(TextObject name, bool addFemaleIndicator, NamingOption namingOption)
        {
            if (namingOption == NamingOption.Untouched)
            {
                return name;
            }
            
            string n = name.ToString();
            if (namingOption == NamingOption.AddSuffix)
            {
                return new TextObject(n + " (F)");
            }
            string ret = n
                .Replace("Highwayman", "Highwaywoman")
                .Replace("Billman", "Billwoman")
                .Replace("Tribesman", "Tribeswoman")
                .Replace("Footman", "Footwoman")
                .Replace("Axeman", "Axewoman")
                .Replace("Horseman", "Horsewoman")
                .Replace("Bowman", "Bowwoman")
                .Replace("Swordsman", "Swordswoman")
                .Replace("Pikeman", "Pikewoman")
                .Replace("Infantryman", "Infantrywoman")
                .Replace("Crossbowman", "Crossbowwoman")
                .Replace("Spearman", "Spearwoman")
                .Replace("Townsman", "Townswoman")
                .Replace("Woodsman", "Woodswoman")
                .Replace("Marksman", "Markswoman")
                .Replace("Hero", "Heroine")
                .Replace("Wolf", "Wolfen")
                .Replace("Watchman", "Watchwoman")
                .Replace("Noble's Son", "Noble's Daughter")
                .Replace("Warrior Son", "Warrior Daughter")
                .Replace(" Male ", " Female ");

            // Matches the whole name after replacement, for example "Imperial Recruit" becomes
            // "Imperial Female Recruit"; names that differ in any way fall through unchanged.
            switch (ret)
            {
                case "Guard": ret = "Female Guard"; break;
                case "Looter": ret = "Female Looter"; break;
                case "Raider": ret = "Female Raider"; break;
                case "Brigand": ret = "Female Brigand"; break;
                case "Poacher": ret = "Female Poacher"; break;
                case "Freebooter": ret = "Female Freebooter"; break;
                case "Marauder": ret = "Female Marauder"; break;
                case "Deserter": ret = "Female Deserter"; break;
                case "Imperial Recruit": ret = "Imperial Female Recruit"; break;
                case "Sturgian Recruit": ret = "Sturgian Female Recruit"; break;
                case "Vlandian Recruit": ret = "Vlandian Female Recruit"; break;
                case "Skolder Recruit": ret = "Skolder Female Recruit"; break;
                case "Oath Keeper Recruit": ret = "Oath Keeper Female Recruit"; break;
                case "Jawwal Recruit": ret = "Jawwal Female Recruit"; break;
                case "Imperial Vigla Recruit": ret = "Imperial Vigla Female Recruit"; break;
                case "Aserai Recruit": ret = "Aserai Female Recruit"; break;
                case "Hired Blade": ret = "Hired Female Blade"; break;
                case "Hired Crossbow": ret = "Hired Female Crossbow"; break;
                case "Khuzait Raider": ret = "Khuzait Female Raider"; break;
            }

            // If neither step changed the name, clones get " (F)" so they stay distinct from the
            // male, for example "Fian" becomes "Fian (F)"; in-place switches pass false.
            if (addFemaleIndicator && n == ret)
            {
                ret+= " (F)";
            }

            ret = ret.Trim();
            return new TextObject(ret);
        }
    }
}
