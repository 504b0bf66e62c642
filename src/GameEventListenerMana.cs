/*
 * Closes the generic listener over ManaScriptableObject payloads, GameEventMana events and
 * UnityEventMana responses.
 */
using UnityEngine;

public class GameEventListenerMana : GameEventListenerGeneric<ManaScriptableObject, GameEventMana, UnityEventMana> { }
