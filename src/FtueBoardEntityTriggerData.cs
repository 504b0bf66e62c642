/*
 * Board trigger data that also names a PlayerObject entity, which is read through Entity.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Ftue/FtueBoardEntityTriggerData")]
public class FtueBoardEntityTriggerData : FtueBoardTriggerData
{
    [SerializeField]
    private PlayerObject entity;

    public PlayerObject Entity => entity;
}
