/*
 * Reads and writes the per-zone spawn progress kept in the Boot singleton's Database.
 */
using NetworkMessages;

namespace PuzzleMMOServer
{

    public class SpawnService
    {   
        public static SpawnDictionary GetSpawnProgression()
        {
           return Singleton<Boot>.Instance.Database.SpawnProgress.SpawnDictionary;
        }

        public static ZoneDictionary GetZoneSpawnProgression(string zoneId)
        {
            ZoneDictionary dictionary = null;
            // When the zone has no entry, TryGetValue leaves the out value at null, so callers
            // must handle null.
            Singleton<Boot>.Instance.Database.SpawnProgress.SpawnDictionary.TryGetValue(zoneId, out dictionary);
            return dictionary;
        }

        public static void SaveZoneSpawnProgression(string zoneId, ZoneDictionary zoneProgressionData)
        {
            // A new zone id adds an entry, while an existing one has its data replaced as a whole,
            // not merged.
            if (!Singleton<Boot>.Instance.Database.SpawnProgress.SpawnDictionary.ContainsKey(zoneId))
            {
                Singleton<Boot>.Instance.Database.SpawnProgress.SpawnDictionary.Add(zoneId, zoneProgressionData);
            }
            else
            {
                Singleton<Boot>.Instance.Database.SpawnProgress.SpawnDictionary[zoneId] = zoneProgressionData;
            }
        }
    }

}
