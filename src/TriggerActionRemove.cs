/*
 * Trigger action data that names the Id of a trigger to remove.
 */
using JetBrains.Annotations;

public class TriggerActionRemove : TriggerAction
{
    public string Id;
}
