/*
 * Keeps one pooled icon per teleporter, creating and removing icons in response to spawn and
 * despawn callbacks, and passes an icon's teleport choice on as a zone-change event. The enabled
 * flag is stored so that icons spawned later start in the current enabled state.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

public class TeleportIconManager : MonoBehaviour
{
    [NotNull] [SerializeField] private TeleportIcon zoneIconPrefab;

    [NotNull] [SerializeField] private GameEventString gameEventChangeZone;

    private Dictionary<Teleporter, TeleportIcon> lookupTable = new Dictionary<Teleporter, TeleportIcon>();

    private bool isTeleporterEnabled;

    public void OnSpawnTeleporterIcon(GameObject teleportObj)
    {
        Teleporter teleporter = teleportObj.GetComponent<Teleporter>();
        // checking for null is needed for moving teleporters.
        if (teleporter && !lookupTable.ContainsKey(teleporter))
        {
            var newIcon = PoolManager.Spawn(zoneIconPrefab.transform, this.transform)
                .GetComponent<TeleportIcon>();
            
            newIcon.SetTeleportArea(teleporter,OnTeleport);
            newIcon.SetEnabled(isTeleporterEnabled);
            // The key check above means repeated spawn events for one teleporter still leave just
            // one icon.
            lookupTable.Add(teleporter, newIcon);
        }
    }

    public void OnDespawnTeleporterIcon(GameObject teleportObj)
    {
        Teleporter teleporter = teleportObj.GetComponent<Teleporter>();
        if (teleporter && lookupTable.ContainsKey(teleporter))
        {
            // The icon goes back to the pool rather than being destroyed, and removing the key
            // lets a later spawn event create a new icon.
            PoolManager.Despawn(lookupTable[teleporter].transform);
            lookupTable.Remove(teleporter);
        }
    }

    public void EnableTeleporter()
    {
        isTeleporterEnabled = true;
        foreach (var kv in lookupTable)
        {
            kv.Value.SetEnabled(true);
        }
    }

    public void DisableTeleporter()
    {
        isTeleporterEnabled = false;
        foreach (var kv in lookupTable)
        {
            kv.Value.SetEnabled(false);
        }
    }

    private void OnTeleport(string zoneName)
    {
        gameEventChangeZone.Raise(zoneName);
    }

    /// <summary>
    /// This only switches GameObjects on or off and leaves isTeleporterEnabled unchanged, so icons
    /// spawned afterwards are not hidden by it.
    /// </summary>
    public void ToggleAll(bool isShow)
    {
        foreach (var kv in lookupTable)
        {
            kv.Value.gameObject.SetActive(isShow);
        }
    }
}
