/*
 * Empty component with no data or behavior of its own.
 */
using UnityEngine;

public class SpawnPointPlayer : MonoBehaviour
{
}
