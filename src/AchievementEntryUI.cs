/*
 * Binds one achievement row: title, description, trophy count, progress bar and text, reward item,
 * and a claim button that follows the achievement's status. Init subscribes to status changes so
 * the row redraws whenever the status changes. OnClaim spends keys when the achievement requires
 * them and asks the collection to claim the reward. On success it records the reward slot's rect,
 * clears the claim badge, re-checks completion, then refreshes and calls the owner's callback.
 */
using System;
using JetBrains.Annotations;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class AchievementEntryUI : MonoBehaviour
{
	[NotNull]
	[SerializeField]
	private AchievementCollection achievementCollection;

	[NotNull]
	[SerializeField]
	private ItemCollection itemCollection;

	[NotNull]
	[SerializeField]
	private Image panel;

	[NotNull]
	[SerializeField]
	private TextMeshProUGUI title;

	[NotNull]
	[SerializeField]
	private TextMeshProUGUI body;

	[NotNull]
	[SerializeField]
	private TextMeshProUGUI trophy;

	[NotNull]
	[SerializeField]
	private Image progress;

	[NotNull]
	[SerializeField]
	private TextMeshProUGUI progressAmount;

	[NotNull]
	[SerializeField]
	private ItemEntryUI itemEntry;

	[NotNull]
	[SerializeField]
	private Button claimButton;

	[NotNull]
	[SerializeField]
	private Transform cleared;

	[NotNull]
	[SerializeField]
	private RectTransformRegistry rectTransformRegistry;

	[NotNull]
	[SerializeField]
	private Transform claimWithKeysDisplay;

	[NotNull]
	[SerializeField]
	private TextMeshProUGUI keysRequiredAmt;

	[NotNull]
	[SerializeField]
	private GameEventErrorMessage gameEventErrorMessage;

	[SerializeField]
	private ErrorMessage insufficientItemErrorMessage;

	private Achievement achievement;

	private CompositeDisposable compositeDisposables = new CompositeDisposable();

	private Action onClaimAction;

	private ScrollRect scrollRect;

	public Achievement Achievement
	{
		get
		{
			return achievement;
		}
	}

	public void Init(Achievement achievement, Color panelColor, Action onClaimAction = null)
	{
		this.achievement = achievement;
		this.onClaimAction = onClaimAction;
		// A row can be initialised again; dropping the previous subscription stops the old
		// achievement from redrawing it.
		compositeDisposables.Clear();
		achievement.StatusProperty.Subscribe(value => Refresh(value)).AddTo(compositeDisposables);
		bool needsKeys = achievement.AchievementObject.KeysRequired > 0;
		claimWithKeysDisplay.gameObject.SetActive(needsKeys);
		keysRequiredAmt.text = string.Format("x {0}", achievement.AchievementObject.KeysRequired);
		panel.color = panelColor;
		Refresh(achievement.StatusProperty.Value);
	}

	public void OnClaim()
	{
		bool canClaim = false;
		int keysRequired = achievement.AchievementObject.KeysRequired;
		// Keys are consumed before the claim request is sent. For example, with 3 keys required
		// and 2 held, the error is raised and nothing is claimed; with 0 required the claim is
		// free.
		if (keysRequired > 0 && itemCollection.HasEnough(Singleton<Boot>.Instance.ItemSystem.KeyId, keysRequired))
		{
			canClaim = true;
			itemCollection.Consume(itemCollection.FindItem(Singleton<Boot>.Instance.ItemSystem.KeyId), keysRequired);
		}
		else if (keysRequired == 0)
		{
			canClaim = true;
		}
		else
		{
			gameEventErrorMessage.Raise(insufficientItemErrorMessage);
		}
		if (!canClaim)
		{
			return;
		}
		achievementCollection.ClaimReward(achievement.AchievementObject.AchievementId, () =>
		{
			// Stores the reward icon's rect in the shared registry under this achievement's id.
			rectTransformRegistry.AchievementRectTransform[achievement.AchievementObject.AchievementId] = ComponentExtensions.rectTransform(itemEntry);
			Dispatcher.Dispatch<NotificationSimulation, NotificationAction>(Singleton<Boot>.Instance.GameStore.notificationSimulationState, new NotificationClearUnlockables
			{
				Topic = NotificationBadgeTopic.NEW_ACHIEVEMENT_CLAIM,
				NotificationId = achievement.AchievementObject.AchievementId
			});
			achievement.CheckCompletionOnlyUpdateOnSuccess(() =>
			{
				Refresh(achievement.StatusProperty.Value);
				onClaimAction?.Invoke();
			});
		});
	}

	private void Refresh(NetworkMessages.AchievementStatusEnum status)
	{
		// REWARDED hides the button and shows the cleared mark; otherwise the button is visible
		// but clickable only when COMPLETED.
		cleared.gameObject.SetActive(status == NetworkMessages.AchievementStatusEnum.REWARDED);
		claimButton.gameObject.SetActive(status != NetworkMessages.AchievementStatusEnum.REWARDED);
		claimButton.interactable = status == NetworkMessages.AchievementStatusEnum.COMPLETED;
		title.text = achievement.Header;
		body.text = achievement.Description;
		trophy.text = achievement.Trophy.ToString();
		// The fill ratio is clamped to 0..1 and the text caps progress at the target, so progress
		// 7 of 5 fills fully and reads "5 / 5".
		progress.fillAmount = Mathf.Clamp((float)achievement.Progress / (float)achievement.Target, 0f, 1f);
		progressAmount.text = string.Format("{0} / {1}", Mathf.Min(achievement.Progress, achievement.Target), achievement.Target);
		RewardData reward = achievement.Reward;
		if (reward != null)
		{
			itemEntry.Init(Singleton<Boot>.Instance.ItemSystem.GetItem(reward.ItemObject.ItemId), reward.Qty);
			itemEntry.SetScrollRect(scrollRect);
			itemEntry.SetClickEnable(false);
		}
	}

	public void SetScrollRect(ScrollRect parentScrollRect)
	{
		scrollRect = parentScrollRect;
	}

	private void OnDestroy()
	{
		compositeDisposables.Clear();
	}
}
