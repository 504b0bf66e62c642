/*
 * Asset event raising a list of Vector3, and every listener receives the same list instance the
 * raiser passed.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UnityEventListVector3 : UnityEngine.Events.UnityEvent<IList<Vector3>> { }

[System.Serializable]
[CreateAssetMenu(menuName = "GameEvent/GameEventListVector3")]
public class GameEventListVector3 : GameEventGeneric<IList<Vector3>, GameEventListVector3, UnityEventListVector3> { }
