using UnityEngine;

/// <summary>
/// One reward line: an item and its quantity, flat or by level.
/// </summary>
[System.Serializable]
public class RewardData
{
    [SerializeField]
    private ItemScriptableObject itemObject;
    [SerializeField]
    private int qty;
    [SerializeField]
    private ProgressionValueInt progressionValue = new ProgressionValueInt();

    public ItemScriptableObject ItemObject => itemObject;
    public int Qty => qty;
    /// <summary>
    /// Quantity by level; where it gives 0, Qty is used.
    /// </summary>
    public ProgressionValueInt ProgressionValue => progressionValue;
}
