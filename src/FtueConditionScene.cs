/*
 * Completes when the game is in any scene from the configured list. Initialize succeeds at once if
 * the current scene is already in the list. Otherwise it subscribes to scene changes until one of
 * the listed scenes is entered.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

public class FtueConditionScene : BaseFtueConditionScriptable
{
    [NotNull]
    [SerializeField] private List<GameStateManager.eScene> scenes;
    
    [ValueDropdown(nameof(LocalizationValues))]
    [LocalizationRequired]
    public string LocalizedDescID;

    private IDisposable mainDisposable;
    private IDisposable disposable;

    [UsedImplicitly]
    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;

    [ShowInInspector]
    [ReadOnly]
    private string Description => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);

    public override string GetDescription()
    {
        return Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);
    }

    public override void Initialize(Action callback)
    {
        base.Initialize(callback);

        // Checking before subscribing means a condition started inside a target scene succeeds at
        // once, without waiting for a scene change.
        if (scenes.Contains(Singleton<GameStateManager>.Instance.CurrentScene))
        {
            OnSuccess();
            return;
        }
        
        mainDisposable?.Dispose();
        // List.Contains is a linear scan of scenes on every scene change, which suits short lists.
        mainDisposable = Singleton<GameStateManager>.Instance.OnSceneChanged.Where(scene => scenes.Contains(scene)).Subscribe(_ => OnSuccess());
    }

    public override void OnSuccess()
    {
        mainDisposable?.Dispose();
        disposable?.Dispose();
        base.OnSuccess();
    }
}
