/*
 * Relays three board events from the game store to the abilities and traits held by the player
 * reference. On each enemy-turn event, every enabled ability gets a dispatched turn advance of
 * one. On board creation, passives and traits are applied, and after each move, per-move effects
 * run. Subscriptions are made in OnEnable and released in OnDisable, which also resets the
 * reference.
 */
using System;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;

public class Player : MonoBehaviour {
    [SerializeField] [NotNull] private PlayerReference playerReference;

    private IDisposable turnSubscription;
    private IDisposable boardSubscription;
    private IDisposable moveSubscription;


    private void OnEnable() {
        // Disposing any earlier subscription before replacing it keeps a second OnEnable from
        // leaving a duplicate handler that would advance turns twice.
        turnSubscription?.Dispose();
        turnSubscription = Singleton<Boot>.Instance.GameStore.board.OnEnemyTurn.AsObservable()
        .Subscribe(_ => {
            OnStartTurn();
        });

        boardSubscription?.Dispose();
        boardSubscription = Singleton<Boot>.Instance.GameStore.board.OnBoardCreated.AsObservable()
        .Subscribe(_ => {
            ActivatePassiveAbilities();
        });

        moveSubscription?.Dispose();
        moveSubscription = Singleton<Boot>.Instance.GameStore.board.OnMoveMade.AsObservable()
        .Subscribe(_ => {
            OnMoveMade();
        });
    }

    private void OnMoveMade() {
        foreach(var ability in playerReference.Abilities) {
            ability.ActivatePerMoveEffect();
        }
    }

    void OnDisable() {
        turnSubscription?.Dispose();
        boardSubscription?.Dispose();
        moveSubscription?.Dispose();

        // Reset runs after all three subscriptions are disposed, so no board event reaches the
        // reference while it is being reset.
        playerReference.Reset();
    }

    private void ActivatePassiveAbilities() {
        foreach(var ability in playerReference.Abilities) {
            ability.ActivatePassive();
        }

        foreach(var trait in playerReference.Traits) {
            trait.ApplyTrait();
        }

        foreach(var baseTrait in playerReference.BaseTraits) {
            baseTrait.ApplyTrait();
        }
    }

    private void OnStartTurn() {
        foreach(var ability in playerReference.Abilities) {
            if(ability.IsEnabled) {
                // The turn is not written here: a PlayerAbilityActionSetTurn carrying CurrentTurn
                // + 1 (for example 2 becomes 3) goes through the dispatcher to the player ability
                // state. Disabled abilities are skipped, so their counter holds.
                Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.playerAbilityState, new PlayerAbilityActionSetTurn { Id = ability.Id, Turn = ability.CurrentTurn + 1 });
            }
        }
    }
}
