/*
 * Item tile variant that shows an item slot, which may be empty, wires a tooltip button to a given
 * action, and can shrink its icon and swap its material to mark the item as inactive.
 */
using System;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemTamingUi : ItemEntryUI{

    [NotNull, SerializeField] private Button toolTipEngageButton = default;
    [NotNull, SerializeField] private GameObject shadow = default;

    [NotNull, SerializeField] private float inactiveScaleFactor = default;
    [NotNull, SerializeField] private Material inactiveMaterial = default;

    /// <summary>
    /// Set only by Init; Refresh does not change it.
    /// </summary>
    private bool hasItem;

    public void Init(Item item, Action onClickToolTipAction)
    {
        this.item = item;
        // An Item whose ItemObject is missing makes an empty slot, but the Item itself must not be
        // null.
        if (item.ItemObject)
        {
            hasItem = true;

            shadow.SetActive(true);
            itemImg.sprite = item.ItemObject.Icon;
            itemImg.color = new Color32(255,255,255,255);
            amount.text = item.ItemQty.ToString();


            // Old listeners are removed so a reused tile does not run an earlier action.
            toolTipEngageButton.onClick.RemoveAllListeners();
            toolTipEngageButton.onClick.AddListener(() =>
            {
                onClickToolTipAction?.Invoke();
            });
        }
        else
        {
            hasItem = false;

            shadow.SetActive(false);
            itemImg.sprite = null;
            itemImg.color = new Color32(0, 0, 0, 0);
            amount.text = string.Empty;
            
            toolTipEngageButton.onClick.RemoveAllListeners();
        }
    }

    /// <summary>
    /// Updates the quantity only when the new item has an object, so an empty slot stays empty.
    /// </summary>
    public void Refresh(Item item)
    {
        if (item.ItemObject)
        {
            this.item = item;
            amount.text = item.ItemQty.ToString();
        }
    }

    public bool HasItem => hasItem;

    public void SetImageModifier(bool isActive)
    {
        // Empty slots are never changed.
        if(!hasItem)
            return;

        if(isActive)
        {
            itemImg.transform.localScale = new Vector3(1, 1);
            itemImg.material = null;
        }
        else
        {
            // With a factor of 0.8 the icon shows at 80% size with the inactive material; the
            // active branch restores scale 1 and the default material.
            itemImg.transform.localScale = new Vector3(inactiveScaleFactor,inactiveScaleFactor);
            itemImg.material = inactiveMaterial;
        }
    }
}
