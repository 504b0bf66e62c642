/*
 * Action data that carries an Id and a health value.
 */
using JetBrains.Annotations;

public class PlayerActionUpdateHealth : PlayerAction
{
    public string Id;
    public int Health;
}
