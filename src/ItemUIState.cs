/*
 * Shows an item icon with a quantity and passes pointer clicks and presses to callbacks that are
 * set from outside.
 */
using System;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public struct ItemData
{
    public Sprite ItemIcon;
    public int ItemQty;

    public ItemData(Sprite itemIcon, int itemQty)
    {
        ItemIcon = itemIcon;
        ItemQty = itemQty;
    }
}

public class ItemUI : UIBehaviour
{
    [NotNull] [SerializeField] TextMeshProUGUI resourceText;
    [NotNull] [SerializeField] Image resourceIcon;

    Action onPointerClickAction;
    Action onPointerDownAction;
    
    protected override void Awake()
    {
    }

    /// <summary>
    /// Shows the bare number, while the Sprite overload below adds an "x" in front of it. Both hide
    /// the whole object when the quantity is 0 or less.
    /// </summary>
    public void SetItem(ItemData itemData)
    {
        resourceText.text = itemData.ItemQty.ToString();
        resourceIcon.sprite = itemData.ItemIcon;
        gameObject.SetActive(itemData.ItemQty > 0);
    }

    public void SetItem(Sprite itemIcon, int itemQty)
    {
        resourceText.text = $"x{itemQty}";
        resourceIcon.sprite = itemIcon;
        gameObject.SetActive(itemQty > 0);
    }
    
    /// <summary>
    /// Each setter replaces the previous callback rather than adding to it.
    /// </summary>
    public void SetOnPointerClickAction(Action action)
    {
        onPointerClickAction = action;
    }

    public void SetOnPointerDownAction(Action action)
    {
        onPointerDownAction = action;
    }
    
    /// <summary>
    /// Does nothing until a callback has been set.
    /// </summary>
    public void OnClick()
    {
        onPointerClickAction?.Invoke();
    }

    public void OnPointerDown()
    {
        onPointerDownAction?.Invoke();
    }
}
