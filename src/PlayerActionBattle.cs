/// <summary>
/// Battle action data: levels, enemy type, spawner, zone (which defaults to ZONE_1), start time and
/// turn count.
/// </summary>
public class PlayerActionBattle : PlayerAction
{
    public int EnemyLevel;
    public int PlayerLevel;
    public string EnemyTypeId;
    public string SpawnerObjectType;
    public string SpawnerObjectId;
    public string ZoneId = "ZONE_1";
    public long BattleStartTime;
    public int NumTurns;
}
