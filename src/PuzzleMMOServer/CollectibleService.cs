/*
 * Keeps one list of rolled collectible item ids in the database's collectible state and rerolls it
 * lazily, only when GetCollectibleForZone runs past the refresh time. The list is not kept per
 * zone: the zone id only picks the pool at roll time. Collecting removes one matching id before
 * the award, so each rolled entry is taken once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;

namespace PuzzleMMOServer
{
    /// <summary>
    /// Rolls the collectibles from the zone's weighted pool once per refresh period; collecting
    /// one awards one of that item.
    /// </summary>
    public class CollectibleService
    {
        private const int CollectiblesPerRefresh = 5;
        private static readonly TimeSpan RefreshPeriod = TimeSpan.FromMinutes(30);

        private readonly Random random = new Random();

        public List<string> GetCollectibleForZone(int zoneId)
        {
            var database = Singleton<Boot>.Instance.Database;
            var state = database.CollectibleState;
            if (DateTime.UtcNow >= state.NextRefreshTime)
            {
                // A null Pool becomes an empty list, so every roll gives null and the new list is
                // empty.
                var pool = database.CollectiblePoolTable.FirstOrDefault(entry => entry.ZoneId == zoneId).Pool
                           ?? new List<CollectibleItemEntry>();
                // Five rolls with replacement, so an item id can repeat; null results are dropped,
                // leaving fewer than five.
                state.CurrentCollectible = Enumerable.Range(0, CollectiblesPerRefresh)
                    .Select(_ => RollForCollectible(pool))
                    .Where(itemId => itemId != null)
                    .ToList();
                state.NextRefreshTime = DateTime.UtcNow.Add(RefreshPeriod);
            }

            return state.CurrentCollectible;
        }

        public static long GetRefreshTimer(int zoneId)
        {
            return Singleton<Boot>.Instance.Database.CollectibleState.NextRefreshTime.ToFileTimeUtc();
        }

        public static void CollectCollectible(int zoneId, string collectibleId)
        {
            if (!Singleton<Boot>.Instance.Database.CollectibleState.CurrentCollectible.Remove(collectibleId))
            {
                throw new PuzzleException(ErrorCode.Invalid_Id, "Invalid collectible id");
            }

            InventoryService.AwardItem(collectibleId, 1);
        }

        /// <summary>
        /// Weighted pick; null for an empty or all-zero pool.
        /// </summary>
        private string RollForCollectible(List<CollectibleItemEntry> pool)
        {
            // Example: weights 3 and 1 give Next(4) in 0..3; choices 0 to 2 go negative on the
            // first entry, and 3 reaches -1 only on the second.
            var choice = random.Next(pool.Sum(entry => entry.Weight));
            foreach (var entry in pool)
            {
                choice -= entry.Weight;
                if (choice < 0)
                {
                    return entry.Item.ItemId;
                }
            }

            return null;
        }
    }
}
