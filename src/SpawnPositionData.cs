using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawn and battle slots for a spawn point. Slot 0 is SpawnPosition1 and the first battle slot is
/// enemyBattlePosition.
/// </summary>
public class SpawnPositionData : MonoBehaviour
{
	/// <summary>
	/// The 'dont touch' location of the npc to be spawned when a chibi reach its destination.
	/// </summary>
	[SerializeField]
	private Transform spawnPosition1;

	[SerializeField]
	private Transform spawnPosition2;

	[SerializeField]
	private Transform spawnPosition3;


	/// <summary>
	/// Location in the arena where the hero will spawn in.
	/// </summary>
	[SerializeField]
	private Transform heroBattlePosition;

	/// <summary>
	/// Location in the arena where the first enemy will spawn in.
	/// </summary>
	[SerializeField]
	private Transform enemyBattlePosition;

	/// <summary>
	/// Location in the arena where the second enemy will spawn in.
	/// </summary>
	[SerializeField]
	private Transform wave2BattlePosition;

	/// <summary>
	/// Location in the arena where the third enemy will spawn in.
	/// </summary>
	[SerializeField]
	private Transform wave3BattlePosition;

	private List<Transform> spawnPositionList;
	private List<Transform> battlePositionList;

	public Transform SpawnPosition1 => spawnPosition1;

	public Transform HeroBattlePosition => heroBattlePosition;

	public Transform EnemyBattlePosition => enemyBattlePosition;

	/// <summary>
	/// Returns null past the end. An unassigned field also yields null, and callers skip null.
	/// </summary>
	public Transform GetSpawnPointTransform(int index)
	{
		if (index >= SpawnPositionList.Count)
		{
			return null;
		}

		return spawnPositionList[index];
	}

	public Transform GetBattlePointTransform(int index)
	{
		if (index >= BattlePositionList.Count)
		{
			return null;
		}

		return battlePositionList[index];
	}

	/// <summary>
	/// Built once on first access. Changing the fields afterwards does not update the list.
	/// </summary>
	public List<Transform> SpawnPositionList => spawnPositionList ?? (spawnPositionList = new List<Transform>()
	{
		spawnPosition1,
		spawnPosition2,
		spawnPosition3,
	});

	/// <summary>
	/// Built once on first access, like SpawnPositionList.
	/// </summary>
	public List<Transform> BattlePositionList => battlePositionList ?? (battlePositionList = new List<Transform>()
	{
		enemyBattlePosition,
		wave2BattlePosition,
		wave3BattlePosition,
	});
}
