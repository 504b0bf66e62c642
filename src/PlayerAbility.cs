/*
 * Wraps an ability simulation with a player-side turn counter, level and passive flag. SetTurn
 * stores the counter. When the counter reaches noOfTurns, an active ability dispatches an
 * activation, and a reset to turn 0 is dispatched. Passive abilities activate only through
 * ActivatePassive. When the simulation reports a change to enabled, a reset to 0 is also
 * dispatched. Dispose ends the enabled-change subscription made in the constructor.
 */
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using System;
using UniRx;
using UnityEngine;

[Serializable]
public class PlayerAbility : IDisposable {
    private readonly string id;
    private readonly bool isPassive;
    private readonly int noOfTurns;
    private readonly int level;

    /// <summary>
    /// Shown and editable in the inspector, and an edit there calls EditorTurnChanged.
    /// </summary>
    [ShowInInspector, OnValueChanged("EditorTurnChanged")] private int currentTurn;
    [ShowInInspector] private AbilitySimulation ability;
    private readonly IDisposable abilitySubscription;


    public string Id => id;
    public int Level => level;
    public bool IsPassive => isPassive;
    public int NoOfTurns => noOfTurns;
    public AbilityScriptableObject AbilityScript => ability.AbilityScript;
    public AbilitySimulation Ability => ability;
    public bool IsEnabled => ability.IsEnabled;
    public UnityEventBool OnEnabledChanged => ability.OnEnabledChanged;

    public PlayerAbility(
        string id,
        int currentTurn,
        bool isPassive,
        int noOfTurns,
        int level,
        AbilitySimulation ability
    ) {
        this.id = id;
        this.currentTurn = currentTurn;
        this.level = level;
        this.isPassive = isPassive;
        this.noOfTurns = noOfTurns;
        this.level = level;
        this.ability = ability;

        // This subscription lives until Dispose, so an instance that is dropped should be
        // disposed.
        abilitySubscription = this.ability.OnEnabledChanged.AsObservable()
        .Subscribe(EnabledChanged);
    }

    public int CurrentTurn => currentTurn;

    private void CastAbility() {
        if(!isPassive) {
            Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.abilitySimulationState, new AbilityActionActivate { Id = ability.Guid, Level = level, PlayerAbilityId = id });
        }
    }
    
    public void SetTurn(int turn) {
        currentTurn = turn;
        // Only an exact match fires. With noOfTurns 3, SetTurn(3) casts and dispatches the reset,
        // while a jump straight from 2 to 4 does neither.
        if(currentTurn == noOfTurns) {
            CastAbility();
            // The reset is dispatched, not written, so currentTurn itself still equals noOfTurns
            // when this method returns.
            Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.playerAbilityState, new PlayerAbilityActionSetTurn { Id = Id, Turn = 0 });
        }
    }

    public void ActivatePassive()
    {
        // Active abilities are ignored here; they fire only from SetTurn.
        if(isPassive) {
            Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.abilitySimulationState, new AbilityActionActivate { Id = ability.Guid, Level = level, PlayerAbilityId = id });
        }
    }

    public void ActivatePerMoveEffect() {
        ability.ActivatePerMoveEffects();
    }

    private void EnabledChanged(bool isEnabled) {
        // When the simulation reports it is enabled, the counter is restarted at 0 through a
        // dispatched action.
        if(IsEnabled) {
            Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.playerAbilityState, new PlayerAbilityActionSetTurn { Id = Id, Turn = 0 });
        }
    }

    public void Dispose() {
        abilitySubscription.Dispose();
    }
}
