/*
 * Keeps every player entity and its visual in static dictionaries keyed by player id, and applies
 * player actions to them through ProcessAction, which picks a handler by runtime type and returns
 * the entities it touched. Creating an entity builds its ability loadout and player abilities by
 * dispatching to the ability and player ability states, registers the entity, and then builds a
 * visual whose ability views are read from what was just created. Destroying or re-scripting an
 * entity removes those abilities and their views through the same dispatcher. Damage that brings
 * the player or enemy to zero ends the battle or switches enemy, and enable toggles are counted in
 * a shared list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

[Serializable]
public class PlayerEntityState : IState<IEnumerable<PlayerEntity>, PlayerEntity, PlayerAction> {
    /// <summary>
    /// Static, so every instance and other states, such as the trigger state, read the same
    /// entities. Within this class, entries are added only in CreatePlayerEntity and removed only
    /// in PlayerActionDestroy.
    /// </summary>
    [ShowInInspector] public static readonly Dictionary<string, PlayerEntity> PlayerEntities = new Dictionary<string, PlayerEntity>();
    /// <summary>
    /// Shares the player id key with PlayerEntities, so destroy and script updates look up both by
    /// the same id.
    /// </summary>
    [ShowInInspector] public static readonly Dictionary<string, PlayerEntityVisual> PlayerVisualEntities = new Dictionary<string, PlayerEntityVisual>();

    /// <summary>
    /// Holds one entry for each disable that has not yet been matched by an enable, so the same id
    /// may appear several times; PlayerActionUpdateEnable uses it as a count.
    /// </summary>
    [ShowInInspector] public static List<string> DisabledPlayerEntities = new List<string>();

    private static PlayerEntity CreatePlayerEntity(string id, PlayerObject playerObject, int level, bool isEnemy, float healthModifier) {

        // A blank or whitespace id gets a fresh GUID. A supplied id that is already registered
        // returns the existing entity unchanged, ignoring level, enemy flag and health modifier,
        // and no second visual is built.
        if (string.IsNullOrWhiteSpace(id)) {
            id = Guid.NewGuid().ToString();
        }
        else {
            if (PlayerEntities.ContainsKey(id)) {
                return PlayerEntities[id];
            }
        }

        var newPlayerEntity = new PlayerEntity(playerObject, id, level, healthModifier, isEnemy);

        // The loadout and abilities are set on the entity before the visual is built, because
        // CreatePlayerVisualEntity reads AbilityLoadout and Abilities to create their views.
        InitAbilityLoadout(playerObject, newPlayerEntity);
        
        InitPlayerAbilities(playerObject, newPlayerEntity);

        // For a supplied id the early return above has already handled an existing key, so this
        // Add does not meet that duplicate.
        PlayerEntities.Add(id, newPlayerEntity);

        CreatePlayerVisualEntity(newPlayerEntity, isEnemy);

        return newPlayerEntity;
    }

    private static void InitPlayerAbilities(PlayerObject playerObject, PlayerEntity newPlayerEntity) {
        // Does nothing when the player object lists no abilities, leaving the entity's abilities
        // untouched. Otherwise it builds one create action per entry, each with a new GUID id, and
        // dispatches them as one batch so the player ability state returns all the new abilities
        // together.
        if (playerObject.Abilities != null && playerObject.Abilities.Count > 0) {
            var playerAbilitiesActionCreate = new PlayerAbilitiesActionCreate();

            foreach (var playerAbilityData in playerObject.Abilities) {
                // Level comes from the entity rather than a parameter, so InitialTurn and
                // NoOfTurnsAbility are read for the entity's level at this moment, including on a
                // script update.
                var level = newPlayerEntity.Level;

                var playerAbilityActionCreate = new PlayerAbilityActionCreate {
                    Id = Guid.NewGuid().ToString(),
                    AbilityScriptId = playerAbilityData.Ability.Guid,
                    InitalTurn = playerAbilityData.InitialTurn.GetValue(level),
                    IsPassive = playerAbilityData.IsPassive,
                    Level = level,
                    NoOfTurnsAbility = playerAbilityData.NoOfTurnsAbility.GetValue(level),
                    IsEnrageAbility = playerAbilityData.Ability.IsEnrageAbility
                };


                playerAbilitiesActionCreate.PlayerAbilities.Add(playerAbilityActionCreate);
            }

            // ToList fixes the returned abilities once, so SetAbilities receives a concrete list
            // rather than a query.
            var playerAbilities = Dispatcher
                .Dispatch(Singleton<Boot>.Instance.GameStore.playerAbilityState, playerAbilitiesActionCreate).ToList();
            newPlayerEntity.SetAbilities(playerAbilities);
        }
    }

    private static void InitAbilityLoadout(PlayerObject playerObject, PlayerEntity newPlayerEntity) {
        // Only player objects that have a loadout get one. The loadout is a separate ability
        // simulation with a fresh id, taken as the first result of the dispatch.
        if (playerObject.abilityLoadout != null) {
            var abilityLoadoutCreate = new AbilityActionCreate
                {Id = Guid.NewGuid().ToString(), AbilityScriptId = playerObject.abilityLoadout.Guid};
            var loadOut = Dispatcher
                .Dispatch(Singleton<Boot>.Instance.GameStore.abilitySimulationState, abilityLoadoutCreate).First();
            newPlayerEntity.SetLoadoutAbility(loadOut);
        }
    }

    private static void CreatePlayerVisualEntity(PlayerEntity playerEntity, bool isEnemy) {
        var playerEntityVisual = new PlayerEntityVisual(playerEntity.PlayerObject, playerEntity.PlayerId,
            playerEntity.Level, playerEntity.StartingHealth, playerEntity.MaxHealth, isEnemy);
        PlayerVisualEntities.Add(playerEntityVisual.PlayerId, playerEntityVisual);

        // Copies each later level change on the entity to its visual.
        playerEntity.OnLevelChanged.AsObservable()
            .Subscribe(level => playerEntityVisual.Level = level);
        InitPlayerAbilityVisual(playerEntity, playerEntityVisual);
        InitAbilityLoadoutVisual(playerEntity, playerEntityVisual);
    }

    private static void InitAbilityLoadoutVisual(PlayerEntity playerEntity, PlayerEntityVisual playerEntityVisual) {
        if (playerEntity.PlayerObject.abilityLoadout != null) {
            // Resolves the loadout's simulation by the entity's AbilityLoadout Guid, then the view
            // by that simulation's Guid. The check reads the player object, so InitAbilityLoadout
            // must already have set AbilityLoadout for that same object.
            var abilitySimulation = Singleton<Boot>.Instance.GameStore.GetAbilitySimulation(playerEntity.AbilityLoadout.Guid);
            var abilityVisual = Singleton<Boot>.Instance.GameStore.GetAbilityVisual(abilitySimulation.Guid);
            playerEntityVisual.SetAbilityLoadout(abilityVisual);
        }
    }

    private static void InitPlayerAbilityVisual(PlayerEntity playerEntity, PlayerEntityVisual playerEntityVisual) {
        // Builds one view per player ability and keeps the ability's id, so that RemoveAbilities
        // can later find its view by that id.
        var playerAbilityVisuals = playerEntity.Abilities.Select(playerAbility => {
            var abilityVisual = Singleton<Boot>.Instance.GameStore.GetAbilityVisual(playerAbility.Ability.Guid);
            return new PlayerAbilityVisual(playerAbility.Id, abilityVisual, playerAbility.CurrentTurn,
                playerAbility.IsPassive, playerAbility.NoOfTurns, playerAbility.Level, playerAbility.AbilityScript.IsEnrageAbility);
        }).ToList();

        playerEntityVisual.SetPlayerAbilityVisuals(playerAbilityVisuals);
        // Registers the views just set on the visual in the store's shared list, which
        // RemoveAbilities later prunes by ability id.
        Singleton<Boot>.Instance.GameStore.playerAbilityVisualState.AddRange(playerEntityVisual.Abilities);
    }

    private static IEnumerable<PlayerEntity> PlayerActionCreate(PlayerActionCreate playerActionCreate) {
        // Resolves the player object by script id, then delegates to CreatePlayerEntity, which may
        // return an entity already registered under the given id.
        var playerObject = GameStore.GetPlayerObject(playerActionCreate.PlayerScriptId);
        var playerEntity = CreatePlayerEntity(playerActionCreate.Id, playerObject, playerActionCreate.Level,
            playerActionCreate.IsEnemy, playerActionCreate.HealthModifier);

        return new[] {playerEntity};
    }

    private static IEnumerable<PlayerEntity>
        PlayerActionBuffDamage(PlayerActionBuffDamage playerActionBuffDamage) {
        // As in the other per-entity handlers, an unknown id makes the dictionary indexer throw
        // KeyNotFoundException.
        var playerEntity = PlayerEntities[playerActionBuffDamage.Id];
        playerEntity.BuffDamage(playerActionBuffDamage.DamageBuff);

        return new[] {playerEntity};
    }

    private static IEnumerable<PlayerEntity>
        PlayerActionBuffHealth(PlayerActionBuffHealth playerActionBuffHealth) {
        var playerEntity = PlayerEntities[playerActionBuffHealth.Id];
        playerEntity.BuffHealth(playerActionBuffHealth.HealthBuff);

        return new[] {playerEntity};
    }

    private static IEnumerable<PlayerEntity>
        PlayerActionBuffHeal(PlayerActionBuffHeal playerActionBuffHeal) {
        var playerEntity = PlayerEntities[playerActionBuffHeal.Id];
        playerEntity.BuffHeal(playerActionBuffHeal.HealBuff);

        return new[] {playerEntity};
    }


    private static IEnumerable<PlayerEntity>
        PlayerActionTakeDamage(PlayerActionTakeDamage playerActionTakeDamage) {
        var playerEntity = PlayerEntities[playerActionTakeDamage.Id];
        // Captured before the damage so that only the hit that crosses to zero acts. At 5 health,
        // an 8 damage hit leaves -3 and acts; a further hit on the -3 entity finds wasAlive false
        // and does nothing more.
        var wasAlive = playerEntity.CurrentHealth > 0;
        playerEntity.TakeDamage(playerActionTakeDamage.Damage);

        // The hit that takes the player to 0 loses the battle. The current enemy's fall switches to
        // the next enemy, or wins the battle when none is left.
        if (wasAlive && playerEntity.CurrentHealth <= 0) {
            var gameStore = Singleton<Boot>.Instance.GameStore;
            // Compares by reference against the store's current player and enemy slots. An entity
            // in neither slot, such as a pet, reaching zero changes nothing here.
            if (gameStore.Player.Reference.Value == playerEntity) {
                gameStore.board.EndGame(false);
            }
            else if (gameStore.Enemy.Reference.Value == playerEntity) {
                // A count above 1 is taken to mean that another enemy remains besides the fallen
                // one.
                if (gameStore.EnemyList.Count > 1) gameStore.board.SwitchEnemy();
                else gameStore.board.EndGame(true);
            }
        }

        return new[] {playerEntity};
    }

    private static IEnumerable<PlayerEntity>
        PlayerActionHeal(PlayerActionHeal playerActionHeal) {
        var playerEntity = PlayerEntities[playerActionHeal.Id];
        playerEntity.Heal(playerActionHeal.Heal);

        return new[] {playerEntity};
    }

    private static IEnumerable<PlayerEntity>
        PlayerActionUpdateHealth(PlayerActionUpdateHealth playerActionUpdateHealth) {
        var playerEntity = PlayerEntities[playerActionUpdateHealth.Id];
        playerEntity.SetCurrentHealth(playerActionUpdateHealth.Health);

        return new[] {playerEntity};
    }


    /// <summary>
    /// Removes the entity's ability loadout, its player abilities and their visuals from the game
    /// store.
    /// </summary>
    private static void RemoveAbilities(PlayerEntity playerEntity) {
        if (playerEntity.AbilityLoadout != null) {
            Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.abilitySimulationState,
                new AbilityActionRemove {Id = playerEntity.AbilityLoadout.Guid});
        }

        if (playerEntity.Abilities != null) {
            
            // Select is lazy here; the player ability state reads it once, looking up each id
            // before any removal.
            var playerAbilitiesActionRemove = new PlayerAbilitiesActionRemove {
                PlayerAbilityActionRemoves = playerEntity.Abilities.Select(ability => new PlayerAbilityActionRemove {Id = ability.Id})
            };

            // The player ability state returns the removed abilities as a materialized list, so
            // they can still be enumerated here after their entries are gone.
            var removedAbilities = Dispatcher
                .Dispatch(Singleton<Boot>.Instance.GameStore.playerAbilityState, playerAbilitiesActionRemove);

            // Remove corresponding visual PlayerAbility
            foreach (var removedAbility in removedAbilities) {
                Singleton<Boot>.Instance.GameStore.playerAbilityVisualState
                    .RemoveAll(ability => ability.Id == removedAbility.Id);
            }
        }
    }

    private static IEnumerable<PlayerEntity> PlayerActionDestroy(PlayerActionDestroy playerActionDestroy) {
        // Fetched first because RemoveAbilities and ResetReferenceForDeletedEntity still need the
        // entity after its dictionary entries are gone.
        var playerEntity = PlayerEntities[playerActionDestroy.Id];
        PlayerEntities.Remove(playerActionDestroy.Id);
        PlayerVisualEntities.Remove(playerActionDestroy.Id);

        RemoveAbilities(playerEntity);

        // Clears the store slot that points at this entity, so that slot no longer holds a
        // destroyed entity.
        ResetReferenceForDeletedEntity(playerEntity);
        
        return new[] {playerEntity};
    }

    private static void ResetReferenceForDeletedEntity(PlayerEntity playerEntity) {
        // Checks the slots in order and clears only the first match. An entity held in no slot
        // leaves all of them as they are.
        if (Singleton<Boot>.Instance.GameStore.Pet1.Reference.Value == playerEntity) {
            Singleton<Boot>.Instance.GameStore.Pet1.SetReference(null);
        }
        else if (Singleton<Boot>.Instance.GameStore.Pet2.Reference.Value == playerEntity) {
            Singleton<Boot>.Instance.GameStore.Pet2.SetReference(null);
        }
        else if (Singleton<Boot>.Instance.GameStore.Pet3.Reference.Value == playerEntity) {
            Singleton<Boot>.Instance.GameStore.Pet3.SetReference(null);
        }
        else if (Singleton<Boot>.Instance.GameStore.Enemy.Reference.Value == playerEntity) {
            Singleton<Boot>.Instance.GameStore.Enemy.SetReference(null);
        }
        else if (Singleton<Boot>.Instance.GameStore.Player.Reference.Value == playerEntity) {
            Singleton<Boot>.Instance.GameStore.Player.SetReference(null);
        }
    }

    private static IEnumerable<PlayerEntity> PlayerActionUpdatePlayerScript(
        PlayerActionUpdatePlayerScript playerActionUpdatePlayerScript) {
        // Replaces the entity's script in place and keeps its id. The old abilities are removed,
        // new ones are built from the new player object, the visual is rebuilt, both are reset,
        // and a character already spawned is respawned from the new prefab where it stood.
        var playerEntity = PlayerEntities[playerActionUpdatePlayerScript.Id];

        var playerObject = GameStore.GetPlayerObject(playerActionUpdatePlayerScript.PlayerScriptId);
        // Set before the Init calls because InitAbilityLoadoutVisual checks the loadout on the
        // entity's PlayerObject.
        playerEntity.PlayerObject = playerObject;

        // Must run before the Init calls, since it removes whatever abilities the entity holds at
        // that moment; after them it would remove the new ones.
        RemoveAbilities(playerEntity);

        InitPlayerAbilities(playerObject, playerEntity);
        InitAbilityLoadout(playerObject, playerEntity);

        var playerVisualEntity = PlayerVisualEntities[playerActionUpdatePlayerScript.Id];
        playerVisualEntity.PlayerObject = playerObject;
        InitPlayerAbilityVisual(playerEntity, playerVisualEntity);
        InitAbilityLoadoutVisual(playerEntity, playerVisualEntity);

        playerEntity.Reset();
        playerVisualEntity.Reset();

        // Only a character already present in the scene is respawned; without one, only the data
        // and visual change.
        var existingCharacter = Singleton<Boot>.Instance.GameStore.characters.Get(playerActionUpdatePlayerScript.Id);
        if (existingCharacter != null) {
            // Position, rotation and parent are read before Kill so the new character can be
            // placed where the old one stood.
            var existingTransform = existingCharacter.transform;
            var position = existingTransform.position;
            var rotation = existingTransform.rotation;
            var parent = existingCharacter.transform.transform.parent;
            
            existingCharacter.Kill();

            var newCharacter = SpawnManager.SpawnCharacter(playerObject.CharacterPrefab.transform,
                existingTransform.localPosition, existingTransform.localRotation, playerEntity.PlayerId,
                existingCharacter.CharacterType, existingCharacter.DisplayNameplate, parent);
            var newCharacterTransform = newCharacter.transform;
            newCharacterTransform.rotation = rotation;
            // An enabled agent is moved with Warp so that the agent and the transform agree on the
            // new place; without an active agent the transform is set directly.
            if (newCharacter.NavAgent.enabled) {
                newCharacter.NavAgent.Warp(position);
            }
            else {
                newCharacterTransform.position = position;
            }
        }


        return new[] {playerEntity};
    }

    private static IEnumerable<PlayerEntity>
        PlayerActionUpdateTraits(PlayerActionUpdateTraits playerActionUpdateTraits) {
        var playerEntity = PlayerEntities[playerActionUpdateTraits.Id];
        // Both the current and the base traits are replaced by the values in the action.
        playerEntity.SetTraits(playerActionUpdateTraits.Traits);
        playerEntity.SetBaseTraits(playerActionUpdateTraits.BaseTraits);

        return new[] {playerEntity};
    }


    private static IEnumerable<PlayerEntity> PlayerActionTakeShieldDamage(
        PlayerActionTakeShieldDamage playerActionTakeShieldDamage) {
        var playerEntity = PlayerEntities[playerActionTakeShieldDamage.Id];
        // The action carries the shield value to set rather than an amount to subtract, which is
        // why this handler and PlayerActionGiveShield use the same setter.
        playerEntity.SetShield(playerActionTakeShieldDamage.Shield);

        return new[] {playerEntity};
    }

    private static IEnumerable<PlayerEntity> PlayerActionGiveShield(
        PlayerActionGiveShield playerActionGiveShield) {
        var playerEntity = PlayerEntities[playerActionGiveShield.Id];
        playerEntity.SetShield(playerActionGiveShield.Shield);

        return new[] {playerEntity};
    }

    private static IEnumerable<PlayerEntity> PlayerActionUpdateEnable(
        PlayerActionUpdateEnable playerActionUpdateEnable) {
        var playerEntity = PlayerEntities[playerActionUpdateEnable.Id];
        
        // The loadout's enabled flag follows every call, even when the entity itself stays
        // disabled below.
        if (playerEntity.AbilityLoadout != null) {
        Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.abilitySimulationState,
            new AbilityActionUpdateEnabled {Id = playerEntity.AbilityLoadout.Guid, IsEnabled = playerActionUpdateEnable.IsEnabled});
        }
        
        
        // Each disable adds one entry and each enable removes one, and the entity turns back on
        // only when no entry is left. For example, two disables followed by one enable leave one
        // entry, so the entity stays off until a second enable. An enable with no entry simply
        // turns the entity on.
        if (playerActionUpdateEnable.IsEnabled) {
            DisabledPlayerEntities.Remove(playerEntity.PlayerId);
            if (!DisabledPlayerEntities.Contains(playerEntity.PlayerId)) {
                playerEntity.SetEnabled(playerActionUpdateEnable.IsEnabled);
            }
        }
        else {
            DisabledPlayerEntities.Add(playerEntity.PlayerId);
            playerEntity.SetEnabled(playerActionUpdateEnable.IsEnabled);
        }

        return new[] {playerEntity};
    }

    public IEnumerable<PlayerEntity> ProcessAction(PlayerAction action) {
        // Unmatched PlayerAction types fall to the default and return an empty sequence without
        // changing anything.
        switch (action) {
            case PlayerActionCreate playerActionCreate:
                return PlayerActionCreate(playerActionCreate);
            case PlayerActionBuffDamage playerActionBuff: {
                return PlayerActionBuffDamage(playerActionBuff);
            }
            case PlayerActionBuffHealth playerActionBuffHealth: {
                return PlayerActionBuffHealth(playerActionBuffHealth);
            }
            case PlayerActionHeal playerActionHeal:
                return PlayerActionHeal(playerActionHeal);
            case PlayerActionTakeDamage playerActionTakeDamage: {
                return PlayerActionTakeDamage(playerActionTakeDamage);
            }
            case PlayerActionDestroy playerActionDestroy: {
                return PlayerActionDestroy(playerActionDestroy);
            }
            case PlayerActionUpdatePlayerScript playerActionUpdatePlayerScript: {
                return PlayerActionUpdatePlayerScript(playerActionUpdatePlayerScript);
            }
            case PlayerActionUpdateTraits playerActionUpdateTraits: {
                return PlayerActionUpdateTraits(playerActionUpdateTraits);
            }
            case PlayerActionBuffHeal playerActionBuffHeal: {
                return PlayerActionBuffHeal(playerActionBuffHeal);
            }
            case PlayerActionUpdateHealth playerActionUpdateHealth: {
                return PlayerActionUpdateHealth(playerActionUpdateHealth);
            }
            case PlayerActionTakeShieldDamage playerActionTakeShieldDamage: {
                return PlayerActionTakeShieldDamage(playerActionTakeShieldDamage);
            }
            case PlayerActionGiveShield playerActionGiveShield: {
                return PlayerActionGiveShield(playerActionGiveShield);
            }
            case PlayerActionUpdateEnable playerActionUpdateEnable: {
                return PlayerActionUpdateEnable(playerActionUpdateEnable);
            }
            default: return Enumerable.Empty<PlayerEntity>();
        }
    }

    public IEnumerable<PlayerEntity> ProcessAnyAction(IAction action) {
        // Actions of other families are ignored with an empty result rather than rejected.
        if (action is not PlayerAction playerAction) return Enumerable.Empty<PlayerEntity>();
        return ProcessAction(playerAction);
    }

    public bool CanProcessAction(IAction action) {
        return action is PlayerAction;
    }
}
