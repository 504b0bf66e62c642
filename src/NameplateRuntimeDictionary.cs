/*
 * Asset that maps each character Transform to the nameplate shown for it.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "RuntimeDictionary/NameplateRuntimeDictionary")]
public class NameplateRuntimeDictionary : RuntimeDictionary<Transform, NameplateUI>
{
}
