/*
 * Shows a popup for each achievement-completed notification. LogAction queues the achievement id
 * and level from the dispatcher. Play fills in the title, description, trophy count and reward
 * item. It then starts the timeline at once when in the World scene, or waits for the next switch
 * to World. When the timeline stops, the next queued entry plays, so popups appear one after
 * another.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

public class AchievementCompleteUI : MonoBehaviour
{
	[NotNull]
	[SerializeField]
	private TextMeshProUGUI title;

	[NotNull]
	[SerializeField]
	private TextMeshProUGUI description;

	[NotNull]
	[SerializeField]
	private TextMeshProUGUI trophy;

	[NotNull]
	[SerializeField]
	private ItemEntryUI itemEntry;

	[NotNull]
	[SerializeField]
	private PlayableDirector director;

	[NotNull]
	[SerializeField]
	private Transform root;

	private IDisposable disposable;

	private Queue<QueueData> queue = new Queue<QueueData>();

	private void OnEnable()
	{
		// Entries queued before disabling are dropped; OnDisable has already disposed any pending
		// scene wait.
		queue.Clear();
		Dispatcher.ActionEvent?.AddListener(LogAction);
		director.stopped += OnPlayableDirectorStopped;
	}

	private void OnDisable()
	{
		disposable?.Dispose();
		disposable = null;
		Dispatcher.ActionEvent?.RemoveListener(LogAction);
		director.stopped -= OnPlayableDirectorStopped;
	}

	private void OnPlayableDirectorStopped(PlayableDirector aDirector)
	{
		if (queue.Count > 0)
		{
			Play(queue.Dequeue());
		}
	}

	private void LogAction(Type actionType, IAction action)
	{
		NotificationAchievementCompleted completed = action as NotificationAchievementCompleted;
		if (completed != null)
		{
			queue.Enqueue(new QueueData
			{
				AchievementId = completed.AchievementId,
				Level = completed.Level
			});
			// Plays at once only when idle and no play waits for the World scene. Otherwise the
			// entry waits for OnPlayableDirectorStopped.
			if (director.state != PlayState.Playing && disposable == null)
			{
				Play(queue.Dequeue());
			}
		}
	}

	private void Play(QueueData data)
	{
		AchievementScriptableObject achievementObject = Singleton<Boot>.Instance.AchievementSystem.GetAchievement(data.AchievementId);
		title.text = achievementObject.AchievementName;
		description.text = achievementObject.GetDescription(data.Level);
		IList<RewardData> rewards = achievementObject.Rewards(data.Level);
		trophy.text = string.Empty;
		if (rewards != null && rewards.Count > 0)
		{
			foreach (RewardData reward in rewards)
			{
				// Trophy rewards only set the counter. Every other reward goes into the one item
				// slot, so with several non-trophy rewards the last one is shown.
				if (reward.ItemObject.ContainsTag(Singleton<Boot>.Instance.AchievementSystem.trophyTag))
				{
					trophy.text = reward.Qty.ToString();
				}
				else
				{
					itemEntry.Init(Singleton<Boot>.Instance.ItemSystem.GetItem(reward.ItemObject.ItemId), reward.Qty);
					itemEntry.SetClickEnable(false);
				}
			}
		}
		if (Singleton<GameStateManager>.Instance.IsInWorld)
		{
			root.gameObject.SetActive(true);
			director.Play();
			return;
		}
		// This replaces any earlier pending wait. The subscription nulls disposable when it fires,
		// so LogAction can again play entries directly.
		disposable?.Dispose();
		disposable = Singleton<GameStateManager>.Instance.OnSceneChanged
			.Where(scene => scene == GameStateManager.eScene.World)
			.Take(1)
			.Subscribe(_ =>
			{
				disposable = null;
				root.gameObject.SetActive(true);
				director.Play();
			});
	}

	private struct QueueData
	{
		public string AchievementId;

		public int Level;
	}
}
