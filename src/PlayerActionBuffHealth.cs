/*
 * Action data that pairs an Id with a health buff amount.
 */
using JetBrains.Annotations;

public class PlayerActionBuffHealth : PlayerAction
{
    public string Id;
    public int HealthBuff;
}
