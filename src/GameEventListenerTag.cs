/*
 * Closes the generic listener over ObjectTag payloads, GameEventTag events and UnityEventTag
 * responses.
 */
using UnityEngine;

public class GameEventListenerTag : GameEventListenerGeneric<ObjectTag, GameEventTag, UnityEventTag> { }
