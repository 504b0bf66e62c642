/*
 * Renders a category header with a title, a "count / total" counter and either fixed text or a
 * countdown to the next UTC midnight. Init picks the mode; in countdown mode Update calls
 * UpdateTimer every half second. Once the deadline has passed, UpdateTimer dispatches a
 * daily-reset notification each time more than 60 seconds of frame time have built up.
 */
using System;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;

public class AchievementCategoryUI : MonoBehaviour
{
	[NotNull]
	[SerializeField]
	private TextMeshProUGUI title;

	[NotNull]
	[SerializeField]
	private TextMeshProUGUI reset;

	[NotNull]
	[SerializeField]
	private TextMeshProUGUI counter;

	private bool updateTimer;

	private string msg;

	private DateTime expire;

	private float elapsed;

	private float resetDuration;

	private Action onExpire;

	public void Init(string header, int count, int totalCount, string countDownMsg, Action expireCallback = null)
	{
		title.text = header;
		counter.text = string.Format("{0} / {1}", count, totalCount);
		updateTimer = countDownMsg != string.Empty;
		if (updateTimer)
		{
			elapsed = 0f;
			msg = countDownMsg;
			// The target is the next UTC midnight, so at 18:30 UTC the countdown shows 05:30.
			expire = DateTime.UtcNow.Date.AddDays(1.0);
			UpdateTimer();
		}
		else
		{
			reset.text = countDownMsg;
		}
		onExpire = expireCallback;
	}

	private void UpdateTimer()
	{
		TimeSpan remaining = expire - DateTime.UtcNow;
		if (remaining.Ticks >= 0L)
		{
			// msg is a format string whose {0} receives the remaining hours and minutes.
			reset.text = string.Format(msg, remaining.ToString("hh\\:mm"));
			resetDuration = 0f;
			return;
		}
		if (resetDuration > 60f)
		{
			Dispatcher.Dispatch<NotificationSimulation, NotificationAction>(Singleton<Boot>.Instance.GameStore.notificationSimulationState, new NotificationResetDailies());
			resetDuration = 0f;
		}
	}

	private void Update()
	{
		if (!updateTimer)
		{
			return;
		}
		elapsed += Time.deltaTime;
		resetDuration += Time.deltaTime;
		if (elapsed > 0.5f)
		{
			UpdateTimer();
			// Subtracting rather than zeroing keeps the leftover time, so ticks stay on a
			// half-second cadence.
			elapsed -= 0.5f;
		}
	}
}
