/*
 * Sets up the battle item bar each time it is enabled. The bar is hidden when there are no battle
 * items. Otherwise each UI slot i shows the item stored under key i, and slots with no item are
 * hidden.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class BattleItemBarUI : MonoBehaviour
{
	[SerializeField]
	private RectTransform bar;

	[SerializeField]
	private List<BattleItemUI> battleItemUIList = new List<BattleItemUI>();

	private Item item;

	private void OnEnable()
	{
		ItemCollection itemCollection = Singleton<Boot>.Instance.SaveSystem.ItemCollection;
		if (itemCollection.BattleItems.Count > 0)
		{
			bar.gameObject.SetActive(true);
			for (int i = 0; i < battleItemUIList.Count; i++)
			{
				BattleItemUI battleItemUI = battleItemUIList[i];
				Item slotItem;
				// Keys past the slot list are ignored; items at keys 0 and 2 with three slots show
				// slots 0 and 2 and hide slot 1.
				if (itemCollection.BattleItems.TryGetValue(i, out slotItem))
				{
					battleItemUI.gameObject.SetActive(true);
					battleItemUI.SetItem(slotItem);
				}
				else
				{
					battleItemUI.gameObject.SetActive(false);
				}
			}
			return;
		}
		bar.gameObject.SetActive(false);
	}

	public void ShowFtueForItemSlot(int itemSlot)
	{
		if (itemSlot < battleItemUIList.Count)
		{
			battleItemUIList[itemSlot].GetComponent<FtueButton>().ShowBoardTriggerPrompt();
		}
	}
}
