/*
 * Turns batches of action records into updates of the board, gem, player, mana and ability
 * visuals, and keeps a stack of block states for the phase being played. ProcessParsedActions and
 * ProcessBlock map a BlockActionList's type to a new state object, which PushState puts on the
 * stack and enters, replacing an Idle state on top. ProcessAction sorts a flat list of actions
 * into one batch per exact runtime type and hands each batch to a private handler that sets visual
 * fields or raises BoardEvents effects. The handlers share state through the BlockContext:
 * ProcessHints stores a target position from a match-effects hint, and ProcessCreateGem later uses
 * it to queue a deferred highlight hint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sirenix.Utilities;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PuzzleMMO
{
    public class BlockStateMachine 
    {
        /// <summary>
        /// States in push order; only an Idle state on top is removed when a new state is pushed,
        /// so earlier non-Idle states stay underneath until PopState or Clear removes them.
        /// ProcessPlayerActionTakeDamage reads the top entry to decide whether an attack animation
        /// plays.
        /// </summary>
        private readonly Stack<BlockState> blockStateStack = new Stack<BlockState>();
        /// <summary>
        /// Context shared with every entered state and read and written by the handlers: board
        /// visual, target position, deferred hints and a pending cast effect.
        /// </summary>
        private readonly BlockContext blockContext;

        public BlockStateMachine(BlockContext blockContext)
        {
            this.blockContext = blockContext;
        }
        /// <summary>
        /// Iterator: nothing runs until the caller steps it. An Idle state on top gets OnExit and
        /// is dropped first, so the board never stacks Idle under active work. Any other state
        /// stays below the new one. The new state is pushed before OnEnter is called, so code
        /// running inside OnEnter already sees it as the top.
        /// </summary>
        public IEnumerator PushState(BlockState state)
        {
            if (blockStateStack.Count > 0 && blockStateStack.Peek().GetType() ==typeof(Idle))
            {
                blockStateStack.Pop().OnExit();
            }
            blockStateStack.Push(state);
            // Yields the value OnEnter returns, so the iterator driving this one waits on the
            // state's entry work before it resumes.
            yield return state.OnEnter(this, blockContext);
        }

        /// <summary>
        /// Pop and OnExit in one step. Calling this on an empty stack throws
        /// InvalidOperationException, so it must balance an earlier push.
        /// </summary>
        public void PopState()
        {
            blockStateStack.Pop().OnExit();
        }

        /// <summary>
        /// Only the first entry of the list is looked at. An empty list ends at once without
        /// calling onComplete. A non-empty list whose first entry is not a BlockActionList still
        /// calls onComplete, without pushing any state.
        /// </summary>
        public IEnumerator ProcessParsedActions(List<IAction> parsedActions, Action onComplete)
        {
            if (parsedActions.Count <= 0)
                yield break;

            if(parsedActions[0] is BlockActionList actionState)
                yield return ProcessBlock(actionState);

            onComplete();
        }



        /// <summary>
        /// Maps each BlockActionType to a new state built from the block's action list.
        /// CheckDeadlock maps to the Deadlock class, and every other case maps to the class of the
        /// same name. An unknown type only logs a warning and pushes nothing, so the caller's
        /// iterator continues straight away.
        /// </summary>
        public IEnumerator ProcessBlock(BlockActionList actionState)
        {
            var list = actionState.Actions;
            switch (actionState.ActionType)
            {
                case BlockActionType.Match:
                    yield return PushState(new Match(list));
                    break;
                case BlockActionType.Remove:
                    yield return PushState(new Remove(list));
                    break;
                case BlockActionType.Cascade:
                    yield return PushState(new Cascade(list));
                    break;
                case BlockActionType.Generate:
                    yield return PushState(new Generate(list));
                    break;
                case BlockActionType.EnemyTurn:
                    yield return PushState(new EnemyTurn(list));
                    break;
                case BlockActionType.EnemyPassive:
                    yield return PushState(new EnemyPassive(list));
                    break;
                case BlockActionType.InitBoard:
                    yield return PushState(new InitBoard(list));
                    break;
                case BlockActionType.Swap:
                    yield return PushState(new Swap(list));
                    break;
                case BlockActionType.Cast:
                    yield return PushState(new Cast(list));
                    break;
                case BlockActionType.CheckDeadlock:
                    yield return PushState(new Deadlock(list));
                    break;
                case BlockActionType.Shuffle:
                    yield return PushState(new Shuffle(list));
                    break;
                case BlockActionType.UseItem:
                    yield return PushState(new UseItem(list));
                    break;
                case BlockActionType.EndGame:
                    yield return PushState(new EndGame(list));
                    break;
                case BlockActionType.PlayerPassive:
                    yield return PushState(new PlayerPassive(list));
                    break;
                case BlockActionType.Idle:
                    yield return PushState(new Idle(list));
                    break;
                case BlockActionType.Resolve:
                    yield return PushState(new Resolve(list));
                    break;
                case BlockActionType.Move:
                    yield return PushState(new Move(list));
                    break;
                case BlockActionType.SwitchEnemy:
                    yield return PushState(new SwitchEnemy(list));
                    break;
                default:
                    Debug.LogWarningFormat("Block of type {0} is not processed", actionState.ActionType);
                    break;
            }
        }

        /// <summary>
        /// Groups the mana updates that carry a board position by mana owner Id and raises one
        /// IncreaseManaEffectAction per owner. The owner gets one copy of the position for each
        /// point of mana gained. Every update, with or without a position, then writes its Mana
        /// value onto the owner's mana visual.
        /// </summary>
        private static void ProcessMana(IEnumerable<ManaActionUpdate> manaActions)
        {
            // Materialized because the sequence is read twice: once to build the effects and once
            // to write the final mana values.
            var actions = manaActions.ToList();
            var increaseManaEffects = new Dictionary<string, IncreaseManaEffectAction>();
            foreach (var manaAction in actions)
            {
                if (manaAction.Position != null)
                {
                    if (!increaseManaEffects.ContainsKey(manaAction.Id))
                    {
                        // The first update for an Id seeds one position, and the loop below starts
                        // at 1, so the total is IncreaseInMana copies. For example, IncreaseInMana
                        // 3 at (2,4) gives three (2,4) entries. An IncreaseInMana of 0 or less
                        // still leaves one entry for a first update.
                        var increaseMana = new IncreaseManaEffectAction
                        {
                            Id = manaAction.Id, Positions = new List<Vector2Int>{manaAction.Position.Value}, BuffTags = new HashSet<BuffTag>()
                        };
                        increaseManaEffects.Add(manaAction.Id, increaseMana);
                        for (var i = 1; i < manaAction.IncreaseInMana; i++)
                        {
                            increaseManaEffects[manaAction.Id].Positions.Add(manaAction.Position.Value);
                        }
                        increaseManaEffects[manaAction.Id].BuffTags.AddRange(manaAction.BuffTags);
                        continue;
                    }
                    
                    // A later update for an already seen Id adds exactly IncreaseInMana copies,
                    // starting at 0. A second update with IncreaseInMana 2 at (5,1) brings the
                    // example to five positions. A value of 0 or less adds none.
                    for (var i=0; i< manaAction.IncreaseInMana; i++)
                    {
                        increaseManaEffects[manaAction.Id].Positions.Add(manaAction.Position.Value);
                    }
                    // Buff tags from all updates of one Id collect in a HashSet, so a tag repeated
                    // across updates appears once.
                    increaseManaEffects[manaAction.Id].BuffTags.AddRange(manaAction.BuffTags);
                    
                }
            }

            foreach (var action in increaseManaEffects.Values)
            {
                Singleton<BoardEvents>.Instance.BoardEventEffect.Invoke(action);
            }

            // Each update overwrites the visual's Mana, so when one Id appears several times the
            // last update in input order sets the final value.
            foreach (var manaAction in actions)
            {
                Boot.Instance.GameStore.GetManaVisual(manaAction.Id).Mana = manaAction.Mana;
            }
        }

        /// <summary>
        /// Reads each gem's current position from the GemVisuals lookup by Id, so every removed Id
        /// must still be registered there. All positions go to the board in a single RemoveGemsAt
        /// call.
        /// </summary>
        private void ProcessRemoveGem(IEnumerable<GemActionRemove> removeGemActions)
        {
            var gemPositions = removeGemActions.Select(gem => GemVisual.GemVisuals[gem.Id].Position).ToList();
            blockContext.BoardVisual.RemoveGemsAt(gemPositions);
        }

        /// <summary>
        /// Builds every created gem first and hands them to the board in one CreateGems batch, each
        /// with its position and creation direction. A gem whose script Guid does not resolve is
        /// logged and skipped. The rest of the batch still goes ahead.
        /// </summary>
        private void ProcessCreateGem(IEnumerable<GemActionCreate> gemActionCreateList)
        {
            var gemtuples = new List<Tuple<GemVisual, Vector2Int, GemCreationDirection>>();
            foreach (var createAction in gemActionCreateList)
            {
                var gemScriptableObject = BlockContext.GetGemScriptableObjectFromGuid(createAction.GemScript);
                if (gemScriptableObject != null)
                {
                    var gem = GemVisual.CreateGem(createAction.Id, gemScriptableObject, createAction.Level, createAction.Position);

                    gemtuples.Add(new Tuple<GemVisual, Vector2Int, GemCreationDirection>(gem, createAction.Position, createAction.CreationDirection));
                    // TargetPosition is set by ProcessBoardHintMatchEffects. The nullable
                    // comparison is false while it is null. The first created gem that lands on it
                    // gets a deferred tooltip hint, which carries only the GemId. Resetting
                    // TargetPosition to null means later gems in this batch, or in later batches,
                    // at the same spot get no hint.
                    if (createAction.Position == blockContext.TargetPosition)
                    {
                        blockContext.DeferredHints.Add(new BoardHintHighlightGemWithToolTip
                        {
                            GemId = createAction.Id
                        });
                        blockContext.TargetPosition = null;
                    }
                }
                else
                {
                    Debug.LogErrorFormat("Please add gem {0} in board config", createAction.GemScript);
                }
                
            }

            blockContext.BoardVisual.CreateGems(gemtuples);
        }
        /// <summary>
        /// Merges damage records per target Id. It builds at most one visual effect per target,
        /// either a projectile effect or a burning effect, and then applies one combined hit per
        /// target. Effects are raised before any TakeDamage call, so visuals start before health
        /// changes.
        /// </summary>
        private void ProcessPlayerActionTakeDamage(IEnumerable<PlayerActionTakeDamage> playerActionTakeDamages)
        {
            var visualEffects = new Dictionary<string, PlayerTakeDamageEffectAction>();
            var actions = new Dictionary<string, PlayerActionTakeDamage>();
            foreach (var playerActionTakeDamage in playerActionTakeDamages)
            {
                // The first record for an Id is kept as the running total. Later records add their
                // Damage and BuffTags into that object. For example, 4 and then 6 for the same
                // player leads to a single TakeDamage with Damage 10.
                if (!actions.ContainsKey(playerActionTakeDamage.Id))
                    actions.Add(playerActionTakeDamage.Id, playerActionTakeDamage);
                else
                {
                    actions[playerActionTakeDamage.Id].Damage += playerActionTakeDamage.Damage;
                    actions[playerActionTakeDamage.Id].BuffTags.AddRange(playerActionTakeDamage.BuffTags);
                }
                // Records without positions still count toward total damage, but they produce no
                // visual effect.
                if(playerActionTakeDamage.Position == null)
                    continue;
                Transform effectPrefab = null;

                // The projectile comes from the gem script when that script resolves and defines
                // one. Otherwise it falls back to the record's own ProjectilePrefab. With neither,
                // no projectile effect is made.
                if (playerActionTakeDamage.GemScript != null)
                {
                    var gemScriptableObject = BlockContext.GetGemScriptableObjectFromGuid(playerActionTakeDamage.GemScript);
                    if (gemScriptableObject != null)
                    {
                        effectPrefab = gemScriptableObject.OnPlayerHealthDamageProjectilePrefab;
                    }
                }
                
                if (effectPrefab == null && playerActionTakeDamage.ProjectilePrefab != null)
                    effectPrefab = playerActionTakeDamage.ProjectilePrefab.transform;
                
                
                if (effectPrefab!= null)
                {
                    if (visualEffects.ContainsKey(playerActionTakeDamage.Id))
                    {
                        visualEffects[playerActionTakeDamage.Id].Positions.AddRange(playerActionTakeDamage.Position);
                    } 
                    else
                    {
                        var playerActionHealthDamage = new PlayerTakeDamageEffectAction
                        {
                            Id = playerActionTakeDamage.Id,
                            Positions = new List<Vector2Int>(playerActionTakeDamage.Position),
                            onPlayerHealthDamageEffectPrefab = effectPrefab.transform,
                            BuffTags = playerActionTakeDamage.BuffTags,
                            AttackerId = playerActionTakeDamage.AttackingPlayerId
                        };
                        visualEffects.Add(playerActionTakeDamage.Id, playerActionHealthDamage);
                    }
                }
                
                // Only the two burning tags reach this step. Their positions go into the same
                // effect for the Id, and that effect is marked IsBurning. A record that also had a
                // projectile appends its positions a second time here. A burning effect created in
                // this step has no prefab or attacker Id.
                if(playerActionTakeDamage.Tag != GemTag.BurningHigh && playerActionTakeDamage.Tag != GemTag.BurningNormal)
                    continue;
                if (visualEffects.ContainsKey(playerActionTakeDamage.Id))
                {
                    visualEffects[playerActionTakeDamage.Id].Positions.AddRange(playerActionTakeDamage.Position);
                    visualEffects[playerActionTakeDamage.Id].IsBurning = true;
                }
                else
                {
                    var playerActionHealthDamage = new PlayerTakeDamageEffectAction
                    {
                        Id = playerActionTakeDamage.Id,
                        Positions = new List<Vector2Int>(playerActionTakeDamage.Position),
                        BuffTags = playerActionTakeDamage.BuffTags,
                        IsBurning = true
                    };
                    visualEffects.Add(playerActionTakeDamage.Id, playerActionHealthDamage);
                }
            }
            foreach (var effect in visualEffects.Values)
            {
                // An effect with no positions is not raised.
                if(effect.Positions.Count>0 )
                    Singleton<BoardEvents>.Instance.BoardEventEffect.Invoke(effect);
            }
            foreach (var action in actions.Values)
            {
                var playerEntityVisual = PlayerEntityState.PlayerVisualEntities[action.Id];
                // The attacker animates only when an attacking Id is non-blank and the current top
                // state is not UseItem. The stack is inspected only when an attacking Id is
                // present, and then it must not be empty. The attacker plays with the summed
                // damage and merged tags.
                if (!string.IsNullOrWhiteSpace(action.AttackingPlayerId)  && blockStateStack.Peek().GetType()!= typeof(UseItem) )
                {
                    PlayerEntityState.PlayerVisualEntities[action.AttackingPlayerId].Attack(action.Damage, playerEntityVisual.PlayerId, action.BuffTags);
                }
                
                
                playerEntityVisual.TakeDamage(action);
            }
            
        }

        /// <summary>
        /// Sums PlayerHealth per PlayerEntityId into the first record and then sets CurrentHealth
        /// to that sum. For example, records of 10 and -3 for one player set CurrentHealth to 7.
        /// The values are treated as parts to add, not as successive snapshots.
        /// </summary>
        private static void ProcessPlayerHealthChangedAction(IEnumerable<PlayerHealthChangedAction> playerHealthChangedActions)
        {
            var actions = new Dictionary<string, PlayerHealthChangedAction>();
            foreach (var playerHealthChangedAction in playerHealthChangedActions)
            {
                if (!actions.ContainsKey(playerHealthChangedAction.PlayerEntityId))
                    actions.Add(playerHealthChangedAction.PlayerEntityId, playerHealthChangedAction);
                else
                    actions[playerHealthChangedAction.PlayerEntityId].PlayerHealth += playerHealthChangedAction.PlayerHealth;
            }

            foreach (var action in actions.Values)
            {
                PlayerEntityState.PlayerVisualEntities[action.PlayerEntityId].CurrentHealth = action.PlayerHealth;
            }
        }

        /// <summary>
        /// Sums Heal per player, the same way damage is merged. It also collects one effect
        /// position per positioned record. Unlike mana, positions are not repeated by amount. Heal
        /// effects are raised before any Heal call.
        /// </summary>
        private static void ProcessPlayerActionHeal(IEnumerable<PlayerActionHeal> playerActionHeals)
        {
            var visualEffects = new Dictionary<string, IncreaseHealthEffectAction>();
            var actions = new Dictionary<string, PlayerActionHeal>();
            foreach (var playerActionHeal in playerActionHeals)
            {
                // The first record is the accumulator, so later heals of 5 and 3 for the same Id
                // call Heal(8) once.
                if (!actions.ContainsKey(playerActionHeal.Id))
                    actions.Add(playerActionHeal.Id, playerActionHeal);
                else
                    actions[playerActionHeal.Id].Heal += playerActionHeal.Heal;
                
                if (playerActionHeal.Position == null)
                    continue;
                
                if (visualEffects.ContainsKey(playerActionHeal.Id))
                    visualEffects[playerActionHeal.Id].Positions.Add(playerActionHeal.Position.Value);
                else
                {
                    var increaseHealth = new IncreaseHealthEffectAction
                    {
                        Id = playerActionHeal.Id,
                        Positions = new List<Vector2Int> {playerActionHeal.Position.Value},
                        BuffTags = playerActionHeal.BuffTags
                    };
                    visualEffects.Add(playerActionHeal.Id, increaseHealth);
                }
            }
            foreach (var action in visualEffects.Values)
            {
                Singleton<BoardEvents>.Instance.BoardEventEffect.Invoke(action);
            }
            foreach (var healValues in actions.Values)
            {
                var playerEntityVisual = PlayerEntityState.PlayerVisualEntities[healValues.Id];
                playerEntityVisual.Heal(healValues.Heal);
            }
        }

        private static void ProcessGemActionUpdateCountdown(IEnumerable<GemActionUpdateCountdown> gemActionUpdateCountdowns)
        {
            foreach (var action in gemActionUpdateCountdowns)
            {
                // Indexer lookup, so each Id must already be in GemVisuals. The same holds for the
                // other direct gem setters below.
                GemVisual.GemVisuals[action.Id].CountDown = action.Countdown;
            }
        }
        private static void ProcessGemActionAddTag(IEnumerable<GemActionAddTag> gemActionAddTags)
        {
            foreach (var action in gemActionAddTags)
            {
                GemVisual.GemVisuals[action.Id].AddGemTag(action.GemTag);
            }
        }
        private static void ProcessGemActionRemoveTag(IEnumerable<GemActionRemoveTag> gemActionRemoveTags)
        {
            foreach (var action in gemActionRemoveTags)
            {
                GemVisual.GemVisuals[action.Id].RemoveGemTag(action.GemTag);
            }
        }
        private static void ProcessGemActionUpdateHealth(IEnumerable<GemActionUpdateHealth> gemActionUpdateHealths)
        {
            foreach (var action in gemActionUpdateHealths)
            {
                GemVisual.GemVisuals[action.Id].GemHealth = action.Health;
            }
        }
        private static void ProcessGemActionUpdateChainHealth(IEnumerable<GemActionUpdateChainHealth> gemActionUpdateChainHealths)
        {
            foreach (var action in gemActionUpdateChainHealths)
            {
                GemVisual.GemVisuals[action.Id].ChainHealth = action.ChainHealth;
            }
        }
        private static void ProcessPlayerAbilityActionSetTurn(IEnumerable<PlayerAbilityActionSetTurn> playerAbilityActionSetTurns)
        {
            foreach (var action in playerAbilityActionSetTurns)
            {
                var playerAbilityVisual = Boot.Instance.GameStore.GetPlayerAbilityVisual(action.Id);
                playerAbilityVisual.CurrentTurn = action.Turn;
                
            }
        }

        /// <summary>
        /// For each activation, first triggers the owning player ability, then plays the ability
        /// script's board cast timeline if one is assigned, and only then activates the ability
        /// visual itself.
        /// </summary>
        private static void ProcessAbilityActionActivate(IEnumerable<AbilityActionActivate> abilityActionActivates,
            BlockContext blockContext)
        {
            foreach (var action in abilityActionActivates)
            {
                Boot.Instance.GameStore.GetPlayerAbilityVisual(action.PlayerAbilityId).ActivateAbility();
                var abilityVisual = Boot.Instance.GameStore.GetAbilityVisual(action.Id);
                if (abilityVisual.AbilityScript.BoardCastTimelineAsset != null)
                {
                    blockContext.BoardVisual.PlayBoardCastTimeline(abilityVisual.AbilityScript.BoardCastTimelineAsset);
                }
                abilityVisual.Activate();
            }
        }

        private static void ProcessAbilityActionCast(IEnumerable<AbilityActionCast> abilityActionCasts)
        {
        }
        private static void ProcessAbilityActionCreate(IEnumerable<AbilityActionCreate> abilityActionCreates)
        {
        }
        /// <summary>
        /// Each removal makes a full pass over abilityVisualState and drops every entry whose Guid
        /// equals the Id, duplicates included. An Id with no match removes nothing.
        /// </summary>
        private static void ProcessAbilityActionRemove(IEnumerable<AbilityActionRemove> abilityActionRemoves)
        {
            foreach (var abilityActionRemove in abilityActionRemoves)
            {
                Boot.Instance.GameStore.abilityVisualState.RemoveAll(abilityVisual => abilityActionRemove.Id == abilityVisual.Guid);
            }
        }

        private static void ProcessPlayerActionBuffHealth(IEnumerable<PlayerActionBuffHealth> playerActionBuffHealths)
        {
            foreach (var healthBuff in playerActionBuffHealths)
            {
                var playerEntityVisual = PlayerEntityState.PlayerVisualEntities[healthBuff.Id];
                playerEntityVisual.BuffHealth(healthBuff.HealthBuff);
            }
        }

        /// <summary>
        /// Casts each ability with its buff tags as effect modifiers. The pending cast effect
        /// passed by ref is raised once, right after the first Cast. It is then cleared in the
        /// BlockContext itself, so later actions in this batch and later batches do not raise it
        /// again. An empty batch leaves it pending.
        /// </summary>
        private static void ProcessAbilityActionCastModifiers(IEnumerable<AbilityActionCastModifiers> abilityActionCastModifiers, ref AbilityVisualCastAction visualCastAction)
        {
            foreach (var action in abilityActionCastModifiers)
            {
                Boot.Instance.GameStore.GetAbilityVisual(action.Id).Cast(new EffectModifiers
                {
                    BuffTags = action.BuffTags
                });
                if (visualCastAction != null)
                {
                    Singleton<BoardEvents>.Instance.BoardEventEffect.Invoke(visualCastAction);
                    visualCastAction = null;
                }
            }
        }

        private void ProcessPlayerActionUpdateHealth(IEnumerable<PlayerActionUpdateHealth> playerActionUpdateHealths)
        {
            foreach (var playerActionUpdateHealth in playerActionUpdateHealths)
            {
                PlayerEntityState.PlayerVisualEntities[playerActionUpdateHealth.Id].CurrentHealth =
                    playerActionUpdateHealth.Health;
            }
        }

        private void ProcessAbilityActionUpdateEnabled(IEnumerable<AbilityActionUpdateEnabled> abilityActionUpdateEnableds)
        {
            foreach (var abilityActionUpdateEnabled in abilityActionUpdateEnableds)
            {
                Boot.Instance.GameStore.GetAbilityVisual(abilityActionUpdateEnabled.Id).SetEnabled(abilityActionUpdateEnabled.IsEnabled);
            }
        }
        /// <summary>
        /// Uses TryGetValue, so an Id with no gem visual is skipped silently. The neighbouring
        /// player and ability setters use direct lookups instead.
        /// </summary>
        private void ProcessGemActionUpdateEnable(IEnumerable<GemActionUpdateEnable> gemActionUpdateEnables)
        {
            foreach (var gemActionUpdateEnable in gemActionUpdateEnables)
            {
                if (GemVisual.GemVisuals.TryGetValue(gemActionUpdateEnable.Id, out var gemVisual))
                {
                    gemVisual.SetEnabled(gemActionUpdateEnable.IsEnabled);
                }
            }
        }
        private void ProcessPlayerActionUpdateEnabled(IEnumerable<PlayerActionUpdateEnable> playerActionUpdateEnables)
        {
            foreach (var playerActionUpdateEnable in playerActionUpdateEnables)
            {
                PlayerEntityState.PlayerVisualEntities[playerActionUpdateEnable.Id].SetEnabled(playerActionUpdateEnable.IsEnabled);
            }
        }

        /// <summary>
        /// Each match effect is raised on the board event as is, with no merging by Id.
        /// </summary>
        private void ProcessGemActionMatchEffect(IEnumerable<GemActionMatchEffect> gemActionMatchEffects)
        {
            foreach (var gemActionMatchEffect in gemActionMatchEffects)
            {
                Singleton<BoardEvents>.Instance.BoardEventEffect.Invoke(gemActionMatchEffect);
            }

        }

        /// <summary>
        /// Batches actions by exact runtime type, so a subclass forms its own group and matches no
        /// branch unless listed. Each batch is handled in one call, which is what lets the handlers
        /// merge records per Id. Batches run in the order the grouped dictionary enumerates them,
        /// not in the order of this if-chain. Types with no branch, hint records among them, are
        /// ignored here.
        /// </summary>
        public void ProcessAction(IEnumerable<IAction> actions)
        {
            foreach (var hashedActions in actions
                         .GroupBy(action => action.GetType(), action => action)
                         .ToDictionary(g => g.Key, g=>g.ToList()))
            {
                if (hashedActions.Key == typeof(GemActionUpdateCountdown))
                {
                    ProcessGemActionUpdateCountdown(hashedActions.Value.Cast<GemActionUpdateCountdown>());
                }
                else if (hashedActions.Key == typeof(GemActionAddTag))
                {
                    ProcessGemActionAddTag(hashedActions.Value.Cast<GemActionAddTag>());
                }
                else if (hashedActions.Key == typeof(GemActionRemoveTag))
                {
                    ProcessGemActionRemoveTag(hashedActions.Value.Cast<GemActionRemoveTag>());
                }
                else if (hashedActions.Key == typeof(GemActionUpdateHealth))
                {
                    ProcessGemActionUpdateHealth(hashedActions.Value.Cast<GemActionUpdateHealth>());
                }
                else if (hashedActions.Key == typeof(GemActionUpdateChainHealth))
                {
                    ProcessGemActionUpdateChainHealth(hashedActions.Value.Cast<GemActionUpdateChainHealth>());
                }
                else if (hashedActions.Key == typeof(PlayerActionHeal))
                {
                    ProcessPlayerActionHeal(hashedActions.Value.Cast<PlayerActionHeal>());
                }
                else if (hashedActions.Key == typeof(PlayerHealthChangedAction))
                {
                    ProcessPlayerHealthChangedAction(hashedActions.Value.Cast<PlayerHealthChangedAction>());
                }
                else if (hashedActions.Key == typeof(PlayerActionTakeDamage))
                {
                    ProcessPlayerActionTakeDamage(hashedActions.Value.Cast<PlayerActionTakeDamage>());
                }
                else if (hashedActions.Key == typeof(GemActionCreate))
                {
                    ProcessCreateGem(hashedActions.Value.Cast<GemActionCreate>());
                }
                else if (hashedActions.Key == typeof(ManaActionUpdate))
                {
                    ProcessMana(hashedActions.Value.Cast<ManaActionUpdate>());
                }
                else if (hashedActions.Key == typeof(GemActionRemove))
                {
                   ProcessRemoveGem(hashedActions.Value.Cast<GemActionRemove>());
                }
                else if (hashedActions.Key == typeof(PlayerAbilityActionSetTurn))
                {
                    ProcessPlayerAbilityActionSetTurn(hashedActions.Value.Cast<PlayerAbilityActionSetTurn>());
                }
                else if (hashedActions.Key == typeof(AbilityActionActivate))
                {
                    ProcessAbilityActionActivate(hashedActions.Value.Cast<AbilityActionActivate>(), blockContext);
                }
                else if (hashedActions.Key == typeof(AbilityActionCast))
                {
                    ProcessAbilityActionCast(hashedActions.Value.Cast<AbilityActionCast>());
                }
                else if (hashedActions.Key == typeof(AbilityActionCreate))
                {
                    ProcessAbilityActionCreate(hashedActions.Value.Cast<AbilityActionCreate>());
                }
                else if (hashedActions.Key == typeof(PlayerActionBuffHealth))
                {
                    ProcessPlayerActionBuffHealth(hashedActions.Value.Cast<PlayerActionBuffHealth>());
                }
                else if (hashedActions.Key == typeof(AbilityActionRemove))
                {
                    ProcessAbilityActionRemove(hashedActions.Value.Cast<AbilityActionRemove>());
                }
                else if (hashedActions.Key == typeof(AbilityActionCastModifiers))
                {
                    // Passes the context field by ref so the handler can clear the pending cast
                    // effect after raising it.
                    ProcessAbilityActionCastModifiers(hashedActions.Value.Cast<AbilityActionCastModifiers>(), ref blockContext.AbilityVisualCastAction);
                }
                else if (hashedActions.Key == typeof(PlayerActionUpdateHealth))
                {
                    ProcessPlayerActionUpdateHealth(hashedActions.Value.Cast<PlayerActionUpdateHealth>());
                }
                else if (hashedActions.Key == typeof(AbilityActionUpdateEnabled))
                {
                    ProcessAbilityActionUpdateEnabled(hashedActions.Value.Cast<AbilityActionUpdateEnabled>());
                }
                else if (hashedActions.Key == typeof(GemActionUpdateEnable))
                {
                    ProcessGemActionUpdateEnable(hashedActions.Value.Cast<GemActionUpdateEnable>());
                }
                else if (hashedActions.Key == typeof(PlayerActionUpdateEnable))
                {
                    ProcessPlayerActionUpdateEnabled(hashedActions.Value.Cast<PlayerActionUpdateEnable>());
                }
                else if (hashedActions.Key == typeof(TriggerActionTrigger))
                {
                    ProcessTriggerActionTrigger(hashedActions.Value.Cast<TriggerActionTrigger>());
                }
                else if (hashedActions.Key == typeof(GemActionMatchEffect))
                {
                    ProcessGemActionMatchEffect(hashedActions.Value.Cast<GemActionMatchEffect>());
                }
            }
          
        }

        /// <summary>
        /// Drops repeated hints under each type's default equality before handling them. Only
        /// highlight and match-effect hints are acted on, and other records are ignored. A
        /// match-effect hint only records a target position, and the highlight appears later, when
        /// ProcessCreateGem creates a gem there.
        /// </summary>
        public void ProcessHints(IEnumerable<IAction> actions)
        {
            foreach (var hint in actions.Distinct())
            {
                switch (hint)
                {
                    case BoardHintHighlightGemWithToolTip highlightGemWithToolTip:
                        ProcessBoardHintHighlightGem(highlightGemWithToolTip);
                        break;
                    case BoardHintMatchEffects boardHintMatchEffects:
                        ProcessBoardHintMatchEffects(boardHintMatchEffects, ref blockContext.TargetPosition);
                        break;
                }
            }
        }

        /// <summary>
        /// Takes only the mana updates wrapped inside trigger actions and builds per-Id effects
        /// with the same position counting as ProcessMana. It raises TriggeredManaEffectAction
        /// instead, and it does not write any Mana values. Triggers wrapping other action types are
        /// ignored.
        /// </summary>
        private void ProcessTriggerActionTrigger(IEnumerable<TriggerActionTrigger> triggerActionTriggers)
        {
            var manaUpdates = new List<ManaActionUpdate>();
            foreach (var action in triggerActionTriggers)
            {
                if (action.Action is ManaActionUpdate mAU)
                    manaUpdates.Add(mAU);
            }

            var increaseManaEffects = new Dictionary<string, TriggeredManaEffectAction>();
            
            foreach (var manaAction in manaUpdates)
            {
                if (manaAction.Position != null)
                {
                    if (increaseManaEffects.ContainsKey(manaAction.Id))
                    {
                        for (var i=0; i< manaAction.IncreaseInMana; i++)
                        {
                            increaseManaEffects[manaAction.Id].Positions.Add(manaAction.Position.Value);
                        }
                        increaseManaEffects[manaAction.Id].BuffTags.AddRange(manaAction.BuffTags);
                    }
                    else
                    {
                        var increaseMana = new TriggeredManaEffectAction
                        {
                            Id = manaAction.Id, Positions = new List<Vector2Int>{manaAction.Position.Value}, BuffTags = new HashSet<BuffTag>()
                        };
                        increaseManaEffects.Add(manaAction.Id, increaseMana);
                        // As in ProcessMana, a first update seeds one position, so IncreaseInMana
                        // 2 gives two copies and 0 still gives one.
                        for (var i = 1; i < manaAction.IncreaseInMana; i++)
                        {
                            increaseManaEffects[manaAction.Id].Positions.Add(manaAction.Position.Value);
                        }
                        increaseManaEffects[manaAction.Id].BuffTags.AddRange(manaAction.BuffTags);
                    }
                    
                }
            }
            foreach (var action in increaseManaEffects.Values)
            {
                Singleton<BoardEvents>.Instance.BoardEventEffect.Invoke(action);
            }
        }
        

        /// <summary>
        /// Pops every state top first, so each state's OnExit runs in reverse push order and the
        /// stack ends empty.
        /// </summary>
        public void Clear()
        {
            while (blockStateStack.Count>0)
            {
                PopState();
            }
        }

        /// <summary>
        /// A hint without positions is resolved from the simulated gem's position by GemId. That
        /// path also empties the context's DeferredHints whether or not the gem is found. If no
        /// position can be found, nothing is highlighted and no tooltip is shown.
        /// </summary>
        private void ProcessBoardHintHighlightGem(BoardHintHighlightGemWithToolTip boardHintHighlightGems)
        {
            var gemPositions = boardHintHighlightGems.GemPositions;
            if (gemPositions == null)
            {
                if (Boot.Instance.GameStore.gemSimulationState.GemSimulations.
                        TryGetValue(boardHintHighlightGems.GemId, out var gemSim))
                {
                    gemPositions = new List<Vector2Int>
                    {
                        gemSim.Position
                    };
                }

                blockContext.DeferredHints.Clear();
            }

            if (gemPositions != null)
            {
                blockContext.BoardVisual.HighLightGems(gemPositions, null, true);
                blockContext.BoardVisual.DisplayToolTip(boardHintHighlightGems.GemId);
            }
        }
        /// <summary>
        /// Only stores the hint's gem position into the context's TargetPosition, replacing any
        /// earlier value, for ProcessCreateGem to compare against.
        /// </summary>
        private void ProcessBoardHintMatchEffects(BoardHintMatchEffects matchEffects, ref Vector2Int? targetPositions)
        {
            targetPositions = matchEffects.GemPosition;
        }
    }
}
