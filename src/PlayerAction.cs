/*
 * Abstract base type for player action data; it adds nothing to IAction.
 */
using UnityEngine;

public abstract class PlayerAction : IAction
{
}
