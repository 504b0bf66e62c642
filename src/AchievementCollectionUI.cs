/*
 * Builds the achievements screen inside a pooled scroll view. Show reads the trophy count and
 * requests dailies; when they arrive, Refresh rebuilds the list and the view scrolls to the first
 * completed entry. The list holds a daily header and its non-locked dailies, shown only when at
 * least one is non-locked, followed by an achievement header and every non-daily achievement in
 * SortAchievements order. Clear drops subscriptions, pooled data and the scroll target. Hide and
 * every Refresh call it. ShowPrompt uses the remembered target to show a tutorial prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class AchievementCollectionUI : SerializedMonoBehaviour
{
	[NotNull]
	[SerializeField]
	private AchievementCollection achievementCollection;

	[NotNull]
	[SerializeField]
	private ItemCollection itemCollection;

	[NotNull]
	[SerializeField]
	private ScrollRectPooled scrollRectPooled;

	[NotNull]
	[SerializeField]
	private ScrollRect scrollRect;

	[OdinSerialize]
	private Dictionary<ObjectTag, Color> backgroundColors = new Dictionary<ObjectTag, Color>();

	[NotNull]
	[SerializeField]
	private TextMeshProUGUI trophy;

	[SerializeField]
	private Color defaultPanelColor;

	[ValueDropdown("LocalizationValues")]
	[LocalizationRequired]
	public string LocalizedDailyHeaderID;

	[ValueDropdown("LocalizationValues")]
	[LocalizationRequired]
	public string LocalizedCountDownTimerID;

	[ValueDropdown("LocalizationValues")]
	[LocalizationRequired]
	public string LocalizedAchievementHeaderID;

	private CompositeDisposable compositeDisposables = new CompositeDisposable();

	private Item item;

	private const float ScrollOffset = 3.5f;

	private ScrollRectPooledData scrollToItem;

	private Action response;

	[UsedImplicitly]
	private List<string> LocalizationValues
	{
		get
		{
			return Singleton<LocalizationManager>.Instance.IDs;
		}
	}

	[ShowInInspector]
	[ReadOnly]
	public string DailyHeader
	{
		get
		{
			return Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDailyHeaderID);
		}
	}

	[ShowInInspector]
	[ReadOnly]
	public string CountDownTimer
	{
		get
		{
			return Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedCountDownTimerID);
		}
	}

	[ShowInInspector]
	[ReadOnly]
	public string AchievementHeader
	{
		get
		{
			return Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedAchievementHeaderID);
		}
	}

	public void Show()
	{
		if (item == null)
		{
			// The trophy item is looked up once and cached; if no item carries the trophy tag it
			// stays null and the trophy text is left unchanged.
			item = ((IEnumerable<Item>)itemCollection.Items).FirstOrDefault(itemEntry => itemEntry.ItemObject.ContainsTag(Singleton<Boot>.Instance.AchievementSystem.trophyTag));
		}
		if (item != null)
		{
			trophy.text = string.Format("{0}", item.ItemQty.Value);
		}
		achievementCollection.RequestDailies().Subscribe(_ =>
		{
			Refresh();
			scrollRectPooled.ScrollToItem(scrollToItem);
		}).AddTo(compositeDisposables);
	}

	private void Refresh()
	{
		Clear();
		// This count decides whether the daily section appears and also serves as that header's
		// total.
		int unlockedCount = achievementCollection.Dailies.Count(x => x.StatusProperty.Value != NetworkMessages.AchievementStatusEnum.LOCKED);
		if (unlockedCount > 0)
		{
			scrollRectPooled.AddData(new AchievementScrollRectCategory(DailyHeader, achievementCollection.Dailies, unlockedCount, CountDownTimer));
			foreach (Achievement daily in achievementCollection.Dailies)
			{
				if (daily.StatusProperty.Value != NetworkMessages.AchievementStatusEnum.LOCKED)
				{
					Color color;
					// All dailies share the colour keyed by the daily tag, falling back to the
					// default panel colour.
					if (!backgroundColors.TryGetValue(Singleton<Boot>.Instance.AchievementSystem.dailyTag, out color))
					{
						color = defaultPanelColor;
					}
					// Passing Refresh as the claim callback rebuilds the whole list after a claim,
					// so order and counters follow the new status.
					scrollRectPooled.AddData(new AchievementScrollRectElement(daily, color, scrollRect, Refresh));
				}
			}
		}
		// An empty countdown message puts this header into fixed-text mode with no timer.
		scrollRectPooled.AddData(new AchievementScrollRectCategory(AchievementHeader, achievementCollection.NonDailies, achievementCollection.NonDailies.Count, string.Empty));
		SortAchievements(achievementCollection.NonDailies);
		scrollRectPooled.PopulateScrollView();
	}

	public void SortAchievements(IEnumerable<Achievement> list)
	{
		// Completed entries get +1000000 and rewarded entries get -1000000 on top of Priority.
		// Completed entries rise to the top and rewarded ones sink, as long as priorities stay
		// within that range. For example, priorities 5 (completed), 50 (started) and 80 (rewarded)
		// give keys 1000005, 50 and -999920.
		IEnumerable<Achievement> sorted = list.OrderByDescending(x => x.Priority
			- (x.StatusProperty.Value == NetworkMessages.AchievementStatusEnum.REWARDED ? 1000000 : 0)
			+ (x.StatusProperty.Value == NetworkMessages.AchievementStatusEnum.COMPLETED ? 1000000 : 0));
		foreach (Achievement entry in sorted)
		{
			AchievementScrollRectElement element = new AchievementScrollRectElement(entry, defaultPanelColor, scrollRect, Refresh);
			scrollRectPooled.AddData(element);
			// Clear nulls scrollToItem before this runs, so the target is the first completed
			// entry in sorted order.
			if (entry.StatusProperty.Value == NetworkMessages.AchievementStatusEnum.COMPLETED && scrollToItem == null)
			{
				scrollToItem = element;
			}
		}
	}

	public void Hide()
	{
		Clear();
	}

	private void Clear()
	{
		scrollToItem = null;
		compositeDisposables.Clear();
		scrollRectPooled.ClearData();
		response = null;
	}

	public void ShowPrompt()
	{
		// The cast fails for a null target or a category row, and then no prompt is shown. The
		// target is cleared in every case, so the prompt appears at most once per target.
		AchievementScrollRectElement element = scrollToItem as AchievementScrollRectElement;
		if (element != null)
		{
			FtueButton ftueButton = element.Ui.GetComponent<FtueButton>();
			if (ftueButton != null)
			{
				ftueButton.ShowPrompt();
			}
		}
		scrollToItem = null;
	}
}
