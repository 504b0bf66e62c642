/*
 * Action data that pairs an Id with a damage buff amount.
 */
using JetBrains.Annotations;

public class PlayerActionBuffDamage : PlayerAction
{
    public string Id;
    public int DamageBuff;
}
