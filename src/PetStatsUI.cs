/*
 * Fills a stats panel with a power-point total and three passive bonuses (attack gem, health pool,
 * health gem), either summed over the three pets in the game store or for a single pet. GetStats
 * walks one entity's base traits and traits, adding each matching trait's applied value into one
 * of three running totals and the entity's power into the PP count. InitTotalStats and InitStats
 * both keep the latest totals in passivePowers and give each passive UI the change since the
 * previous call, or -1 when there is no earlier positive value. Hide clears that memory, and a
 * tooltip method shows localized help text anchored to the PP label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using UnityEngine.Timeline;
using TMPro;


public class PetStatsUI : MonoBehaviour
{
    [SerializeField]
    [NotNull]
    private TextMeshProUGUI ppText;

    [SerializeField]
    [NotNull]
    private PetInfoPassiveUI[] passives;

    [SerializeField]
    [NotNull]
    private ParticleSystemSpawnerOnEnable[] particleSystemSpawners;

    [SerializeField][NotNull]
    private TraitObject attackGemBuffTrait;

    [SerializeField][NotNull]
    private TraitObject healthPoolBuffTrait;

    [SerializeField][NotNull]
    private TraitObject healthGemBuffTrait;

    [SerializeField]
    [NotNull]
    private GemScriptableObject attackGem;
    [SerializeField]
    [NotNull]
    private GemScriptableObject healGem;
    [SerializeField]
    [NotNull]
    private PlayerReference playerReference;

    /// <summary>
    /// Index 0 is the attack gem bonus, 1 the health pool and 2 the health gem, matching the order
    /// of passives; InitTotalStats and InitStats write to the same slots, so a diff may compare a
    /// team total with a single-pet value.
    /// </summary>
    private float[] passivePowers = {-1, -1, -1}; // default value -1 means not yet initialized

    [Header("External tool tip")]
    [SerializeField][NotNull] private ToolTip toolTip;
    [SerializeField][NotNull] private ErrorMessage baseStatsHelpText;
    /// <summary>
    /// Totals trait bonuses over every slotted pet and adds values that apply to the whole team:
    /// the attack gem's damage, the player's max health and the heal gem's healing.
    /// </summary>
    public void InitTotalStats()
    {
        // Each pet slot may be empty; an empty slot adds nothing to PP or the three totals.
        PlayerReference pet1 = Singleton<Boot>.Instance.GameStore.Pet1;
        PlayerReference pet2 = Singleton<Boot>.Instance.GameStore.Pet2;
        PlayerReference pet3 = Singleton<Boot>.Instance.GameStore.Pet3;
        
        // Calculate PP
        int newPowerPoint = 0;
        float power1 = 0f;
        float power2 = 0f;
        float power3 = 0f;
        
        // These carry the change since the last call rather than an earlier value, and stay -1
        // when there is no positive stored value to compare against.
        float prevPower1 = -1;
        float prevPower2 = -1;
        float prevPower3 = -1;

        if (pet1.Reference.Value != null) 
        {
            GetStats(pet1.Reference.Value, ref newPowerPoint, ref power1, ref power2, ref power3);
        }

        if (pet2.Reference.Value != null)
        {
            GetStats(pet2.Reference.Value, ref newPowerPoint, ref power1, ref power2, ref power3);
        }
        
        if (pet3.Reference.Value != null)
        {
            GetStats(pet3.Reference.Value, ref newPowerPoint, ref power1, ref power2, ref power3);
        }

        ppText.text = $"{newPowerPoint}";

        float potion1Value = 0;

        // If a gem is unassigned or has no effect of the wanted type, its contribution is 0
        // instead of failing.
        if (attackGem)
        {
            potion1Value = attackGem.MatchEffects.OfType<DamagePlayerEffect>()
                .FirstOrDefault()?.EffectPower.GetValue(1) ?? 0f;
        }

        float potion2Value = 0;
        if (healGem)
        {
            potion2Value = healGem.MatchEffects.OfType<HealPlayerEffect>().FirstOrDefault()?.EffectPower.GetValue(1) ?? 0f;
        }

        float playerCurrentMaxHealth = playerReference.CurrentMaxHealth;
        
        // Example: stored 10, trait bonus 5, attack gem damage 8 gives a new total of 13 and a
        // change of 3.
        if (passivePowers[0] > 0)
        {
            prevPower1 = power1 + potion1Value - passivePowers[0];
        }

        if (passivePowers[1] > 0)
        {
            prevPower2 = power2 + playerCurrentMaxHealth - passivePowers[1];
        }

        if (passivePowers[2] > 0)
        {
            prevPower3 = power3 + potion2Value - passivePowers[2];
        }

        // Stored after the diffs are taken so the next call compares against this call's totals.
        passivePowers[0] = power1 + potion1Value;
        passivePowers[1] = power2 + playerCurrentMaxHealth ;
        passivePowers[2] = power3 + potion2Value;
        
        passives[0].InitTotal(attackGemBuffTrait, passivePowers[0], prevPower1);
        passives[1].InitTotal(healthPoolBuffTrait, passivePowers[1], prevPower2);
        passives[2].InitTotal(healthGemBuffTrait, passivePowers[2], prevPower3);
    }

    /// <summary>
    /// Accumulates into the caller's running values, so callers start from zero and may call it
    /// once per pet to build a team total.
    /// </summary>
    private void GetStats(PlayerEntity entity, ref int pp, ref float power1, ref float power2, ref float power3)
    {
        pp += entity.CalculatePower();

        // Base traits are checked with independent ifs and then the other traits with else-if;
        // both lists add to the same totals.
        for (int i = 0; i < entity.BaseTraits.Count; i++)
        {
            if (entity.BaseTraits[i].TraitObject == attackGemBuffTrait)
            {
                power1 += entity.BaseTraits[i].GetAppliedValue();
            }
            if (entity.BaseTraits[i].TraitObject == healthPoolBuffTrait)
            {
                power2 += entity.BaseTraits[i].GetAppliedValue();
            }
            if (entity.BaseTraits[i].TraitObject == healthGemBuffTrait)
            {
                power3 += entity.BaseTraits[i].GetAppliedValue();
            }
        }

        foreach (var trait in entity.Traits)
        {
            if (trait.TraitObject == attackGemBuffTrait)
            {
                power1 += trait.GetAppliedValue();
            }
            else if (trait.TraitObject == healthPoolBuffTrait)
            {
                power2 += trait.GetAppliedValue();
            }
            else if (trait.TraitObject == healthGemBuffTrait)
            {
                power3 += trait.GetAppliedValue();
            }
        }
    }

    /// <summary>
    /// Shows one pet's passives; with rolling set, each passive UI builds its own observable and
    /// the totals and stored diffs are left untouched.
    /// </summary>
    public void InitStats(PlayerEntity playerEntity, bool rolling = false)
    {
        if (playerEntity == null)
        {
            return;
        }
        
        if (!rolling)
        {
            int pp = 0;
            var totalPowers = new float[] {0, 0, 0};
        
            GetStats(playerEntity, ref pp, ref totalPowers[0], ref totalPowers[1], ref totalPowers[2]);
            
            for (int i = 0; i < passives.Length; i++)
            {
                // Passive slot i is paired with the entity's base trait at the same index, so
                // BaseTraits must have at least as many entries as passives.
                var trait = playerEntity.BaseTraits[i];
                
                var currentValue = totalPowers[i];
                var diff = -1f;
                // A stored value of 0 or below (including the -1 reset) gives no comparison, so
                // the UI gets -1.
                if (passivePowers[i] > 0)
                {
                    diff = currentValue - passivePowers[i];
                }

                passivePowers[i] = currentValue;
                
                passives[i].InitBaseTrait(trait, currentValue, playerEntity.Level, diff);
            }

            return;
        }
       
        // Every passive's observable is started together; WhenAll is subscribed only to run them,
        // and its result is ignored.
        var observables = new List<IObservable<long>>();
        
        for (int i = 0; i < passives.Length; i++)
        {
            observables.Add(passives[i].InitBaseTraitObservable(playerEntity.BaseTraits[i], playerEntity.Level));
        }
       
        Observable.WhenAll(observables).Subscribe();
    }

    /// <summary>
    /// Resetting the stored totals to -1 makes the next InitTotalStats or InitStats show no change.
    /// </summary>
    public void Hide()
    {
        foreach (var particles in particleSystemSpawners)
        {
            particles.Kill();
        }
        
        passivePowers[0] = -1;
        passivePowers[1] = -1;
        passivePowers[2] = -1;
    }

    public RectTransform GetToolTipTargetRectTransform() => ppText.rectTransform();
    public void ShowBaseStatsTooltip()
    {
        var title = Singleton<LocalizationManager>.Instance.GetLocalizedText(baseStatsHelpText.ErrorTitleId);
        var body = Singleton<LocalizationManager>.Instance.GetLocalizedText(baseStatsHelpText.ErrorBodyId);
        // The third argument is passed empty; only title and body come from localization.
        toolTip.ShowText(title, body, "");
        toolTip.SetTargetPosition(GetToolTipTargetRectTransform());
    }
   
}
