/*
 * Create action data: an Id, a script ID, a level, an enemy flag and a health modifier.
 */
using JetBrains.Annotations;

public class PlayerActionCreate : PlayerAction
{
    public string Id;
    public string PlayerScriptId;
    public int Level;
    public bool IsEnemy;
    public float HealthModifier;
}
