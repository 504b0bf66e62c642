/*
 * Per-zone saved list of collectibles, stored under a fixed prefix followed by the zone id. Load
 * tries the cloud save first, otherwise reads the same key through the local serialization helper,
 * and falls back to an empty list. Save replaces the list with a copy of the given collectibles
 * and writes it to the cloud under the same key. The spawn manager compares this list with the
 * server's and respawns from it when they match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using PuzzleMMOServer;
using UniRx;
using UnityEngine;

[Serializable]
public class ZoneCollectibles : IEnumerable<Collectible>
{
    private const string zonePrefix = "CollectilesForZone";
    private int zoneId { get; set; }

    [SerializeField]
    private List<Collectible> zoneCollectibles = new List<Collectible>();

    public static IObservable<ZoneCollectibles> Load(int zoneId)
    {
        return CloudSaveHelper.LoadGameFile(zonePrefix + zoneId)
            .ContinueWith(file =>
            {
                // A null cloud file falls back to the local copy stored under the same key.
                var collectibles = file == null ? DataSerializationHelper.Load<ZoneCollectibles>(zonePrefix + zoneId) : DataSerializationHelper.Load<ZoneCollectibles>(file);

                if (collectibles == null)
                {
                    // Missing data becomes an empty list, which matches the server only when the
                    // server also reports no collectibles.
                    collectibles = new ZoneCollectibles();
                }

                // Set after loading, so Save writes back to the same key the data came from.
                collectibles.zoneId = zoneId;

                return Observable.Return(collectibles);
            });
    }

    public IObservable<Unit> Save(IList<Collectible> collectibles)
    {
        // Copies the list, so later changes to the passed list, such as SpawnedCollectibles.Clear,
        // do not empty what is saved.
        zoneCollectibles = new List<Collectible>(collectibles);
        return CloudSaveHelper.SaveGameFile(zonePrefix + zoneId, DataSerializationHelper.Save(this, zonePrefix + zoneId));
    }

    public void Clear()
    {
        zoneCollectibles.Clear();
    }

    public static void InvalidateData()
    {
        // Writes empty strings to the local entries for zone ids 0 through 4.
        for (var zoneId = 0; zoneId < 5; zoneId++)
        {
            PlayerPrefs.SetString(zonePrefix + zoneId, string.Empty);
        }
    }

    public int Count => zoneCollectibles.Count;

    /// <summary>
    /// The setter replaces a whole entry; the manager instead changes entries in place to attach
    /// spawn areas.
    /// </summary>
    public Collectible this[int index]
    {
        get { return zoneCollectibles[index]; }
        set
        {
            zoneCollectibles[index] = value;
        }
    }
    
    public IEnumerator<Collectible> GetEnumerator()
    {
        return zoneCollectibles.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return zoneCollectibles.GetEnumerator();
    }
}
