/*
 * Receives every dispatched action and turns it into visual playback. Actions outside a block go
 * straight to the BlockStateMachine. Actions between a BlockActionStart and its matching
 * BlockActionEnd are buffered, parsed into nested BlockActionList trees and queued. A coroutine
 * started in OnEnable plays queued blocks one at a time in arrival order, blocking interaction
 * until the state machine calls back. It also rebinds the PlayerVisual assets to their entity
 * visuals and animation lanes on reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PuzzleMMO;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

public class VisualController : MonoBehaviour
{
    public UnityEvent OnAllowInteraction { get; } = new UnityEvent();
    public UnityEvent OnDisallowInteraction { get; } = new UnityEvent();

    /// <summary>
    /// Every action received, in or out of a block, in arrival order.
    /// </summary>
    [ShowInInspector]
    List<IAction> loggedCommands = new List<IAction>();
    /// <summary>
    /// Raw buffer for the open block, start and end tags included; GetBlockList consumes it and
    /// leaves it empty when a block closes.
    /// </summary>
    [ShowInInspector]
    List<IAction> actionCommands = new List<IAction>();
    /// <summary>
    /// Parsed blocks waiting to play; the first one is removed only after its playback finishes.
    /// </summary>
    private readonly List<List<IAction>> queuedActions = new List<List<IAction>>();

    [SerializeField] BoardVisual boardVisual;

    [SerializeField] PlayerVisual playerVisual;
    [SerializeField] PlayerVisual enemyVisual;
    [SerializeField] PlayerVisual pet1Visual;
    [SerializeField] PlayerVisual pet2Visual;
    [SerializeField] PlayerVisual pet3Visual;

    [SerializeField] GameEvent gameEventBoardDim;
    [SerializeField] GameEvent gameEventBoardUndim;
    [SerializeField] GameEventBool gameEventGameEnded;
    [SerializeField] GameEvent gameEventBoardDismiss;
    [SerializeField] RectTransformRegistry rectTransformRegistry;

    public GameEvent GameEventBoardDim => gameEventBoardDim;
    public GameEvent GameEventBoardUndim => gameEventBoardUndim;
    public GameEventBool GameEventGameEnded => gameEventGameEnded;
    public GameEvent GameEventBoardDismiss => gameEventBoardDismiss;

    public BoardVisual BoardVisual => boardVisual;
    public RectTransformRegistry RectTransformRegistry => rectTransformRegistry;

    /// <summary>
    /// Type of the open outermost block, or null when no block is open.
    /// </summary>
    [ShowInInspector]
    BlockActionType? currentBlockType;
    bool isInActionState;
    
    BlockStateMachine blockStateMachine;

    void Awake()
    {
        // Registers this controller in the game store and builds the state machine with a context
        // that holds the board visual and this controller.
        Singleton<Boot>.Instance.GameStore.VisualController = this;
        blockStateMachine = new BlockStateMachine(new BlockContext(boardVisual, this));
    }

    void OnEnable()
    {
        // Every dispatched action passes through LogAction, which either buffers it or plays it at
        // once. OnDisable removes it again.
        Dispatcher.ActionEvent.AddListener(LogAction);
        StartCoroutine(ProcessQueuedActions());
    }

    void OnDisable()
    {
        // Drops any half-buffered block so that parsing starts fresh on the next enable.
        currentBlockType = null;
        loggedCommands.Clear();
        actionCommands.Clear();
        StopAllCoroutines();
        Dispatcher.ActionEvent.RemoveListener(LogAction);
    }

    public void CleanUpPostBattle()
    {
        blockStateMachine.Clear();
        currentBlockType = null;
        loggedCommands.Clear();
        actionCommands.Clear();
    }

    void LogAction(Type actionType, IAction action)
    {
        // A start counts as a new block only when none is open; nested starts fall through to the
        // buffering branch below.
        if (action is BlockActionStart start && !currentBlockType.HasValue)
        {
            currentBlockType = start.ActionType;
            actionCommands.Add(start);
        }
        else if (action is BlockActionEnd end && currentBlockType.HasValue)
        {
            // Only an end with the outermost block's type closes the block: Start A, x, Start B,
            // y, End B, End A closes at End A. An end that arrives with no open block is played
            // immediately like any other action.
            if (currentBlockType == end.ActionType)
            {
                actionCommands.Add(end);
                List<IAction> processedAction = new List<IAction>();

                GetBlockList(actionCommands, processedAction);
                queuedActions.Add(processedAction);
                currentBlockType = null;
            }
            else // Log nested BlockActionEnd
            {
                actionCommands.Add(end);
            }
        }
        else
        {
            if (currentBlockType.HasValue)
            {
                actionCommands.Add(action);
            }
            else
            {
                // Short circuit to not queue actions without Start End tags
                blockStateMachine.ProcessAction(new[] {action});
            }
        }

        loggedCommands.Add(action);
    }

    IEnumerator ProcessQueuedActions()
    {
        while (true)
        {
            if (queuedActions.Count > 0)
            {
                OnDisallowInteraction.Invoke();

                // The callback re-enables interaction, and the loop waits for the whole block
                // before removing it, so blocks never overlap.
                yield return blockStateMachine.ProcessParsedActions(queuedActions[0],
                    () =>
                    {
                        OnAllowInteraction.Invoke();
                    });
                queuedActions.RemoveAt(0);
            }

            // Yields each frame so the idle loop does not stall the frame.
            yield return null;
        }
    }

    /// <summary>
    /// Consumes currentActions from the front and drops the start and end tags. Each start becomes
    /// a BlockActionList that a recursive call fills, returning on the next end. The example above
    /// parses to [List A [x, List B [y]]].
    /// </summary>
    static void GetBlockList(List<IAction> currentActions, List<IAction> parsedActions)
    {
        while (currentActions.Count > 0)
        {
            IAction action = currentActions[0];

            if (action is BlockActionStart start)
            {
                currentActions.Remove(start);

                BlockActionList list = new BlockActionList();
                list.ActionType = start.ActionType;
                GetBlockList(currentActions, list.Actions);

                parsedActions.Add(list);
            }
            else if (action is BlockActionEnd)
            {
                currentActions.RemoveAt(0);
                return;
            }
            else
            {
                currentActions.RemoveAt(0);
                parsedActions.Add(action);
            }
        }
    }

    // Must be used only for post battle rewards for now
    public void ResetPlayers()
    {
        ResetPlayer(Singleton<Boot>.Instance.GameStore.Player.Reference.Value, playerVisual, CommandPlayback.Lane.Player);
        ResetPlayer(Singleton<Boot>.Instance.GameStore.Enemy.Reference.Value, enemyVisual, CommandPlayback.Lane.Enemy);
        ResetPlayer(Singleton<Boot>.Instance.GameStore.Pet1.Reference.Value, pet1Visual, CommandPlayback.Lane.Pet1);
        ResetPlayer(Singleton<Boot>.Instance.GameStore.Pet2.Reference.Value, pet2Visual, CommandPlayback.Lane.Pet2);
        ResetPlayer(Singleton<Boot>.Instance.GameStore.Pet3.Reference.Value, pet3Visual, CommandPlayback.Lane.Pet3);
    }

    public void ResetEnemy()
    {
        ResetPlayer(Singleton<Boot>.Instance.GameStore.Enemy.Reference.Value, enemyVisual, CommandPlayback.Lane.Enemy);
    }

    /// <summary>
    /// Skips players that are null or have no registered visual. Otherwise it restores the visual's
    /// health, assigns the lane and rebinds the PlayerVisual asset, which re-subscribes its
    /// forwarded events.
    /// </summary>
    static void ResetPlayer(PlayerEntity player, PlayerVisual playerVisualReference, CommandPlayback.Lane animationLane)
    {
        if (player == null || !PlayerEntityState.PlayerVisualEntities.ContainsKey(player.PlayerId))
        {
            return;
        }

        PlayerEntityVisual visual = PlayerEntityState.PlayerVisualEntities[player.PlayerId];
        visual.Reset();
        visual.AnimationLane = animationLane;
        playerVisualReference.SetReference(PlayerEntityState.PlayerVisualEntities[player.PlayerId]);
    }
}
