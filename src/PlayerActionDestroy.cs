/*
 * Action data that names the Id of the entity to destroy.
 */
using JetBrains.Annotations;

public class PlayerActionDestroy : PlayerAction
{
    public string Id;
}
