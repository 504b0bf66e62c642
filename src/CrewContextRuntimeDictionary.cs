using UnityEngine;

/// <summary>
/// Shared asset keyed by a character's instance id, holding the crew context icon shown over it.
/// </summary>
[CreateAssetMenu(menuName = "RuntimeDictionary/CrewContextRuntimeDictionary")]
public class CrewContextRuntimeDictionary : RuntimeDictionary<string, CrewContextIcon>
{
}
