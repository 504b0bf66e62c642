using System;

/// <summary>
/// A trigger that can take over an action before it is dispatched, and apply its own effect in its
/// place at the triggering player's level.
/// </summary>
[Serializable]
public abstract class BaseTriggerEffect
{
    public abstract bool WillTrigger(IAction action);
    public abstract void Trigger(IAction action, int level);
}
