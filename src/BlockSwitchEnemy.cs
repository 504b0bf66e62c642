/// <summary>
/// Block action naming the enemy id being replaced and the enemy id replacing it.
/// </summary>
public class BlockSwitchEnemy : BlockAction
{
    public string OldEnemyId;
    public string NewEnemyId;
}
