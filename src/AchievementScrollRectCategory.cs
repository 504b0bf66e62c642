/*
 * Holds the data for one category header row in the pooled list and applies it to a row object
 * when that row is bound.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;

public class AchievementScrollRectCategory : ScrollRectPooledData
{
	private string header;

	private string countDownMsg;

	private int count;

	private int totalCount;

	private ReactiveCollection<Achievement> achievements;

	public AchievementScrollRectCategory(string header, ReactiveCollection<Achievement> achievements, int totalCount, string countDownMsg)
	{
		this.header = header;
		this.countDownMsg = countDownMsg;
		this.achievements = achievements;
		this.totalCount = totalCount;
	}

	public override void Init(UnityEngine.GameObject uiElement)
	{
		AchievementCategoryUI categoryUI = uiElement.GetComponent<AchievementCategoryUI>();
		if (categoryUI != null)
		{
			// The numerator is counted when the row is bound, so 2 rewarded entries with a total
			// of 4 show "2 / 4" using the statuses current at that moment.
			int rewarded = achievements.Count(x => x.StatusProperty.Value == NetworkMessages.AchievementStatusEnum.REWARDED);
			categoryUI.Init(header, rewarded, totalCount, countDownMsg, null);
		}
	}
}
