using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Board-wide events for the effect players: a board effect to show, and the cells whose gems were
/// destroyed.
/// </summary>
public class BoardEvents : Singleton<BoardEvents>
{
    public UnityEvent<IAction> BoardEventEffect { get; } = new UnityEvent<IAction>();
    public UnityEvent<List<Vector2Int>> BoardDestroyGems { get; } = new UnityEvent<List<Vector2Int>>();
}
