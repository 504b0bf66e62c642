/*
 * Board trigger data that adds a single mana asset reference.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Ftue/FtueBoardManaTriggerData")]
public class FtueBoardManaTriggerData : FtueBoardTriggerData
{
    [SerializeField] private ManaScriptableObject manaScript;

    #region Properties
    public ManaScriptableObject ManaScript => manaScript;
    #endregion
}
