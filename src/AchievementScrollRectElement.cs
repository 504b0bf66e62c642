/*
 * Holds the achievement, panel colour, scroll rect and claim callback for one list row and applies
 * them when the pooled list binds a row object. Ui keeps the bound component, which is used to
 * find the tutorial button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AchievementScrollRectElement : ScrollRectPooledData
{
	public AchievementEntryUI Ui;

	private Achievement achievement;

	private Color panelColor;

	private Action onClaimAction;

	private ScrollRect scrollRect;

	public AchievementScrollRectElement(Achievement achievement, Color panelColor, ScrollRect scrollRect, Action onClaimAction = null)
	{
		this.achievement = achievement;
		this.panelColor = panelColor;
		this.onClaimAction = onClaimAction;
		this.scrollRect = scrollRect;
	}

	public override void Init(UnityEngine.GameObject uiElement)
	{
		Ui = uiElement.GetComponent<AchievementEntryUI>();
		if (Ui != null)
		{
			Ui.Init(achievement, panelColor, onClaimAction);
			Ui.SetScrollRect(scrollRect);
		}
	}
}
