using UnityEngine;

/// <summary>
/// On the player's character: each time it has walked checkDistance, the spawn manager
/// (de)spawns the spawn points around its new position.
/// </summary>
public class SpawnTrigger : MonoBehaviour
{
    [SerializeField] private float checkDistance = 5f;

    private SpawnManager spawnManager;
    private Vector3 lastCheckPosition;

    public void RegisterSpawnManager(SpawnManager spawnManager)
    {
        this.spawnManager = spawnManager;
        lastCheckPosition = transform.position;
    }

    private void Update()
    {
        if (spawnManager == null || Vector3.Distance(transform.position, lastCheckPosition) < checkDistance)
        {
            return;
        }

        lastCheckPosition = transform.position;
        spawnManager.CheckSpawns(lastCheckPosition);
    }
}
