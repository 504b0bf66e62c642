/*
 * Asset holding the UILod instances that are currently enabled, filled by UILod itself.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "RuntimeSet/UILodRuntimeSet")]
public class UILodRuntimeSet : RuntimeSet<UILod> { }
