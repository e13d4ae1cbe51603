/*
 * Holds lists of expected genders for specific characters, keyed by string id, each paired with a
 * predicate that picks the characters a subclass covers. CheckForMissingStringIds reports listed
 * ids that have no matching character. Validate forces each matched character's gender back to its
 * listed value through ValidateAndAdjust. HasMaleName lets subclasses test a character's name
 * against a culture's name list, which is read through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Renvarix.Utility;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.ObjectSystem;

namespace MixedGenderTroops.Snapshots
{
    abstract class AbstractSnapshot
    {
        protected abstract Func<CharacterObject, bool> Selector();
        protected abstract List<Snapshot> Get();
        /// <summary>
        /// Shared by every subclass that returns it from Get, so it must not be added to. An empty
        /// list makes Validate and CheckForMissingStringIds do nothing.
        /// </summary>
        protected static readonly List<Snapshot> EMPTY_LIST = new List<Snapshot>();
        internal bool CheckForMissingStringIds(IEnumerable<CharacterObject> characters)
        {
            var selector = Selector();
            var snapshots = Get();
            // This is a lazy query, so it is re-run over characters for each snapshot's lookup
            // below.
            var charactersToCheck = characters.Where(selector);
            var className = GetType().Name;
            var any = false;
            foreach (var snapshot in snapshots)
            {
                if (charactersToCheck.FirstOrDefault(c => c.StringId == snapshot.StringId) == null)
                {
                    Logger.LogWarning($"{className} has snapshot with character '{snapshot.StringId}' but no such character exists. Should be {(snapshot.IsFemale ? "female" : "male")}");
                    any = true;
                }
            }
            // True if at least one listed id had no character; every missing id is logged, not
            // just the first.
            return any;
        }
        internal virtual void Validate(IEnumerable<CharacterObject> characters)
        {
            var selector = Selector();
            var snapshots = Get();
            var charactersToCheck = characters.Where(selector);
            foreach(var snapshot in snapshots)
            {
                var character = charactersToCheck.FirstOrDefault(c => c.StringId == snapshot.StringId);
                if(character != null)
                {
                    ValidateAndAdjust(character, snapshot.IsFemale);
                }
            }
        }
        protected void ValidateAndAdjust(CharacterObject character, bool expectedIsFemale)
        {
            var className = GetType().Name;
            // Only writes and logs when the gender differs, so repeated validation changes
            // nothing.
            if (character.IsFemale != expectedIsFemale)
            {
                character.SetIsFemale(expectedIsFemale);
                Logger.Log($"{className} restored {character.StringId} to {(expectedIsFemale ? "female" : "male")}");
            }
        }
        /// <summary>
        /// Handle to a non-public NameGenerator instance method, looked up by name for each
        /// snapshot instance.
        /// </summary>
        MethodInfo getNameListMethod = typeof(NameGenerator).GetMethod("GetNameListForCulture", BindingFlags.NonPublic | BindingFlags.Instance);
        protected bool HasMaleName(CharacterObject character)
        {
            if (character.Culture == null)
            {
                return false;
            }
            // Only logs when a name list is null; the code still goes on to invoke the name list
            // method below.
            if (character.Culture.FemaleNameList == null || character.Culture.MaleNameList == null)
            {
                var msg = $"The game will crash because the culture of {character.StringId}, {character.Culture.StringId} has null name lists. This is not caused by Mixed Gender Troops.";
                Logger.LogWarning(msg);
                Logger.LogError(msg);
            }
            var names = (string[])getNameListMethod.Invoke( NameGenerator.Current, new object[] { character.Culture, false, character.HeroObject?.IsNoble ?? false});
            // Keeps the segment after the first '}', so an entry such as "{=id}Name" compares as
            // "Name".
            names = names.Select(s => s.Contains("}") ? s.Split('}')[1] : s).ToArray();
            // True if any space-separated word of the character's name is in the list. For
            // example, a two-word name matches if either word does.
            return character.Name.ToString().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Any(p => names.Contains(p));
        }
    }
}
