using UnityEngine;

/// <summary>
/// Labels collectible spawn areas; a collectible spawns only in areas of its groups.
/// </summary>
[CreateAssetMenu(menuName = "Collectible/SpawnGroup")]
public class SpawnGroup : ScriptableObject
{
}
