/*
 * Displays one pet trait as an icon, rating pips, a power number and a localized description, with
 * variants for totals, a default placeholder and two animated reveals. The reveal methods return
 * observables that end by calling InitTrait, so the final state is drawn when the timer fires or
 * the caller's subscription is disposed. InitBaseTraitObservable flickers random pips and numbers
 * in the meantime. InitTraitObservable plays a pooled effect chosen by the trait's rating; that
 * effect and its timer are released on disable and before that method's next call.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PetInfoPassiveUI : MonoBehaviour
{
	[NotNull] [SerializeField] private Image icon = null;
	[NotNull] [SerializeField] private Image[] rating = null;
	[NotNull] [SerializeField] private TextMeshProUGUI rollingFxText = null;
	
	[NotNull] [SerializeField] private RollingEffect[] rollingEffects = null;
	
	[NotNull] [SerializeField] private GameObject rollingFxParent = null;
	[NotNull] [SerializeField] private TextMeshProUGUI powerText = null;
	[NotNull] [SerializeField] private TextMeshProUGUI traitDescription = null;
	[NotNull] [SerializeField] private TextMeshProUGUI powerGainText = null;
	
	[NotNull] [SerializeField] private Material hiddenMaterial = null;

	[SerializeField] private float rollingTime = 0;
	[SerializeField] private bool dontOverrideImage = false;

	[NotNull] [ValueDropdown("LocalizationValues")] [SerializeField]
	private string localizedTraitDescriptionDefaultID = "";

	[NotNull] [SerializeField] private Sprite defaultIcon = null;

	[UsedImplicitly]
	private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;

	private readonly CompositeDisposable subscriptions = new CompositeDisposable();
	private Transform effect;

	private void OnDisable()
	{
		// Hides the rolling number text if it is assigned, and returns any spawned reveal effect
		// to the pool.
		if(rollingFxText)
			rollingFxText.gameObject.SetActive(false);
		if(effect)
			PoolManager.Despawn(effect);

		subscriptions.Clear();
	}


	public void InitBaseTrait(Trait trait, float traitPowerValue, int level, float gain = -1f)
	{
		if(rollingFxText)
			rollingFxText.gameObject.SetActive(false);

		// A gain at or below zero, including the default -1, leaves the previous gain text
		// untouched.
		if (gain > 0f)
		{
			powerGainText.text = $"+{gain:F0}";
		}

		InitTrait(trait, level, traitPowerValue);
	}

	public void InitTotal(TraitObject traitObject, float power, float gain = -1f)
	{
		icon.gameObject.SetActive(true);
		if(!dontOverrideImage)
			icon.sprite = traitObject.Icon;

		powerText.text = $"{power:F0}";

		foreach (var t in rating)
		{
			t.gameObject.SetActive(false);
		}

		if (gain > 0f)
		{
			powerGainText.text = $"+{gain:F0}";
		}
	}

	public IObservable<long> InitBaseTraitObservable(Trait trait, int level)
	{
		subscriptions.Clear();
		// The flicker starts when this method is called, not when the returned timer is
		// subscribed, and only the Finally stops it. Every 50 ms pip 0 stays lit and pips 1 to rat
		// are lit, with rat from 0 to 3; for rat 2, pips 1 and 2 show and the rest are hidden.
		IDisposable obs = Observable.Interval(TimeSpan.FromMilliseconds(50))
									.Subscribe(_ =>
									{
										var rat = Random.Range(0, 4);
										rating[0].material = null;
										for(var i = 1; i < rating.Length; i++)
										{
											rating[i].material = i <= rat ? null : hiddenMaterial;
										}

										rollingFxText.text = Random.Range(0, 100).ToString();
									});
		// Finally disposes the flicker and draws the real trait once the timer fires, errors or is
		// disposed.
		return Observable.Timer(TimeSpan.FromSeconds(rollingTime))
						.Finally( () => 
						{
							obs.Dispose();
							InitTrait(trait, level);
						});
	}

	public IObservable<long> InitTraitObservable(Trait trait, int level)
	{
		subscriptions.Clear();

		if(effect)
			PoolManager.Despawn(effect);

		// The trait rating indexes the effects array directly, so the array needs an entry for
		// every rating the data can hold.
		RollingEffect roll = rollingEffects[trait.TraitRating];
		effect = PoolManager.Spawn(roll.effectFx.transform, rollingFxParent.transform);
		icon.gameObject.SetActive(false);

		// The effect is despawned after its duration on a separate timer, independent of
		// triggerTime, which controls when the trait is drawn.
		Observable.Timer(TimeSpan.FromSeconds(roll.duration))
					.Subscribe(_ => PoolManager.Despawn(effect))
					.AddTo(subscriptions);

		return Observable.Timer(TimeSpan.FromSeconds(roll.triggerTime))
						.Finally(() => InitTrait(trait, level));

	}

	public void InitDefaultTrait()
	{
		if(traitDescription)
		{
			traitDescription.text = Singleton<LocalizationManager>.Instance.GetLocalizedText(localizedTraitDescriptionDefaultID);
			icon.sprite = defaultIcon;

			for(int i = 0; i < rating.Length; i++)
			{
				if(rating[i] != null)
				{
					rating[i].material = hiddenMaterial;
				}
			}
		}
	}

	public void InitTrait(Trait trait, int level = -1, float traitPowerLevel = -1f)
	{
		// A negative traitPowerLevel, including the default -1, falls back to the trait's applied
		// value.
		var traitLevel = traitPowerLevel >= 0f ? traitPowerLevel : trait.GetAppliedValue();
		icon.gameObject.SetActive(true);
		if(!dontOverrideImage)
			icon.sprite = trait.TraitObject.Icon;

		for(int i = 0; i < rating.Length; i++)
		{
			if(rating[i] != null)
			{
				// Pips below the rating are lit; a rating of 2 lights pips 0 and 1 and hides the
				// rest.
				rating[i].material = i < trait.TraitRating ? null : hiddenMaterial;
			}
		}

		// The power text is written only when a level of 0 or more is passed; the level value
		// itself is never displayed.
		if(level > -1 && powerText)
			powerText.text = $"{traitLevel:F0}";
		// The description is a format string whose {0} receives the power rounded up, so 12.2
		// prints as 13.
		if(traitDescription)
			traitDescription.text = string.Format(trait.TraitObject.TraitDescription, Math.Ceiling(traitLevel));
	}

	[System.Serializable]
	public struct RollingEffect
	{
		public GameObject effectFx;
		public float triggerTime;
		public float duration;
	}
}
