/*
 * Completes once the player's level reaches targetLevel. Initialize subscribes to level changes
 * and then checks the current level at once. A player who already meets the target therefore
 * succeeds without waiting for another level-up.
 */
using System;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using UniRx;

public class FtueConditionPlayerLevel : BaseFtueConditionScriptable
{
    [NotNull] [SerializeField] private PlayerReference playerReference;
    /// <summary>
    /// Inclusive threshold: a targetLevel of 5 is met at level 5 and at any level above it.
    /// </summary>
    [SerializeField] private int targetLevel;

    private IDisposable subscription;

    [ValueDropdown(nameof(LocalizationValues))]
    [LocalizationRequired]
    public string LocalizedDescID;

    private System.Collections.Generic.List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;

    [ShowInInspector]
    [ReadOnly]
    private string Description => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);

    public override void Initialize(Action callback)
    {
        base.Initialize(callback);

        subscription?.Dispose();

        // When no reference is assigned, the player reference from the game store is used instead.
        if (playerReference == null) playerReference = Singleton<Boot>.Instance.GameStore.Player;
        subscription = playerReference.Reference.Value.OnLevelChanged.AsObservable().Subscribe(OnPlayerLevelup);
        // The subscription is assigned before this immediate check, so a success here can dispose
        // it at once.
        OnPlayerLevelup(Singleton<Boot>.Instance.GameStore.Player.Reference.Value.Level);
    }

    /// <summary>
    /// Called both for the initial level and for each change. With targetLevel 5, for example,
    /// level 4 does nothing and level 5 succeeds.
    /// </summary>
    private void OnPlayerLevelup(int playerLevel)
    {
        if (playerLevel >= targetLevel)
        {
            OnSuccess();
            subscription?.Dispose();
        }
    }

    public override string GetDescription()
    {
        return Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);
    }
}
