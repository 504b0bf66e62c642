/*
 * Base for list items; ScrollRectPooled fills Prefab and Position and calls Init on each spawned
 * instance.
 */
using UnityEngine;

public abstract class ScrollRectPooledData
{
    public GameObject Prefab;
    public Vector2 Position;

    public abstract void Init(GameObject uiElement);
}
