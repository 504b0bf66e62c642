using UnityEngine;

/// <summary>
/// Shared asset keyed by a character's instance id, where each CharacterVisual registers itself.
/// </summary>
[CreateAssetMenu(menuName = "RuntimeDictionary/CharacterRuntimeDictionary")]
public class CharacterRuntimeDictionary : RuntimeDictionary<string, CharacterVisual>
{
}
