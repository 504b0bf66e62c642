/*
 * Pairs an item asset with a reactive quantity and, when the asset has an ItemEffectComponent, a
 * BattleItem whose use callback asks the owning collection to consume one unit.
 */
using Sirenix.OdinInspector;
using UniRx;

public class Item
{
    [ShowInInspector]
    private ItemScriptableObject itemObject;

    private BattleItem battleItem;
    private readonly ItemCollection itemCollection;


    public ItemScriptableObject ItemObject => itemObject;
    public BattleItem BattleItem => battleItem;

    [ShowInInspector]
    public IntReactiveProperty ItemQty = new IntReactiveProperty(0);

    public Item() { }

    public Item(ItemScriptableObject itemObject, int itemQty, ItemCollection itemCollection)
    {
        this.itemObject = itemObject;
        this.itemCollection = itemCollection;
        ItemQty.Value = itemQty;
        InitBattleItem();
    }

    private void InitBattleItem()
    {
        var itemEffectComponent = itemObject.GetComponent<ItemEffectComponent>();
        if (itemEffectComponent != null)
        {
            battleItem = new BattleItem(itemObject.ItemId, itemEffectComponent, () =>
                {
                    itemCollection?.Consume(this, 1);
                });
        }
    }

    public bool CanUseInBattle()
    {
        // Creation is retried lazily, so an item can become battle-usable later; it also needs a
        // positive quantity.
        if (battleItem == null) InitBattleItem();
        return battleItem != null && ItemQty.Value > 0;
    }
}
