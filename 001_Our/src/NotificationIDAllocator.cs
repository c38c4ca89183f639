/*
 * Hands out integer IDs from an inclusive range, min to max, and keeps a set of the ones in use. A
 * search for a free ID starts at the last one handed out and wraps from max back to min. Freed IDs
 * return to the pool and are found again on a later search.
 */
using System.Collections.Generic;

namespace Our {
    public class NotificationIDAllocator
    {
        private int minID;
        private int maxID = 100; // 100 should be more than enough.
        private int lastAllocated;
        private HashSet<int> allocatedIDs;

        public NotificationIDAllocator(int min, int max)
        {
            minID = min;
            maxID = max;
            lastAllocated = min;
            allocatedIDs = new HashSet<int>();
        }

        /// <summary>
        /// Returns the current position if it is free, otherwise steps forward until it finds a
        /// free ID. Example with range 1..3: the calls return 1, 2 and 3. A fourth call steps
        /// 3→1→2→3, gets back to its start and returns 0 (min−1) to mean nothing is free. If 1 is
        /// freed after that, the next call returns 1.
        /// </summary>
        public int GetNextID()
        {
            int start = lastAllocated;

            while (allocatedIDs.Contains(lastAllocated))
            {
                lastAllocated = _GetNextPotentialID();

                if (lastAllocated == start)
                {
                    // no more ids to use...
                    return (minID - 1);
                }
            }

            allocatedIDs.Add(lastAllocated);
            return lastAllocated;
        }

        /// <summary>
        /// An ID outside the range returns quietly. An ID inside the range that is not currently
        /// allocated logs an error.
        /// </summary>
        public void FreeID(int id)
        {
            if (id < minID || id > maxID)
            {
                // not our ID.
                return;
            }

            if (allocatedIDs.Contains(id))
            {
                allocatedIDs.Remove(id);
            }
            else
            {
                UnityEngine.Debug.LogError("The ID that you want to remove is not allocated");
            }
        }

        private int _GetNextPotentialID()
        {
            return ((lastAllocated != maxID) ? (lastAllocated + 1) : minID);
        }
    }
}
