/*
 * Removes gems through the position-effect path only: each call destroys the gem at the given
 * position when its row is zero. The three ability overloads do nothing, and any position counts
 * as a valid target.
 */
using System;
using UnityEngine;

/// <summary>
/// Remove All gems from the bottom of the board
/// </summary>
[Serializable]
public class RemoveAtBottom : BaseEffectScriptable
{
    [SerializeField]
    private bool canDestroyIndestructible;

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null)
    {
    }

    public override void ApplyPositionEffect(Vector2Int position, int level)
    {
        // y = 0 means the bottom row
        if (position.y == 0)
        {
            // Positions above row zero are ignored.
            Boot.Instance.GameStore.board.DestroyGem(position, canDestroyIndestructible); 
        }
    }

    public override bool RequiresTarget()
    {
        return false;
    }

    public override bool IsValidTarget(Vector2Int position)
    {
        return true;
    }
}
