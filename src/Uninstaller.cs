/*
 * Replaces every character matched by a caller-supplied predicate with a counterpart looked up by
 * string id, then unregisters the matched characters from the game's object manager.
 * UninstallUnits stores the predicate and the id mapping in fields that every helper reads, so the
 * helpers depend on it having run first. Rosters found in parties and battles go through two
 * roster overloads. One removes and re-adds flattened elements; the other moves counts from one
 * character to another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renvarix.Utility;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace MixedGenderTroops
{
    class Uninstaller
    {
        /// <summary>
        /// Set by UninstallUnits and read by every helper below. Invoking it before then throws
        /// NullReferenceException.
        /// </summary>
        Func<CharacterObject, bool> Selector;
        /// <summary>
        /// Maps a matched character to the string id of the character that replaces it.
        /// </summary>
        Func<CharacterObject, string> MaleVersionStringIdSelector;
        Game _g;
        internal Uninstaller(Game g)
        {
            _g = g;
        }
        /// <summary>
        /// Order matters: parties, battles, recruitment, cultures, clans and town mercenaries are
        /// rewritten first, and the characters are unregistered only at the end, so no live
        /// reference still points at an unregistered object.
        /// </summary>
        internal void UninstallUnits(Func<CharacterObject, bool> selector, Func<CharacterObject, string> maleVersionSelector)
        {
            // This lazy query is used only for the log line; the helpers apply Selector
            // themselves.
            var characters = _g.ObjectManager.GetObjectTypeList<CharacterObject>().Where(selector);
            if (characters.Any())
            {
                Logger.Log($"Removing: {string.Join(", ", characters.Select(c => c.StringId))}");
            }
            Selector = selector;
            MaleVersionStringIdSelector = maleVersionSelector;

            UninstallFromParties(_g);
            UninstallFromEvents(_g);
            UninstallFromRecruitment(_g);
            UninstallFromCultures(_g);
            UninstallFromClans(_g);
            RemoveFromTownMercenary(_g);
            UninstallFromRegister(_g);
        }
        void UninstallFromParties(Game g)
        {
            Logger.Log($"{Campaign.Current.Parties.Count} parties");
            UninstallFromParties(g, Campaign.Current.Parties);
        }
        void UninstallFromRecruitment(Game g)
        {
            Logger.Log($"Removing units from recruitment");
            foreach(var h in g.ObjectManager.GetObjectTypeList<Hero>())
            {
                if (h.VolunteerTypes != null)
                {
                    // Slots are replaced in place by index. Null slots are skipped, so Selector
                    // never sees null.
                    for (var i = 0; i < h.VolunteerTypes.Length; i++)
                    {
                        if (h.VolunteerTypes[i] != null)
                        {
                            if (Selector(h.VolunteerTypes[i]))
                            {
                                // Looked up by id directly rather than through GetMaleVersion,
                                // with the same result.
                                var male = g.ObjectManager.GetObject<CharacterObject>(MaleVersionStringIdSelector(h.VolunteerTypes[i]));
                                h.VolunteerTypes[i] = male;
                            }
                        }
                    }
                }
            }
        }
        void UninstallFromCultures(Game g)
        {
            Logger.Log($"Removing from cultures");
            foreach (var culture in g.ObjectManager.GetObjectTypeList<CultureObject>())
            {
                UninstallFromCulture(g, culture);
            }
        }
        void UninstallFromCulture(Game g, CultureObject c)
        {
            // The troop slots are written through property handles from ReflectionTools rather
            // than by plain assignment. These handles are looked up again for each culture.
            var basicTroopProperty = ReflectionTools.GetProperty<CultureObject>("BasicTroop");
            var eliteBasicTroopProperty = ReflectionTools.GetProperty<CultureObject>("EliteBasicTroop");
            var meleeEliteMilitiaTroopProperty = ReflectionTools.GetProperty<CultureObject>("MeleeEliteMilitiaTroop");
            var meleeMilitiaTroopProperty = ReflectionTools.GetProperty<CultureObject>("MeleeMilitiaTroop");
            var rangedEliteMilitiaTroopProperty = ReflectionTools.GetProperty<CultureObject>("RangedEliteMilitiaTroop");
            var rangedMilitiaTroopProperty = ReflectionTools.GetProperty<CultureObject>("RangedMilitiaTroop");

            // All six slots are handled the same way: skipped when null, otherwise replaced only
            // if Selector matches.
            if (c.BasicTroop != null)
            {
                if (Selector(c.BasicTroop))
                {
                    basicTroopProperty.SetValue(c, GetMaleVersion(g, c.BasicTroop));
                }
            }
            if (c.EliteBasicTroop != null)
            {
                if (Selector(c.EliteBasicTroop))
                {
                    eliteBasicTroopProperty.SetValue(c, GetMaleVersion(g, c.EliteBasicTroop));
                }
            }
            if (c.MeleeEliteMilitiaTroop != null)
            {
                if (Selector(c.MeleeEliteMilitiaTroop))
                {
                    meleeEliteMilitiaTroopProperty.SetValue(c, GetMaleVersion(g, c.MeleeEliteMilitiaTroop));
                }
            }
            if (c.MeleeMilitiaTroop != null)
            {
                if (Selector(c.MeleeMilitiaTroop))
                {
                    meleeMilitiaTroopProperty.SetValue(c, GetMaleVersion(g, c.MeleeMilitiaTroop));
                }
            }
            if (c.RangedEliteMilitiaTroop != null)
            {
                if (Selector(c.RangedEliteMilitiaTroop))
                {
                    rangedEliteMilitiaTroopProperty.SetValue(c, GetMaleVersion(g, c.RangedEliteMilitiaTroop));
                }
            }
            if (c.RangedMilitiaTroop != null)
            {
                if (Selector(c.RangedMilitiaTroop))
                {
                    rangedMilitiaTroopProperty.SetValue(c, GetMaleVersion(g, c.RangedMilitiaTroop));
                }
            }
        }

        void UninstallFromClans(Game g)
        {
            Logger.Log($"Removing from clans");
            foreach (var c in g.ObjectManager.GetObjectTypeList<Clan>())
            {
                UninstallFromClan(g, c);
            }
        }
        void UninstallFromClan(Game g, Clan c)
        {
            var basicTroopField = ReflectionTools.GetField<Clan>("_basicTroop");
            // Reads the backing field directly; a null or non-CharacterObject value leaves the
            // clan unchanged.
            var basicTroop = basicTroopField.GetValue(c) as CharacterObject;
            if (basicTroop != null)
            {
                if (Selector(basicTroop))
                {
                    // The replacement id is taken from the BasicTroop property, not from the field
                    // value read above.
                    basicTroopField.SetValue(c, GetMaleVersion(g, c.BasicTroop));
                }
            }
        }
        void UninstallFromEvents(Game g)
        {
            var events = g.ObjectManager.GetObjectTypeList<MapEvent>();
            Logger.Log($"Removing from {events.Count} events");
            foreach (var e in events)
            {
                // Each event's parties are visited through its involved parties. They are then
                // visited again through both sides' party records, which also cover battle troops
                // and casualties.
                UninstallFromParties(g, e.InvolvedParties);

                UninstallFromParties(g, e.AttackerSide.PartyRecs);
                UninstallFromParties(g, e.DefenderSide.PartyRecs);
            }
        }
        void UninstallFromRegister(Game g)
        {
            // Materialised with ToList so the loop does not enumerate the object list while
            // unregistering from it.
            var charactersToUnregister = g.ObjectManager.GetObjectTypeList<CharacterObject>().AsQueryable().Where(Selector).ToList();
            if (!charactersToUnregister.Any())
            {
                return;
            }

            Logger.Log($"Unregistering {charactersToUnregister.Count} units");
            foreach (var removeMe in charactersToUnregister)
            {
                g.ObjectManager.UnregisterObject(removeMe);
            }
        }
        void UninstallFromParties(Game g, IEnumerable<PartyBase> parties)
        {
            foreach (var p in parties)
            {
                UninstallFromParty(g, p);
            }
        }
        void UninstallFromParties(Game g, IEnumerable<MapEventParty> parties)
        {
            // Casualties are held in a non-public field, read through reflection once per call.
            var casualtiesInBattleField = ReflectionTools.GetField<MapEventParty>("_casualtiesInBattle");
            foreach (var r in parties)
            {
                UninstallFromParty(g, r.Party);
                // Skips the loot receiver when it is the same party, so that party is not
                // processed twice.
                if (r.Party != r.PartyToReceiveLoot)
                {
                    UninstallFromParty(g, r.PartyToReceiveLoot);
                }
                UninstallFromRoster(g, r.Troops);
                var casualtiesInBattle = casualtiesInBattleField.GetValue(r) as TroopRoster;
                UninstallFromRoster(g, casualtiesInBattle);
            }
        }
        void UninstallFromParty(Game g, PartyBase party)
        {
            if (party == null)
            {
                return;
            }
            // The mobile party's rosters are rewritten first. If they are the same rosters as the
            // party's, the second pass finds no matches and returns at once, as long as Selector
            // does not match the replacements.
            UninstallFromParty(g, party.MobileParty);
            UninstallFromRoster(g, party.MemberRoster);
            UninstallFromRoster(g, party.PrisonRoster);
        }
        void UninstallFromParty(Game g, MobileParty party)
        {
            if (party == null)
            {
                return;
            }
            UninstallFromRoster(g, party.MemberRoster);
            UninstallFromRoster(g, party.PrisonRoster);
        }
        void UninstallFromRoster(Game g, FlattenedTroopRoster roster)
        {
            if (roster == null)
            {
                return;
            }
            // Copied with ToList because the roster is changed inside the loop.
            var set = roster.Where(t => Selector(t.Troop)).ToList();
            if (!set.Any())
            {
                return;
            }

            var toReAdd = new List<FlattenedTroopRosterElement>();
            Logger.Log($"Removing units from roster: {string.Join(", ", set.Select(c => c.Troop?.StringId).Distinct())}");
            foreach (var element in set)
            {
                var maleCharacter = GetMaleVersion(g, element.Troop);
                // Removed by descriptor, then re-added later with a default descriptor, keeping
                // state, xp and xp gained. The re-adds go in as one batch after all removals.
                roster.Remove(element.Descriptor);

                toReAdd.Add(new FlattenedTroopRosterElement(maleCharacter, element.State, element.Xp, default(UniqueTroopDescriptor), element.XpGained));

            }
            if (toReAdd.Any())
            {
                roster.Add(toReAdd);
            }
        }
        void UninstallFromRoster(Game g, TroopRoster roster)
        {
            if (roster == null)
            {
                return;
            }
            // Null characters are only logged and are filtered out of the matches below.
            if (roster.Any(c => c.Character == null))
            {
                Logger.LogWarning($"Roster has null characters?");
            }
            var set = roster.Where(r => r.Character != null && Selector(r.Character)).ToList();
            if (!set.Any())
            {
                return;
            }

            // Indent is paired with the Undent after the loop, so the merge lines are nested in
            // the log.
            Logger.Indent($"Removing units from roster: {string.Join(", ", set.Select(c => c.Character?.StringId).Distinct())}");
            foreach (var r in set)
            {
                var maleCharacter = GetMaleVersion(g, r.Character);
                Logger.Log($"Merging {r.Number} {r.Character.StringId} into {maleCharacter.StringId}");
                // Moves the whole stack to the replacement, merging with any existing entry for
                // it. For example, 10 troops with 3 wounded and 200 xp leave the original at 0/0/0
                // and add 10/3/200 to the replacement.
                roster.AddToCounts(r.Character, -r.Number, false, -r.WoundedNumber, -r.Xp, true, -1);
                roster.AddToCounts(maleCharacter, r.Number, false, r.WoundedNumber, r.Xp, true, -1);
            }
            Logger.Undent();
            // Drops the entries emptied by the negative AddToCounts calls.
            roster.RemoveZeroCounts();
        }

        void RemoveFromTownMercenary(Game g)
        {
            // Only towns whose mercenary troop type is set and matched by Selector are changed;
            // the mercenary count is kept.
            foreach(var mercenaryData in _g.ObjectManager.GetObjectTypeList<Town>().Select(t => t.MercenaryData).Where(t => t.TroopType != null && Selector(t.TroopType)))
            {
                mercenaryData.ChangeMercenaryType(GetMaleVersion(g, mercenaryData.TroopType), mercenaryData.Number);
            }
        }
        CharacterObject GetMaleVersion(Game g, CharacterObject c)
        {
            // Resolves the replacement by its mapped string id in the object manager.
            return g.ObjectManager.GetObject<CharacterObject>(MaleVersionStringIdSelector(c));
        }
    }
}
