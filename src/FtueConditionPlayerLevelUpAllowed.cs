/*
 * Completes when the player entity has both enough progression points and enough soft currency for
 * its next level-up. If the entity is not yet set, Initialize waits for a non-null value and then
 * runs again with the same callback. Otherwise it checks at once and, failing that, re-checks on
 * each change in progression points. The disposable field holds whichever wait is currently
 * active.
 */
using System;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

public class FtueConditionPlayerLevelUpAllowed : BaseFtueConditionScriptable
{
    [NotNull] [SerializeField] private PlayerReference playerReference;
    [NotNull] [SerializeField] private ItemCollection itemCollection;
    
    [ValueDropdown(nameof(LocalizationValues))]
    [LocalizationRequired]
    public string LocalizedDescID;

    private IDisposable disposable;
    private PlayerEntity reference;

    private System.Collections.Generic.List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;

    [ShowInInspector]
    [ReadOnly]
    private string Description => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);

    public override void Initialize(Action callback)
    {
        // The entity is captured before anything else, because IsLevelUpAllowed reads the
        // reference field to compute both costs.
        reference = playerReference.Reference.Value;

        base.Initialize(callback);

        if (reference == null)
        {
            disposable?.Dispose();
            // Re-entering Initialize on the first non-null entity. Because the re-run disposes or
            // replaces this subscription, it does not keep firing.
            disposable = playerReference.Reference.Where(entity => entity != null).Subscribe(_ => Initialize(callback));
            return;
        }

        if (IsLevelUpAllowed(reference.ProgressionPoints)) OnSuccess();
        else
        {
            disposable?.Dispose();
            // The event's value is passed in as the new point total, so each change re-evaluates
            // both costs.
            disposable = reference.OnProgressionPointChanged.AsObservable().Where(IsLevelUpAllowed).Subscribe(_ => OnSuccess());
        }
    }

    /// <summary>
    /// Both tests must pass. For example, with costs of 100 XP and 50 currency, 120 XP but only 30
    /// currency returns false.
    /// </summary>
    private bool IsLevelUpAllowed(int xp)
    {
        var costXp = PetCollection.GetLevelUpXpCost(reference);
        var costGold = PetCollection.GetLevelUpGoldCost(reference);
        
        return xp >= costXp &&
               itemCollection.HasEnough(Singleton<Boot>.Instance.ItemSystem.SoftCurrency2Id, costGold);
    }

    public override string GetDescription()
    {
        return Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);
    }

    public override void OnSuccess()
    {
        base.OnSuccess();
        disposable?.Dispose();
    }
}
