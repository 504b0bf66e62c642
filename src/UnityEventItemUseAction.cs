/*
 * A serializable UnityEvent carrying an ItemUseAction, for listeners wired in the inspector.
 */
using UnityEngine.Events;

[System.Serializable]
public class UnityEventItemUseAction : UnityEvent<ItemUseAction>
{
}
