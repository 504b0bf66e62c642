/*
 * Tracks one started, non-daily achievement, the highest-priority one chosen by Refresh. Refresh
 * runs on Start and when the dispatcher reports completion of the tracked achievement. It then
 * subscribes to that achievement's progress so the text and bar update live.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class AchievementTrackerUI : MonoBehaviour
{
	[NotNull]
	[SerializeField]
	private AchievementCollection achievementCollection;

	[NotNull]
	[SerializeField]
	private TextMeshProUGUI description;

	[NotNull]
	[SerializeField]
	private TextMeshProUGUI progress;

	[NotNull]
	[SerializeField]
	private Image progressBar;

	private Achievement achievement;

	private CompositeDisposable compositeDisposables = new CompositeDisposable();

	private void OnEnable()
	{
		Dispatcher.ActionEvent?.AddListener(LogAction);
	}

	private void OnDisable()
	{
		Dispatcher.ActionEvent?.RemoveListener(LogAction);
	}

	private void OnDestroy()
	{
		compositeDisposables.Clear();
	}

	private void LogAction(Type actionType, IAction action)
	{
		NotificationAchievementCompleted completed = action as NotificationAchievementCompleted;
		if (completed != null && achievement != null && achievement.AchievementObject.AchievementId == completed.AchievementId)
		{
			Refresh();
		}
	}

	private void Start()
	{
		Refresh();
	}

	public void Refresh()
	{
		// Dropping the old subscription first stops a previously tracked achievement from writing
		// to this widget.
		compositeDisposables.Clear();
		IList<Achievement> started = ((IEnumerable<Achievement>)achievementCollection.Achievements)
			.Where(entry => !entry.AchievementObject.ContainsTag(Singleton<Boot>.Instance.AchievementSystem.dailyTag)
				&& entry.StatusProperty.Value == NetworkMessages.AchievementStatusEnum.STARTED)
			.OrderByDescending(x => x.Priority - (x.StatusProperty.Value == NetworkMessages.AchievementStatusEnum.REWARDED ? 1000000 : 0))
			.ToList();
		// With nothing started, the previous achievement and texts remain, but their progress
		// subscription is already gone.
		if (started.Count > 0)
		{
			achievement = started[0];
			UpdateProgress();
			if (achievement != null)
			{
				description.text = achievement.Description;
				achievement.ProgressProperty.Subscribe(val => UpdateProgress()).AddTo(compositeDisposables);
			}
		}
	}

	private void UpdateProgress()
	{
		if (achievement != null)
		{
			// The text caps progress at the target; for example, 3 of 10 reads "3 / 10" and fills
			// the bar to 0.3.
			progress.text = string.Format("{0} / {1}", Mathf.Min(achievement.Progress, achievement.Target), achievement.Target);
			progressBar.fillAmount = Mathf.Clamp((float)achievement.Progress / (float)achievement.Target, 0f, 1f);
		}
	}
}
