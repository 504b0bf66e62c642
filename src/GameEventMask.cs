/*
 * Asset event raising a MaskTransform, with a concrete UnityEvent subclass Unity can serialize.
 */
using UnityEngine;

[System.Serializable]
public class UnityEventMask : UnityEngine.Events.UnityEvent<MaskTransform> { }

[System.Serializable]
[CreateAssetMenu(menuName = "GameEvent/GameEventMask")]
public class GameEventMask : GameEventGeneric<MaskTransform, GameEventMask, UnityEventMask> { }
