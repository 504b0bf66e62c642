/*
 * Asset type that holds the SpawnPointIndicator instances registered while enabled.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "RuntimeSet/SpawnPointIndicator")]
public class SpawnPointIndicatorRuntimeSet : RuntimeSet<SpawnPointIndicator>
{
}
