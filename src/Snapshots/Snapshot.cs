/*
 * Immutable pair of a character StringId and the IsFemale value stored for it.
 */
namespace MixedGenderTroops.Snapshots
{
    internal class Snapshot
    {
        public string StringId { get; private set; }
        public bool IsFemale { get; private set; }

        public Snapshot(string stringId, bool isFemale)
        {
            StringId = stringId;
            IsFemale = isFemale;
        }
    }
}
