/*
 * Holds the live player abilities keyed by id and changes them in response to player ability
 * actions, which ProcessAction routes to a handler by the action's runtime type. Each handler
 * returns the abilities it touched, so the caller can see which entries changed. Creating an
 * ability first dispatches an AbilityActionCreate to the game store's ability simulation state and
 * wraps the first simulation it returns. Removing one dispatches an AbilityActionRemove before the
 * entry is dropped, so both states change together. Handlers that take an id expect it to be
 * present, so a create must come before any turn, passive or remove action for that id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UniRx;

[Serializable]
public class PlayerAbilitySimulationState : IState<IEnumerable<PlayerAbility>, PlayerAbility, PlayerAbilityAction> {
    /// <summary>
    /// Keyed by player ability id; as a UniRx ReactiveDictionary it notifies observers of the adds
    /// and removes made by the handlers below.
    /// </summary>
    [ShowInInspector] public readonly ReactiveDictionary<string, PlayerAbility> PlayerAbilities = new ReactiveDictionary<string, PlayerAbility>();

    private IEnumerable<PlayerAbility> PlayerAbilityActionSetTurn(PlayerAbilityActionSetTurn playerAbilityActionSetTurn) {

        // The indexer throws KeyNotFoundException for an unknown id, as in the other id-based
        // handlers.
        var playerAbility = PlayerAbilities[playerAbilityActionSetTurn.Id];

        playerAbility.SetTurn(playerAbilityActionSetTurn.Turn);

        return new[] {playerAbility};
    }

    private IEnumerable<PlayerAbility> PlayerAbilityActionActivatePassive(
        PlayerAbilityActionActivatePassive playerAbilityActionActivatePassive) {

        var playerAbility = PlayerAbilities[playerAbilityActionActivatePassive.Id];
        
        playerAbility.ActivatePassive();
        
        return new[] {playerAbility};
    }

    private IEnumerable<PlayerAbility> PlayerAbilityActionCreate(
        PlayerAbilityActionCreate action) {
        // The script lookup supplies the script Guid, and the ability simulation gets its own
        // fresh id, distinct from the player ability id carried by the action.
        var abilityData = Singleton<Boot>.Instance.GameStore.GetAbilityScript(action.AbilityScriptId);
        var abilitySimulation = Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.abilitySimulationState,
                new AbilityActionCreate {Id = Guid.NewGuid().ToString(), AbilityScriptId = abilityData.Guid})
            .First();

        var playerAbility = new PlayerAbility(action.Id, action.InitalTurn, action.IsPassive,
            action.NoOfTurnsAbility, action.Level, abilitySimulation);
        
        // Add throws if an ability with this id is already present.
        PlayerAbilities.Add(playerAbility.Id, playerAbility);
        
        return new[] {playerAbility};
    }

    private IEnumerable<PlayerAbility> PlayerAbilityActionRemove(PlayerAbilityActionRemove remove)
    {
        var playerAbility = PlayerAbilities[remove.Id];
        // The paired ability simulation is removed using the Guid of this entry's Ability before
        // the entry itself is dropped.
        Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.abilitySimulationState,
            new AbilityActionRemove { Id = playerAbility.Ability.Guid });
        PlayerAbilities.Remove(remove.Id);

        return new[] {playerAbility};
    }

    private IEnumerable<PlayerAbility> PlayerAbilitiesActionRemove(
        PlayerAbilitiesActionRemove removedAbilitiesAction) {

        // ToList resolves every id before any removal, so the returned abilities can still be read
        // after their keys are gone. An unknown id throws here, before anything has been removed.
        var removedPlayerAbility = removedAbilitiesAction.PlayerAbilityActionRemoves
            .Select(action => PlayerAbilities[action.Id])
            .ToList();


        foreach (var playeAbility in removedPlayerAbility) {
            Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.abilitySimulationState, 
                new AbilityActionRemove { Id = playeAbility.Ability.Guid });
            
            PlayerAbilities.Remove(playeAbility.Id);
        }

        return removedPlayerAbility;
    }

    private IEnumerable<PlayerAbility> PlayerAbilitiesActionCreate(PlayerAbilitiesActionCreate action) {
        IList<PlayerAbility> newActions = new List<PlayerAbility>();
        // Runs the same steps as the single create once per action and collects the results in
        // order. An empty batch returns an empty list, and a duplicate id throws partway through,
        // leaving the earlier entries added.
        foreach (var playerAbilityAction in action.PlayerAbilities) {
            var abilityData = Singleton<Boot>.Instance.GameStore.GetAbilityScript(playerAbilityAction.AbilityScriptId);
            var abilitySimulation = Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.abilitySimulationState,
                    new AbilityActionCreate {Id = Guid.NewGuid().ToString(), AbilityScriptId = abilityData.Guid})
                .First();

            var playerAbility = new PlayerAbility(playerAbilityAction.Id, playerAbilityAction.InitalTurn,
                playerAbilityAction.IsPassive, playerAbilityAction.NoOfTurnsAbility, playerAbilityAction.Level,
                abilitySimulation);

            PlayerAbilities.Add(playerAbility.Id, playerAbility);
            newActions.Add(playerAbility);
        }

        return newActions;
    }


    public IEnumerable<PlayerAbility> ProcessAction(PlayerAbilityAction action) {
        switch (action) {
            case PlayerAbilityActionSetTurn playerAbilityActionSetTurn:
                return PlayerAbilityActionSetTurn(playerAbilityActionSetTurn);
            case PlayerAbilityActionActivatePassive playerAbilityActionActivatePassive:
                return PlayerAbilityActionActivatePassive(playerAbilityActionActivatePassive);
            case PlayerAbilityActionCreate playerAbilityActionCreate:
                return PlayerAbilityActionCreate(playerAbilityActionCreate);
            case PlayerAbilitiesActionCreate playerAbilitiesActionCreate:
                return PlayerAbilitiesActionCreate(playerAbilitiesActionCreate);
            case PlayerAbilityActionRemove playerAbilityActionRemove:
                return PlayerAbilityActionRemove(playerAbilityActionRemove);
            case PlayerAbilitiesActionRemove playerAbilitiesActionRemove:
                return PlayerAbilitiesActionRemove(playerAbilitiesActionRemove);
            // Action types without a case here return an empty sequence and change nothing.
            default: return Enumerable.Empty<PlayerAbility>();
        }
    }

    public IEnumerable<PlayerAbility> ProcessAnyAction(IAction action) {
        // Actions of other families are ignored with an empty result rather than rejected.
        if (action is not PlayerAbilityAction playerAbilityAction) return Enumerable.Empty<PlayerAbility>();
        return ProcessAction(playerAbilityAction);
    }

    public bool CanProcessAction(IAction action) {
        return action is PlayerAbilityAction;
    }
}
