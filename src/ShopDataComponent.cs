using UnityEngine;

/// <summary>
/// Makes an item sellable: what it costs, what it gives, and how it is shown in the shop.
/// </summary>
public class ShopDataComponent : BaseItemComponentScriptable
{
    [SerializeField]
    private CraftingItemEntry cost;
    [SerializeField]
    private CraftingItemEntry bundle;
    [SerializeField]
    private string iapProductId;
    /// <summary>
    /// A free item (cost 0) can be redeemed again after this many minutes.
    /// </summary>
    [SerializeField]
    private int coolDownMinutes;
    [SerializeField]
    private bool bestValue;
    [SerializeField]
    private bool popular;
    [SerializeField]
    private int promoValue;

    public CraftingItemEntry Cost => cost;
    public CraftingItemEntry Bundle => bundle;
    public string IapProductId => iapProductId;
    public int CoolDownMinutes => coolDownMinutes;
    public bool BestValue => bestValue;
    public bool Popular => popular;
    public int PromoValue => promoValue;
}
