/*
 * Drives one battle item slot. SetItem binds the icon, a live quantity label, a click handler and
 * a long-press tooltip, and OnDisable drops these bindings. A click uses the item on the board
 * when it can be used in battle, or raises an error when none are left.
 */
using System;
using JetBrains.Annotations;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class BattleItemUI : MonoBehaviour
{
	[SerializeField]
	private Transform slot;

	[SerializeField]
	private Button button;

	[SerializeField]
	[NotNull]
	private Image itemIconImage;

	[SerializeField]
	[NotNull]
	private TextMeshProUGUI itemQty;

	[SerializeField]
	[NotNull]
	private ToolTip toolTip;

	[SerializeField]
	[NotNull]
	private ObservablePointerTrigger pointerTrigger;

	[SerializeField]
	[NotNull]
	private GameEventErrorMessage gameEventErrorMessage;

	[SerializeField]
	[NotNull]
	private ErrorMessage errorMessage;

	private readonly CompositeDisposable composite = new CompositeDisposable();

	private Item item;

	private void OnDisable()
	{
		composite.Clear();
	}

	public void SetItem(Item itemForSlot)
	{
		// Clearing first keeps a rebind from stacking duplicate click, long-press and quantity
		// handlers.
		composite.Clear();
		item = itemForSlot;
		itemIconImage.sprite = item.ItemObject.Icon;
		item.ItemQty.Subscribe(qty => itemQty.text = string.Format("x{0}", qty)).AddTo(composite);
		button.onClick.AsObservable().Subscribe(_ => OnClick()).AddTo(composite);
		pointerTrigger.OnLongPressAsObservable().Subscribe(_ => ShowTooltip()).AddTo(composite);
	}

	public void OnClick()
	{
		if (item.CanUseInBattle())
		{
			Singleton<Boot>.Instance.GameStore.board.UseItem(item.BattleItem);
			return;
		}
		// When the item can't be used but its quantity is still positive, the click does nothing.
		if (item.ItemQty.Value <= 0)
		{
			gameEventErrorMessage.Raise(errorMessage);
		}
	}

	public void ShowTooltip()
	{
		if (item != null)
		{
			toolTip.ShowText(item.ItemObject.ItemName, item.ItemObject.ItemDescription, "");
			toolTip.SetTargetPosition(itemIconImage.rectTransform);
		}
	}

	public void SetClickable(bool state)
	{
		// The button is clickable only when enabled, an item is bound and at least one remains.
		button.interactable = state && item != null && item.ItemQty.Value > 0;
	}
}
