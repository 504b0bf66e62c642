/*
 * Base for effects that need no target: they report that no target is needed and accept any
 * position.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class NonTargetedEffect : BaseEffectScriptable
{
    public override bool RequiresTarget()
    {
        return false;
    }

    public override bool IsValidTarget(Vector2Int position)
    {
        return true;
    }
}
