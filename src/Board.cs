/*
 * Runs a match-three board as a stack of action states. A player swap, gem activation, ability or
 * item pushes a state whose OnEnter runs at once, and that state pushes follow-up states such as
 * resolving matches, cascading, refilling, enemy and player passives, deadlock checks and the idle
 * hint step. Gem data lives in the shared gemSimulationState and changes only through Dispatcher
 * actions, and most phases sit between BlockActionStart and BlockActionEnd dispatches on the root
 * state. Removals, creations and moves are queued in the prevFrame collections, and
 * ResolveActionState drains them in a loop until none remain. Static helpers find line and square
 * matches, and the damage methods hit areas, rows, columns or crosses and queue their removals
 * through the same state machine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UniRx;

/// <summary>
/// Scene component that registers itself in the game store on enable and owns the state machine
/// that drives every board action. The static helpers read the same shared gem state through Boot,
/// so they work without a Board reference.
/// </summary>
public class Board : MonoBehaviour
{
    /// <summary>
    /// Raised by EnemyTurnActionState before its tooltip hint check.
    /// </summary>
    public UnityEvent OnEnemyTurn { get; } = new UnityEvent();
    /// <summary>
    /// Raised through MadeMove at the end of every ResolveActionState pass, including the passes
    /// that follow passives and shuffles.
    /// </summary>
    public UnityEvent OnMoveMade { get; } = new UnityEvent();
    /// <summary>
    /// Raised when ShuffleBoardState finds no slot group, or no gem type with at least three
    /// matching gems.
    /// </summary>
    public UnityEvent OnNoMoreMoves { get; } = new UnityEvent();
    /// <summary>
    /// Carries the turn count. It is invoked with zero by GenerateBoard and with the new count
    /// after each PlayerPassiveActionState.
    /// </summary>
    public UnityEventInt OnTotalTurnsChanged { get; } = new UnityEventInt();
    /// <summary>
    /// Invoked after the create-board dispatch and centering, before InitBoardActionState fills the
    /// grid with gems.
    /// </summary>
    public UnityEvent OnBoardCreated { get; } = new UnityEvent();

    /// <summary>
    /// Decides whether two swapped gem types combine (DoesCombine returns -1 when they do not) and
    /// supplies the effects for a combine result.
    /// </summary>
    [SerializeField][NotNull] private CombineConfig combineConfig;
    /// <summary>
    /// Raised with the selected grid position on every SelectGem call, before any targeting state
    /// is popped.
    /// </summary>
    [SerializeField][NotNull] private GameEventVector2Int gemSelected;
    [SerializeField][NotNull] private PlayerReference player;
    /// <summary>
    /// Its entry in the achievement collection is matched by reference, and that entry's progress
    /// is used as the number of battles won, which sets the FTUE flag.
    /// </summary>
    [SerializeField][NotNull] private AchievementScriptableObject onBattleWonAchievement;
    [SerializeField][NotNull] private FtueCollection ftueCollection;
    
    /// <summary>
    /// Recreated on every OnEnable, which drops any states left on the previous stack.
    /// </summary>
    private BoardActionStateMachine stateMachine;
    /// <summary>
    /// Reset by GenerateBoard and incremented once per PlayerPassiveActionState, so it counts
    /// completed player turns of the current board.
    /// </summary>
    private int totalTurns;
    /// <summary>
    /// True while the battle-won count is zero. It also forces UseInitialBoard on.
    /// </summary>
    private bool isInFtue;
    private int battleWonCount;

    /// <summary>
    /// Subscription to the battle-won achievement progress. It is disposed on disable and before
    /// subscribing again.
    /// </summary>
    private IDisposable subscription;

    /// <summary>
    /// Set by EndGameState. Once true, PushState ignores every new state, and the turn sequences
    /// below are not queued.
    /// </summary>
    private bool HasGameEnded { get; set; }
    /// <summary>
    /// Set by SwitchEnemy or SwitchEnemyNow. SwitchEnemyState clears it only when another enemy is
    /// available.
    /// </summary>
    private bool IsEnemyDefeated { get; set; }

    /// <summary>
    /// Width and Height are the playable area used by IsInGrid and by matching. TotalHeight also
    /// counts the stored rows above Height, which cascading and refilling cover but matching does
    /// not.
    /// </summary>
    public int Width => boardConfig.Width;
    public int Height => boardConfig.Height;
    public int TotalHeight => boardConfig.TotalHeight;
    public int VisualWidth => BoardConfig.VisualWidth;
    public int VisualHeight => BoardConfig.VisualHeight;
    public int TotalTurns => totalTurns;
    /// <summary>
    /// The configured initial layout is used when the config asks for it or during the FTUE, that
    /// is, before any battle is won.
    /// </summary>
    public bool UseInitialBoard => Boot.Instance.GameStore.BoardConfig.UseInitialBoard || isInFtue;
    public bool IsInFtue => isInFtue;
    public bool HasBoardTriggers => ftueCollection.HasBoardTriggers;
    public int BattleWonCount => battleWonCount;
    
    /// <summary>
    /// Read through Boot on every access, so the board always uses the store's current config.
    /// </summary>
    private BoardConfig boardConfig => Boot.Instance.GameStore.BoardConfig;
    
    /// <summary>
    /// Registers this board as the store's board and binds the FTUE flag to the battle-won
    /// achievement. It then resets the per-battle flags and the state machine. The direct
    /// CheckFtueState call applies the current progress without waiting for a change. If no
    /// achievement entry is found, isInFtue and battleWonCount keep their previous values.
    /// </summary>
    private void OnEnable()
    {
        Boot.Instance.GameStore.board = this;
        
        // Disposing first keeps a board that is enabled again from holding two subscriptions.
        subscription?.Dispose();
        var achievement = Boot.Instance.GameStore.AchievementCollection.Achievements.FirstOrDefault(x => x.AchievementObject == onBattleWonAchievement );
        if (achievement != null)
        {
            subscription = achievement.ProgressProperty.Subscribe(val =>
            {
                CheckFtueState(val);
            });
            
            CheckFtueState(achievement.Progress);
        }
        
        HasGameEnded = false;
        IsEnemyDefeated = false;
        // A fresh machine starts with an empty stack, so the board counts as interactable until a
        // state is pushed.
        stateMachine = new BoardActionStateMachine(this);
    }

    private void OnDisable()
    {
        subscription?.Dispose();
    }

    /// <summary>
    /// Example: progress 0 puts the board in the FTUE. Progress 3 clears the flag and stores 3 for
    /// the TriggerFromBattleNum checks in IdleState.
    /// </summary>
    private void CheckFtueState(int battleWonCount)
    {
        this.battleWonCount = battleWonCount;
        isInFtue = battleWonCount == 0;
    }
    
    /// <summary>
    /// Clear pops every pending state and runs each OnExit, so their block-end dispatches fire
    /// before EndGameState is pushed. The FTUE progress update happens in the EndGameState
    /// constructor, so it runs even if the push is then ignored because the game had already ended.
    /// </summary>
    public void EndGame(bool isWin)
    {
        stateMachine.Clear();
        stateMachine.PushState(new EndGameState(isWin));
    }
    
    /// <summary>
    /// Only marks the enemy as defeated. The switch happens at the next point that checks the flag:
    /// after a move, swap or activation, or on entering IdleState.
    /// </summary>
    public void SwitchEnemy()
    {
        IsEnemyDefeated = true;
    }

    /// <summary>
    /// Switches at once: all pending states are discarded, then SwitchEnemyState runs, and it
    /// pushes IdleState afterwards.
    /// </summary>
    public void SwitchEnemyNow()
    {
        IsEnemyDefeated = true;
        
        stateMachine.Clear();
        stateMachine.PushState(new SwitchEnemyState());
    }
    
    /// <summary>
    /// The create-board action is sized Width by TotalHeight, so the rows above the playable area
    /// exist for cascading and refilling.
    /// </summary>
    private void CreateBoard()
    {
        Dispatcher.Dispatch(
            Boot.Instance.GameStore.gemSimulationState, 
            new GemActionCreateBoard
            {
                Width = Boot.Instance.GameStore.BoardConfig.Width,
                Height = Boot.Instance.GameStore.BoardConfig.TotalHeight
            });
        
        CenterBoard();
        OnBoardCreated.Invoke();
    }
    
    /// <summary>
    /// Tests whether placing gem at position would complete a 2x2 square with the cells at x-1, y-1
    /// and the diagonal. Those three cells are already filled when cells are generated column by
    /// column in ascending rows. The chain gem~left, left~topLeft, topLeft~top must all hold, and a
    /// missing neighbour breaks a link, so squares are never reported at column 0 or row 0.
    /// </summary>
    private static bool WouldFormSquare(GemScriptableObject gem, Vector2Int position)
    {
        var gemSimulationState = Boot.Instance.GameStore.gemSimulationState;

        IGemSimulation left = null;
        IGemSimulation topLeft = null;
        IGemSimulation top = null;

        if (position.x > 0)
        {
            left = gemSimulationState[position.x - 1, position.y];
        }

        if (position.y > 0)
        {
            top = gemSimulationState[ position.x, position.y - 1];
        }

        if (position.x > 0 && position.y > 0)
        {
            topLeft = gemSimulationState[ position.x - 1, position.y - 1];
        }
        
        return DoesGemMatch(gem, left) && DoesGemMatch(left, topLeft) && DoesGemMatch(topLeft, top);
    }
    
    /// <summary>
    /// Compares gem types by reference. A null on either side is never the same type.
    /// </summary>
    public static bool IsSameType(IGemSimulation gem1, IGemSimulation gem2)
    {
        if (gem1 == null || gem2 == null) return false;

        return gem1.GemScript == gem2.GemScript;
    }

    public static bool IsSameType(GemScriptableObject gemScript, IGemSimulation gem)
    {
        if (gemScript == null || gem == null) return false;

        return gem.GemScript == gemScript;
    }

    /// <summary>
    /// Unlike IsSameType, this uses the types' MatchWith rules in both directions, so a rule
    /// declared on one side is enough. Two nulls count as a match. That case never decides
    /// WouldFormSquare or the generation checks, because their first link already needs a non-null
    /// neighbour.
    /// </summary>
    private static bool DoesGemMatch(IGemSimulation gem1, IGemSimulation gem2)
    {
        if (gem1 == null && gem2 == null) return true;
        if (gem1 == null || gem2 == null) return false;

        // Gem with chain health can never match with another gem
        if (gem1.ChainHealth > 0 || gem2.ChainHealth > 0) return false;
        
        return gem1.MatchWith(gem2) || gem2.MatchWith(gem1);
    }
    
    /// <summary>
    /// Script-to-gem overload used while choosing a type before the gem exists. It applies only the
    /// two types' MatchWith rules and does not look at chain health.
    /// </summary>
    private static bool DoesGemMatch(GemScriptableObject gemScript, IGemSimulation gem)
    {
        if (gemScript == null && gem == null) return true;
        if (gemScript == null || gem == null) return false;
        
        return gemScript.MatchWith(gem.GemScript) || gem.GemScript.MatchWith(gemScript);
    }

    private void GenerateBoardState()
    {
        stateMachine.PushState(new InitBoardActionState());
    }

    /// <summary>
    /// Starts a new board. It resets the turn counter and notifies listeners with 0, creates and
    /// centers the empty grid, then runs InitBoardActionState, which fills the grid, resolves it
    /// and idles.
    /// </summary>
    public void GenerateBoard()
    {
        totalTurns = 0;
        OnTotalTurnsChanged.Invoke(totalTurns);
        
        CreateBoard();
        GenerateBoardState();
    }

    /// <summary>
    /// Only x changes, set in proportion to the current x scale. The y position is kept.
    /// </summary>
    private void CenterBoard()
    {
        transform.localPosition = new Vector2(-4 * transform.localScale.x, transform.localPosition.y);
    }

    /// <summary>
    /// Chain health absorbs damage before gem health. Example: a gem with chain health 2 and health
    /// 1 hit for 1 ends with chain 1 and health 1. Callers read GemHealth after this dispatch and
    /// remove the gem once it is below zero.
    /// </summary>
    private static void DamageGem(IGemSimulation gem, int damage)
    {
        if (gem.ChainHealth > 0)
        {
            Dispatcher.Dispatch(
                Boot.Instance.GameStore.gemSimulationState,
                new GemActionUpdateChainHealth
                {
                    Id = gem.Id,
                    ChainHealth = gem.ChainHealth - damage
                });
        }
        else
        {
            Dispatcher.Dispatch(
                Boot.Instance.GameStore.gemSimulationState,
                new GemActionUpdateHealth
                {
                    Id = gem.Id,
                    Health = gem.GemHealth - damage
                });
        }
    }
    
    /// <summary>
    /// "matchedGems": matched gems when this match is created
    /// "surroundingGems": surrounding gems of "matchedGems" 
    /// </summary>
    /// <remarks>
    /// https://gamedev.stackexchange.com/a/115204
    /// </remarks>
    private static IEnumerable<Vector2Int> RemovedSurroundingGems(IEnumerable<Vector2Int> surroundingGems, IEnumerable<Vector2Int> matchedGems)
    {
        // Deals one point of damage to each neighbour of a match that takes damage from nearby
        // matches or is chained. It returns the neighbours whose health has dropped below zero, so
        // MatchActionState removes them together with the match.
        var board = Boot.Instance.GameStore.gemSimulationState;
        var removedGemPositions = new List<Vector2Int>();

        foreach (var surroundingGemPosition in surroundingGems)
        {
            var surroundingGem = board[surroundingGemPosition.x, surroundingGemPosition.y];
            if (surroundingGem != null)
            {
                // Reduce gem healths if meet conditions
                if (surroundingGem.ReduceGemHealthOnNearbyMatched || surroundingGem.ChainHealth > 0)
                {
                    // A neighbour with no type filter takes damage from any adjacent match. One
                    // with a filter is damaged only when one of its own four neighbours is a
                    // matched cell holding a listed type.
                    if (surroundingGem.ReducedGemHealthWhenMatchingGems == null || 
                        surroundingGem.ReducedGemHealthWhenMatchingGems.Count == 0)
                    {
                        DamageGem(surroundingGem, 1);
                    }
                    // If surrounding gems require to be surrounded by gems and surrounding gems are matching with gem from "matchedGems"
                    // Then reduce the gem healths
                    else if (GetSurroundingGems(new[] {surroundingGemPosition})
                        .Intersect(matchedGems).Select(matchingGemPosition => board[matchingGemPosition.x, matchingGemPosition.y])
                        .Where(matchedGem => matchedGem != null)
                        .Any(matchedGem => surroundingGem.ReducedGemHealthWhenMatchingGems.Contains(matchedGem.GemScript)))
                    {
                        DamageGem(surroundingGem, 1);
                    }
                }

                // Remove gem if possible
                if (surroundingGem.GemHealth < 0)
                {
                    removedGemPositions.Add(surroundingGemPosition);
                }
            }
        }

        return removedGemPositions;
    }
    
    /// <summary>
    /// Pending-work queues filled by removals, creations, shuffles and swaps. ResolveActionState
    /// drains them until CheckTurnEndCondition holds.
    /// </summary>
    private readonly HashSet<Vector2Int> prevFrameRemovedPositions = new HashSet<Vector2Int>();
    /// <summary>
    /// Cells touched by a swap or combine. They are not part of the end condition and are only
    /// merged into the recheck after the next cascade.
    /// </summary>
    private readonly HashSet<Vector2Int> prevFrameSwappedPositions = new HashSet<Vector2Int>();
    private readonly HashSet<Vector2Int> prevFrameMovedPositions = new HashSet<Vector2Int>();
    /// <summary>
    /// Queued creations as (type, level, position, direction). CreateGem fills it, and
    /// CreateGemActionState turns the entries into GemActionCreate dispatches.
    /// </summary>
    private readonly List<Tuple<GemScriptableObject, int, Vector2Int, GemCreationDirection>> prevFrameCreatedGem = new List<Tuple<GemScriptableObject, int, Vector2Int, GemCreationDirection>>();

    /// <summary>
    /// The swapped-position set is left out, so pending swap cells alone do not keep the resolve
    /// loop running.
    /// </summary>
    private bool CheckTurnEndCondition()
    {
        return prevFrameCreatedGem.Count == 0 && prevFrameRemovedPositions.Count == 0 && prevFrameMovedPositions.Count == 0 ;
    }

    /// <summary>
    /// Pushes SwapActionState, which runs the whole swap and the turn that follows before this call
    /// returns.
    /// </summary>
    public void Swap(Vector2Int gridPos, Vector2Int swappedGridPos)
    {
        stateMachine.PushState(new SwapActionState(gridPos, swappedGridPos));
    }

    /// <summary>
    /// Clears the FTUE board trigger before the activation state runs the gem and the following
    /// turn.
    /// </summary>
    public void Activate(Vector2Int gridPos)
    {
        Boot.Instance.GameStore.FtueCollection.RemoveBoardTrigger(); 
        stateMachine.PushState(new ActivateGemActionState(gridPos));
    }

    /// <summary>
    /// Scans every stored row, including those above Height, and lists the empty cells row by row.
    /// CascadeActionState groups them by column.
    /// </summary>
    private List<Vector2Int> FindHoles()
    {
        var state = Boot.Instance.GameStore.gemSimulationState;
        var holePositions = new List<Vector2Int>();

        for (var r = 0; r < boardConfig.TotalHeight; r++)
        {
            for (var c = 0; c < boardConfig.Width; c++)
            {
                if (state[c, r] == null)
                {
                    holePositions.Add(new Vector2Int(c, r));
                }
            }
        }

        return holePositions;
    }

    /// <summary>
    /// Runs an external move inside a Move block, then resolves the removals and creations it
    /// queued. When the move consumes a turn, the same sequence as a successful swap follows: an
    /// enemy switch, or enemy passives, enemy turn, player passives, a deadlock check and idle.
    /// Each push runs to completion before the next, so the push order is the execution order.
    /// </summary>
    public void MakeMove(Action move, bool consumesTurn = true)
    {
        Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
        {
            ActionType = BlockActionType.Move
        });
        
        move.Invoke();
        
        Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
        {
            ActionType = BlockActionType.Move
        });
        
        // Resolve is pushed after the Move block has ended, so its own blocks are not nested
        // inside it.
        stateMachine.PushState(new ResolveActionState());
        if (consumesTurn)
        {
            if (IsEnemyDefeated)
            {
                stateMachine.PushState(new SwitchEnemyState());
            }
            else if (!HasGameEnded)
            {
                stateMachine.PushState(new EnemyPassiveActionState());
                stateMachine.PushState(new EnemyTurnActionState());
                stateMachine.PushState(new PlayerPassiveActionState());
                stateMachine.PushState(new CheckDeadlockState());
                stateMachine.PushState(new IdleState());
            }
        }
    }

    /// <summary>
    /// Notifies each gem at the given cells that its position changed. Empty cells are skipped.
    /// </summary>
    private static void TriggerChangedPosition(IEnumerable<Vector2Int> changedPositions)
    {
        foreach (var changedPos in changedPositions)
        {
            var gem = Boot.Instance.GameStore.gemSimulationState[changedPos.x, changedPos.y];
            gem?.PositionChanged();
        }
    }
    
    /// <summary>
    /// Lists every cell a cascade may have moved: in each column with a hole, all rows from the
    /// lowest hole up to boardHeight. Example: holes at (2,3) and (2,5) with boardHeight 8 give
    /// (2,3) through (2,7). Rows at or above boardHeight are not included.
    /// </summary>
    private static List<Vector2Int> FindShiftedPositions(IEnumerable<Vector2Int> holes, int boardHeight)
    {
        var colDict = holes.ToLookup(removePos => removePos.x);
        var shiftedPositions = new List<Vector2Int>();
        
        foreach (var pair in colDict)
        {
            for (var row = pair.Min(holePos => holePos.y); row < boardHeight; row++)
            {
                shiftedPositions.Add(new Vector2Int(pair.Key, row));
            }
        }

        return shiftedPositions.Distinct().ToList();
    }
    
    /// <summary>
    /// Runs CheckMatches at each given position in the playable rows and keys each distinct match
    /// by the position that found it. When two positions find the same set of cells, only the first
    /// key is kept, so the order of gridPositions decides which gem becomes the key whose OnMatch
    /// runs in MatchActionState.
    /// </summary>
    private Dictionary<Vector2Int, List<Vector2Int>> GetMatches(IEnumerable<Vector2Int> gridPositions)
    {
        var matchListDictionary = new Dictionary<Vector2Int, List<Vector2Int>>();

        foreach (var gridPos in gridPositions)
        {
            if (gridPos.y < boardConfig.Height)
            {
                CheckMatches(gridPos, out List<Vector2Int> matchList);
                if (matchList.Count > 0 && !IsInMatchListDictionary(matchList, matchListDictionary))
                {
                    matchListDictionary.Add(gridPos, matchList);
                }
            }
        }

        return matchListDictionary;
    }

    /// <summary>
    /// Lists the gem's own cell followed by every other playable cell whose gem this gem matches
    /// with, judged by gem.MatchWith in that one direction. ShuffleBoardState uses the count to see
    /// whether a type can form a line of three.
    /// </summary>
    private List<Vector2Int> GetPossibleMatches(IGemSimulation gem)
    {
        var matchList = new List<Vector2Int> { gem.Position };
        for (var y = 0; y < boardConfig.Height; y++) {
            for (var x = 0; x < boardConfig.Width; x++) {
                if (gem.Position.x == x && gem.Position.y == y) continue;

                if (gem.MatchWith(Boot.Instance.GameStore.gemSimulationState[x, y])) {
                    matchList.Add(Boot.Instance.GameStore.gemSimulationState[x, y].Position);
                }
            }            
        }
        
        return matchList;
    }
    
    /// <summary>
    /// Two lists count as the same match when they have equal length and every cell of one is in
    /// the other, in any order. For example, [a,b,c] equals [c,a,b].
    /// </summary>
    private static bool IsInMatchListDictionary(in List<Vector2Int> matchList, in Dictionary<Vector2Int, List<Vector2Int>> matchListDictionary)
    {
        foreach (var existingMatchList in matchListDictionary.Values)
        {
            if (matchList.Count == existingMatchList.Count && matchList.All(existingMatchList.Contains))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the distinct four-way neighbours of all the given cells that lie in the playable
    /// grid. Input cells that neighbour each other are included as well.
    /// </summary>
    public static IList<Vector2Int> GetSurroundingGems(IEnumerable<Vector2Int> positions)
    {
        var surroundingGemsPositions = new HashSet<Vector2Int>();
        foreach (var matchedGemPos in positions)
        {
            var leftPos = new Vector2Int(matchedGemPos.x - 1, matchedGemPos.y);
            var rightPos = new Vector2Int(matchedGemPos.x + 1, matchedGemPos.y);
            var upPos = new Vector2Int(matchedGemPos.x, matchedGemPos.y + 1);
            var downPos = new Vector2Int(matchedGemPos.x, matchedGemPos.y - 1);
            
            // Check out of bound
            if (IsInGrid(leftPos)) surroundingGemsPositions.Add(leftPos);
            if (IsInGrid(rightPos)) surroundingGemsPositions.Add(rightPos);
            if (IsInGrid(upPos)) surroundingGemsPositions.Add(upPos);
            if (IsInGrid(downPos)) surroundingGemsPositions.Add(downPos);
        }

        return surroundingGemsPositions.ToList();
    }
    
    /// <summary>
    /// Only queues the creation. The gem appears when ResolveActionState or CreateGemsImmediately
    /// drains the queue.
    /// </summary>
    public void CreateGem(GemScriptableObject gem, int level, Vector2Int gridPos, GemCreationDirection createDirection = GemCreationDirection.NoDirection)
    {
        prevFrameCreatedGem.Add(Tuple.Create(gem, level, gridPos, createDirection));
    }

    /// <summary>
    /// Duplicate positions are dropped, so a cell is queued once per call. Separate calls can still
    /// queue the same cell again.
    /// </summary>
    public void CreateGems(GemScriptableObject gem, int level, IList<Vector2Int> positions, GemCreationDirection createDirection = GemCreationDirection.NoDirection)
    {
        foreach (var pos in positions.Distinct())
        {
            CreateGem(gem, level, pos, createDirection);
        }
    }

    /// <summary>
    /// Creates the queued gems at once, including any queued before this call. Their positions go
    /// into the moved set, so the next resolve pass checks them for matches.
    /// </summary>
    public void CreateGemsImmediately(GemScriptableObject gem, int level, IList<Vector2Int> positions)
    {
        CreateGems(gem, level, positions);
        if (prevFrameCreatedGem.Count > 0)
        {
            // A copy is handed over because the shared queue is cleared right after.
            var copyCreatedGems = new List<Tuple<GemScriptableObject, int, Vector2Int, GemCreationDirection>>(prevFrameCreatedGem);
            stateMachine.PushState(new CreateGemActionState(copyCreatedGems));
            prevFrameMovedPositions.AddRange(prevFrameCreatedGem.Select(entry => entry.Item3));
            prevFrameCreatedGem.Clear();
        }
    }
    
    /// <summary>
    /// For each non-null gem, its modifiers are computed first and then passed to its activation,
    /// which also disables the gem.
    /// </summary>
    public static void ActivateAndDisableGems(List<Vector2Int> positions)
    {
        foreach (var pos in positions)
        {
            var gem = Boot.Instance.GameStore.gemSimulationState[pos.x, pos.y];
            
            if (gem != null)
            {
                var effectModifiers = gem.CalculateModifiers();                    
                gem.ActivatedAndDisable(effectModifiers);
            }
        }
    }

    /// <summary>
    /// Damages destructible gems, or every gem when canDestroyIndestructible is set, in a square
    /// around position, and queues those below zero for removal without activating them. A gridSize
    /// of 0 hits only position. A positive size hits a square gridSize wide that starts gridSize/2
    /// before position. A negative size keeps the defaults, which cover the whole playable grid.
    /// </summary>
    public void DamageGemsInArea(Vector2Int position, int damage, bool canDestroyIndestructible, int gridSize)
    {
        // Zero damage returns before anything else, so no removal is queued either.
        if (damage == 0) return;

        var gemsRequiredRemove = new List<Vector2Int>();
        var gemSimulationState = Boot.Instance.GameStore.gemSimulationState;
        var minX = 0;
        var maxX = boardConfig.Width;
        var minY = 0;
        var maxY = boardConfig.Height;
        
        if (gridSize == 0)
        {
            minX = position.x;
            maxX = position.x + 1;
            minY = position.y;
            maxY = position.y + 1;
        }
        else if (gridSize > 0)
        {
            // Find the range (min, max)
            var offset = gridSize / 2;
            // Example: gridSize 3 at (0,4) gives x from -1 up to 2, clamped to columns 0 and 1. An
            // even size 4 at (5,5) gives columns 3 to 6, reaching one further after position than
            // before it. The max is derived before the min is clamped, so a square cut at an edge
            // is not shifted back to full size.
            minX = position.x - offset;
            maxX = Math.Min(minX + gridSize, boardConfig.Width);
            minY = position.y - offset;
            maxY = Math.Min(minY + gridSize, boardConfig.Height);
            
            // Restrict the range within the grid (only get max)
            minX = Math.Max(minX, 0);
            minY = Math.Max(minY, 0);
        }
        
        for (var x = minX; x < maxX; x++)
        {
            for (var y = minY; y < maxY; y++)
            {
                var gem = gemSimulationState[x, y];
                if (gem == null) continue;
                
                if (!gem.IsDestructible && !canDestroyIndestructible) continue;
                
                DamageGem(gem, damage);
                if (gem.GemHealth < 0)
                {
                    gemsRequiredRemove.Add(new Vector2Int(x, y));
                }
            }
        }

        RemoveGems(gemsRequiredRemove);
    }
    
    /// <summary>
    /// Damages the full playable width of each row position.y + offset. Gems taken below zero are
    /// activated and disabled, except the one at position, and then all of them are queued for
    /// removal. Example: offsets {1} at (3,4) become {1,0} and hit rows 4 and 5.
    /// </summary>
    public void DamageGemsInRow(Vector2Int position, int damage, bool canDestroyIndestructible, List<int> offsets)
    {
        if (damage == 0) return;

        // The caller's list is changed by adding 0, so the origin row is always hit. A repeated
        // offset hits its row a second time.
        if (!offsets.Contains(0))
        {
            offsets.Add(0);
        }

        var gemsRequiredRemove = new List<Vector2Int>();
        var activatedGems = new List<Vector2Int>();
        
        var state = Boot.Instance.GameStore.gemSimulationState;
        for (var x = 0; x < boardConfig.Width; x++)
        {
            for (var i = 0; i < offsets.Count; i++)
            {
                var y = position.y + offsets[i];
                if (!IsInGrid(x, y)) continue;
                
                var gem = state[x, y];
                if (gem == null) continue;
                
                if (!gem.IsDestructible && !canDestroyIndestructible) continue;
                
                DamageGem(gem, damage);
                if (gem.GemHealth < 0)
                {
                    var pos = new Vector2Int(x, y);
                    gemsRequiredRemove.Add(pos);
                    // The gem at position is the clicked one; it is removed without being
                    // activated.
                    if (pos != position) // Check if it is not the clicked gem
                    {
                        activatedGems.Add(pos);
                    }
                }
            }
        }
        
        // Activation comes before the removal push, so each gem acts while it is still on the
        // board.
        ActivateAndDisableGems(activatedGems);
        RemoveGems(gemsRequiredRemove);
    }
    
    /// <summary>
    /// Column counterpart of DamageGemsInRow. It hits the full playable height of each column
    /// position.x + offset, with 0 added to the caller's list and the gem at position removed
    /// without activation.
    /// </summary>
    public void DamageGemsInCol(Vector2Int position, int damage, bool canDestroyIndestructible, List<int> offsets)
    {
        if (damage == 0) return;
        
        if (!offsets.Contains(0))
        {
            offsets.Add(0);
        }        
        
        var gemsRequiredRemove = new List<Vector2Int>();
        var activatedGems = new List<Vector2Int>();
        
        var state = Boot.Instance.GameStore.gemSimulationState;
        for (var y = 0; y < boardConfig.Height; y++)
        {
            for (var i = 0; i < offsets.Count; i++)
            {
                var x = position.x + offsets[i];
                if (!IsInGrid(x, y)) continue;
                
                var gem = state[x, y];
                if (gem == null) continue;
                
                if (!gem.IsDestructible && !canDestroyIndestructible) continue;
                
                DamageGem(gem, damage);
                if (gem.GemHealth < 0)
                {
                    var pos = new Vector2Int(x, y);
                    gemsRequiredRemove.Add(pos);
                    if (pos != position) // Check if it is not the clicked gem
                    {
                        activatedGems.Add(pos);
                    }
                }
            }
        }
        
        ActivateAndDisableGems(activatedGems);
        RemoveGems(gemsRequiredRemove);
    }

    /// <summary>
    /// Hits a plus shape with arms of length offset: the row cells from x-offset to x+offset, then
    /// the column cells above and below, skipping the centre so it is damaged only once. Example:
    /// offset 2 at (3,3) covers 9 cells. Gems taken below zero are activated unless they are the
    /// centre, and then all of them are queued for removal.
    /// </summary>
    public void DamageGemsInCross(Vector2Int position, int damage, bool canDestroyIndestructible, int offset)
    {
        if (damage == 0) return;
        
        var gemsRequiredRemove = new List<Vector2Int>();
        var activatedGems = new List<Vector2Int>();
        
        var state = Boot.Instance.GameStore.gemSimulationState;
        for (var i = -offset; i <= offset; i++)
        {
            var x = position.x + i;
            var y = position.y;

            // Plus horizontal
            if (IsInGrid(x, y))
            {
                var gem = state[x, y];
                
                if (gem != null)
                {
                    if (gem.IsDestructible || canDestroyIndestructible)
                    {
                        DamageGem(gem, damage);
                        if (gem.GemHealth < 0)
                        {
                            var pos = new Vector2Int(x, y);
                            gemsRequiredRemove.Add(pos);
                            if (x != position.x) // Check if it is not the same row (damage on one clicked gem)
                            {
                                activatedGems.Add(pos);
                            }
                        }
                    }
                }
            }

            // The centre was already handled by the horizontal pass.
            if (i == 0) continue;
            
            // Plus vertical (skip center gem)
            x = position.x;
            y = position.y + i;
                
            if (IsInGrid(x, y))
            {
                var gem = state[x, y];
                
                if (gem != null)
                {
                    if (gem.IsDestructible || canDestroyIndestructible)
                    {
                        DamageGem(gem, damage);
                        if (gem.GemHealth < 0)
                        {
                            var pos = new Vector2Int(x, y);
                            gemsRequiredRemove.Add(pos);
                            if (y != position.y) // Check if it is not the same row (damage on one clicked gem)
                            {
                                activatedGems.Add(pos);
                            }
                        }
                    }
                }
            }
        }
        
        ActivateAndDisableGems(activatedGems);
        RemoveGems(gemsRequiredRemove);
    }
    
    /// <summary>
    /// Destroys regardless of health: each destructible gem, or any gem when forced, raises its
    /// destroy activation and is queued for removal.
    /// </summary>
    public void DestroyGem(Vector2Int position, bool canDestroyIndestructible)
    {
        DestroyGems(new List<Vector2Int>{position}, canDestroyIndestructible);
    }

    public void DestroyGems(IEnumerable<Vector2Int> gridPosList, bool canDestroyIndestructible)
    {
        var boardState = Boot.Instance.GameStore.gemSimulationState;
        var gemsRequiredRemove = new List<Vector2Int>();
        
        foreach (var position in gridPosList)
        {
            var gem = boardState[position.x, position.y];
            
            if (gem != null)
            {
                if (gem.IsDestructible || canDestroyIndestructible)
                {
                    // broadcast destroying event
                    gem.ActivateOnDestroy();
                    gemsRequiredRemove.Add(position);
                }
            }
        }
        
        RemoveGems(gemsRequiredRemove);
    }

    /// <summary>
    /// Unlike the area and line variants, every gem taken below zero here is activated, with no
    /// clicked cell left out.
    /// </summary>
    public void DamageGems(IEnumerable<Vector2Int> gridPosList, int damage, bool canDestroyIndestructible)
    {
        var boardState = Boot.Instance.GameStore.gemSimulationState;
        var gemsRequiredRemove = new List<Vector2Int>();
        
        foreach (var position in gridPosList)
        {
            var gem = boardState[position.x, position.y];
            
            if (gem != null)
            {
                if (gem.IsDestructible || canDestroyIndestructible)
                {
                    DamageGem(gem, damage);
                    if (gem.GemHealth < 0)
                    {
                        gemsRequiredRemove.Add(position);
                    }
                }
            }
        }
        
        ActivateAndDisableGems(gemsRequiredRemove);
        RemoveGems(gemsRequiredRemove);
    }
    
    /// <summary>
    /// Removal runs in a state with its own Remove block. The positions then join the removed set
    /// for the next resolve pass.
    /// </summary>
    private void RemoveGems(IEnumerable<Vector2Int> gridPosList)
    {
        stateMachine.PushState(new RemoveGemActionState(gridPosList, true));
    }

    /// <summary>
    /// Finds the match through pos, either a 2x2 square or the union of the row and column runs,
    /// and keeps the square when it has at least as many cells. Example: a square of 4 beats a line
    /// of 3 and ties with a line of 4, so the square wins. An L of two runs of 3 sharing a corner
    /// has 5 cells and beats the square.
    /// </summary>
    private void CheckMatches(Vector2Int pos, out List<Vector2Int> matchList)
    {
        matchList = new List<Vector2Int>();

        CheckSquareMatches(pos, out List<Vector2Int> squareMatch);
        squareMatch = squareMatch.Distinct().ToList();
        
        CheckHorizontalMatches(pos, out List<Vector2Int> horizontalMatches);
        CheckVerticalMatches(pos, out List<Vector2Int> verticalMatches);
        
        matchList.AddRange(horizontalMatches);
        matchList.AddRange(verticalMatches);
        matchList = matchList.Distinct().ToList();

        if (squareMatch.Count >= matchList.Count)
        {
            matchList = squareMatch;
        }
    }

    /// <summary>
    /// Scans pos's row from the left for the first run of three or more cells matching the gem at
    /// pos and returns that run. An empty cell at pos yields an empty list. Example with Width 8
    /// and a row A A B A A A B C, with an A at pos: the runs starting at x 0 and 1 are too short
    /// and are cleared, and x 3 starts a run of 3, giving [3,4,5].
    /// </summary>
    private void CheckHorizontalMatches(Vector2Int pos, out List<Vector2Int> matchList)
    {
        var state = Boot.Instance.GameStore.gemSimulationState;
        matchList = new List<Vector2Int>();
        
        var row = pos.y;
        var targetGem = state[pos.x, pos.y];

        if (targetGem == null) return;

        // A run must start no later than Width-3 to leave room for three cells.
        for (var x = 0; x < boardConfig.Width - 2; x++)
        {
            if (DoesGemMatch(state[x, row], targetGem))
            {
                for (var x2 = x + 1; x2 < boardConfig.Width; x2++)
                {
                    if (!DoesGemMatch(state[x2, row], targetGem))
                    {
                        break;
                    }
                    
                    matchList.Add(new Vector2Int(x2, row));
                }

                // Only cells after the start were added, so fewer than 2 means a run shorter than
                // three. The scan then resumes at the next column.
                if (matchList.Count < 2)
                {
                    matchList.Clear();
                    continue;
                }
                
                // The starting cell is put back at the front, one column left of the first added
                // cell.
                matchList.Insert(0, new Vector2Int(matchList[0].x - 1, matchList[0].y));
                return;
            }
        }
    }

    /// <summary>
    /// Same scan upward through the column from row 0, limited to the playable rows. The starting
    /// cell is inserted one row below the first added cell.
    /// </summary>
    private void CheckVerticalMatches(Vector2Int pos, out List<Vector2Int> matchList)
    {
        var state = Boot.Instance.GameStore.gemSimulationState;
        matchList = new List<Vector2Int>();
        
        var column = pos.x;
        var targetGem = state[pos.x, pos.y];

        if (targetGem == null) return;

        for (var y = 0; y < boardConfig.Height - 2; y++)
        {
            var currentGem = state[column, y];
            if (DoesGemMatch(targetGem, currentGem))
            {
                for (var y2 = y + 1; y2 < boardConfig.Height; y2++)
                {
                    if (!DoesGemMatch(state[column, y2], targetGem))
                    {
                        break;
                    }
                    
                    matchList.Add(new Vector2Int(column, y2));
                }

                if (matchList.Count < 2)
                {
                    matchList.Clear();
                    continue;
                }
                
                matchList.Insert(0, new Vector2Int(matchList[0].x, matchList[0].y - 1));
                return;
            }
        }
    }

    /// <summary>
    /// Checks only the playable rows for a gem of exactly this type, compared by reference. Rows at
    /// or above Height are not searched.
    /// </summary>
    public static bool HasGemOnBoard(GemScriptableObject gemScript)
    {
        var boardWidth = Boot.Instance.GameStore.board.Width;
        var boardHeight = Boot.Instance.GameStore.board.Height;

        for (var y = 0; y < boardHeight; y++)
        {
            for (var x = 0; x < boardWidth; x++)
            {
                var gem = Boot.Instance.GameStore.gemSimulationState[x, y];
                
                if (IsSameType(gemScript, gem))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Each entry lists, as (dx, dy), the horizontal neighbour, the vertical neighbour and the
    /// diagonal of one 2x2 square containing the centre cell. The quadrants are (-1,-1), (+1,+1),
    /// (-1,+1) and (+1,-1), in that order.
    /// </summary>
    private static readonly List<int[,]> squareOffsets = new List<int[,]>
    {
        new int[,] {{-1, 0}, {0, -1}, {-1, -1}},
        new int[,] {{1, 0}, {0, 1}, {1, 1}},
        new int[,] {{-1, 0}, {0, 1}, {-1, 1}},
        new int[,] {{1, 0}, {0, -1}, {1, -1}},
    };

    /// <summary>
    /// Returns the first of the four 2x2 squares around pos whose other three cells all match the
    /// gem at pos, as four cells with pos last. The list is empty when no square matches or pos is
    /// empty.
    /// </summary>
    private void CheckSquareMatches(Vector2Int pos, out List<Vector2Int> matchList)
    {
        var state = Boot.Instance.GameStore.gemSimulationState;
        matchList = new List<Vector2Int>();

        var currentGem = state[pos.x, pos.y];

        if (currentGem == null) return;

        for (var i = 0; i < squareOffsets.Count; i++)
        {
            var offsets = squareOffsets[i];
            
            //Check the square is inside bound
            if (!IsInGrid(pos.x + offsets[0, 0], pos.y) || !IsInGrid(pos.x, pos.y + offsets[2, 1]))
            {
                continue;
            }
            
            // The bound check above tests x+dx and y+dy separately. That covers all three cells,
            // since each one uses one or both of those coordinates.
            var gem1 = state[pos.x + offsets[0, 0], pos.y + offsets[0, 1]];
            var gem2 = state[pos.x + offsets[1, 0], pos.y + offsets[1, 1]];
            var gem3 = state[pos.x + offsets[2, 0], pos.y + offsets[2, 1]];
            
            if (!DoesGemMatch(gem1, currentGem) || !DoesGemMatch(gem2, currentGem) || !DoesGemMatch(gem3, currentGem))
            {
                continue;
            }

            matchList.Add(new Vector2Int(pos.x + offsets[0, 0], pos.y + offsets[0, 1]));
            matchList.Add(new Vector2Int(pos.x + offsets[1, 0], pos.y + offsets[1, 1]));
            matchList.Add(new Vector2Int(pos.x + offsets[2, 0], pos.y + offsets[2, 1]));
            matchList.Add(new Vector2Int(pos.x, pos.y));

            return;
        }
    }

    #region Public

    /// <summary>
    /// The cast state stays on the stack when the ability needs a target, and that is what
    /// IsInTargetingState detects.
    /// </summary>
    public void CastAbility(AbilitySimulation ability)
    {
        stateMachine.PushState(new CastActionState(ability));
    }
    
    /// <summary>
    /// Like CastAbility: an item that needs a target leaves its state on top of the stack until a
    /// gem is selected or the cast is cancelled.
    /// </summary>
    public void UseItem(BattleItem item)
    {
        stateMachine.PushState(new ItemActionState(item));
    }

    /// <summary>
    /// Only the playable area counts. Stored rows at or above Height are outside the grid.
    /// </summary>
    public static bool IsInGrid(Vector2Int gridPos)
    {
        return gridPos.x >= 0 && gridPos.x < Boot.Instance.GameStore.BoardConfig.Width &&
               gridPos.y >= 0 && gridPos.y < Boot.Instance.GameStore.BoardConfig.Height;
    }

    public static bool IsInGrid(int x, int y)
    {
        return x >= 0 && x < Boot.Instance.GameStore.BoardConfig.Width &&
               y >= 0 && y < Boot.Instance.GameStore.BoardConfig.Height;
    }

    /// <summary>
    /// Cast and item states stay on top of the stack while they wait for a target. Every other
    /// state calls PopState before its OnEnter returns.
    /// </summary>
    public bool IsInTargetingState()
    {
        var currentStateType = stateMachine.GetCurrentState()?.GetType();
        return currentStateType == typeof(CastActionState) || currentStateType == typeof(ItemActionState);
    }

    /// <summary>
    /// The selection is raised before the targeting state is popped. Popping then runs that state's
    /// OnExit, which ends its Cast or UseItem block.
    /// </summary>
    public void SelectGem(Vector2Int gridPos)
    {
        gemSelected.Raise(gridPos);
        
        if (IsInTargetingState())
        {
            Boot.Instance.GameStore.FtueCollection.RemoveBoardTrigger();
            stateMachine.PopState();
        }
    }

    /// <summary>
    /// Does nothing unless a cast or item state is waiting for a target.
    /// </summary>
    public void CancelCast()
    {
        if (IsInTargetingState())
        {
            stateMachine.PopState();
        }
    }
    
    public void MadeMove()
    {
        OnMoveMade.Invoke();
    }

    public void NoMoreMoves()
    {
        OnNoMoreMoves.Invoke();
    }

    /// <summary>
    /// The board is interactable when nothing is running, when IdleState is on top, or while a
    /// target is being chosen.
    /// </summary>
    public bool IsInteractable()
    {
        return stateMachine.IsInteractable() || IsInTargetingState();
    }

    #endregion

    #region Turn Effect Counter

    /// <summary>
    /// Counts how many times each end-turn effect script reported itself during the current
    /// enemy-passive pass. It is cleared at the start of each pass.
    /// </summary>
    Dictionary<BaseEffectScriptable, int> TurnEffectCounterDictionary = new Dictionary<BaseEffectScriptable, int>();

    public void OnEndTurnEffectBegin()
    {
        TurnEffectCounterDictionary.Clear();
    }

    public void OnEndTurnEffectEnd()
    {
    }
    /// <summary>
    /// Example: two reports of the same script in one pass make TurnEffectCount return 2 for it.
    /// </summary>
    public void OnUpdateEndTurnEffect(BaseEffectScriptable script)
    {
        if (TurnEffectCounterDictionary.ContainsKey(script))
        {
            TurnEffectCounterDictionary[script] = TurnEffectCounterDictionary[script] + 1;
        }
        else
        {
            TurnEffectCounterDictionary.Add(script, 1);
        }
    }

    /// <summary>
    /// A script not reported in this pass returns 0.
    /// </summary>
    public int TurnEffectCount(BaseEffectScriptable script)
    {
        if (TurnEffectCounterDictionary.ContainsKey(script))
        {
            return TurnEffectCounterDictionary[script];
        }
        else
        {
            return 0;
        }
    }

    #endregion

    #region BoardActionState

    /// <summary>
    /// Base for every step of the board flow. The machine calls OnEnter right after pushing, so a
    /// state does its work and pushes follow-up states synchronously inside OnEnter. OnExit runs
    /// when the state is popped, and most states close their block there.
    /// </summary>
    public abstract class BoardActionState
    {
        public virtual void OnEnter(BoardActionStateMachine stateMachine, Board board)
        {
        }

        public virtual void OnExit(BoardActionStateMachine stateMachine)
        {
        }
    }

    /// <summary>
    /// Performs a player swap inside a Swap block, trying a combine before a match; either one
    /// resolves the board and plays out the turn. When neither applies, the gems stay where they
    /// were, a deadlock check runs, and the board goes back to idle.
    /// </summary>
    private class SwapActionState : BoardActionState
    {
        private readonly Vector2Int gridPos;
        private readonly Vector2Int swappedGridPos;

        public SwapActionState(Vector2Int gridPos, Vector2Int swappedGridPos)
        {
            this.gridPos = gridPos;
            this.swappedGridPos = swappedGridPos;
        }

        public override void OnEnter(BoardActionStateMachine stateMachine, Board board)
        {
            base.OnEnter(stateMachine, board);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
            {
                ActionType = BlockActionType.Swap
            });

            var shouldResolve = false;
            
            // Combine is tried first, so a pair that both combines and would match is combined.
            if (DoCheckCombine(gridPos, swappedGridPos, board, stateMachine))
            {
                shouldResolve = true;
            }
            else if (DoCheckMatch(gridPos, swappedGridPos, board, stateMachine))
            {
                shouldResolve = true;
            } 
            else
            {
                stateMachine.PushState(new CheckDeadlockState());
            }

            // Each push below runs to completion before the next, so this reads as the turn order:
            // resolve, then an enemy switch or the enemy passives, enemy turn, player passives,
            // deadlock check and idle.
            if (shouldResolve)
            {
                Boot.Instance.GameStore.FtueCollection.RemoveBoardTrigger();
                
                stateMachine.PushState(new ResolveActionState());
                
                if (board.IsEnemyDefeated)
                {
                    stateMachine.PushState(new SwitchEnemyState());
                }
                else if (!board.HasGameEnded)
                {                    
                    stateMachine.PushState(new EnemyPassiveActionState());
                    stateMachine.PushState(new EnemyTurnActionState());
                    stateMachine.PushState(new PlayerPassiveActionState());
                    stateMachine.PushState(new CheckDeadlockState());
                    stateMachine.PushState(new IdleState());
                }
            }
            else if (!board.HasGameEnded)
            {
                stateMachine.PushState(new IdleState());
            }

            // The nested states have popped themselves by now, so this pops the swap state. Its
            // OnExit then ends the Swap block after the whole turn.
            stateMachine.PopState();
        }
        
        /// <summary>
        /// When the two types combine, the gems are swapped and the combine effects are applied,
        /// inside a Combine block, through the gem now at gridPosB, which is the one that came from
        /// gridPosA. Both cells are then removed, since both gems are used up. An empty cell, a
        /// chained gem or an unswappable gem never combines.
        /// </summary>
        private static bool DoCheckCombine(Vector2Int gridPosA, Vector2Int gridPosB, Board board, BoardActionStateMachine stateMachine)
        {
            var state = Boot.Instance.GameStore.gemSimulationState;
            var gem1 = state[gridPosA.x, gridPosA.y];
            var gem2 = state[gridPosB.x, gridPosB.y];
            
            if (gem1 == null || gem2 == null) return false;
            if (gem1.ChainHealth > 0 || gem2.ChainHealth > 0) return false;
            if (!gem1.GemScript.IsSwappable || !gem2.GemScript.IsSwappable) return false;

            var combineResult = board.combineConfig.DoesCombine(gem1.GemScript, gem2.GemScript);

            // DoesCombine reports no combination as -1. Any other value is passed to
            // GetCombineEffects.
            if (combineResult != -1)
            {
                Dispatcher.Dispatch(
                    Boot.Instance.GameStore.gemSimulationState, 
                    new GemActionUpdatePosition
                    {
                        Id = gem2.Id,
                        Position = gridPosA
                    });
                
                Dispatcher.Dispatch(
                    Boot.Instance.GameStore.gemSimulationState, 
                    new GemActionUpdatePosition
                                    {
                    Id = gem1.Id,
                    Position = gridPosB
                    });
                
                Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
                {
                    ActionType = BlockActionType.Combine
                });
                
                Debug.LogFormat("Combining {0} with {1}", gridPosA, gridPosB);

                OnCombine(combineResult, gridPosB, board.combineConfig);

                Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
                {
                    ActionType = BlockActionType.Combine
                });
                
                var consumedPosition = new List<Vector2Int> { gridPosA, gridPosB };
                stateMachine.PushState(new RemoveGemActionState(consumedPosition, true));
                
                // Recorded so the resolve pass after the cascade rechecks both cells for matches.
                board.prevFrameSwappedPositions.Add(gridPosB);
                board.prevFrameSwappedPositions.Add(gridPosA);
                return true;
            }

            return false;
        }

        private static void OnCombine(int combineResult, Vector2Int combinePosition, CombineConfig combineConfig)
        {
            var onCombineEffects = combineConfig.GetCombineEffects(combineResult);
            Boot.Instance.GameStore.gemSimulationState[combinePosition.x, combinePosition.y]?.OnCombine(onCombineEffects, combinePosition);
        }

        /// <summary>
        /// Swaps the two gems and looks for matches through gridPosB and then gridPosA. If there
        /// are none, it swaps them back and reports false. On success the gems stay swapped, and
        /// MatchActionState removes the matched cells at once.
        /// </summary>
        private static bool DoCheckMatch(Vector2Int gridPosA, Vector2Int gridPosB, Board board, BoardActionStateMachine stateMachine)
        {
            var state = Boot.Instance.GameStore.gemSimulationState;
            var gem1 = state[gridPosA.x, gridPosA.y];
            var gem2 = state[gridPosB.x, gridPosB.y];
            
            if (gem1 == null || gem2 == null) return false;
            if (gem1.ChainHealth > 0 || gem2.ChainHealth > 0) return false;
            if (!gem1.GemScript.IsSwappable || !gem2.GemScript.IsSwappable) return false;

            Dispatcher.Dispatch(
                Boot.Instance.GameStore.gemSimulationState, 
                new GemActionUpdatePosition
                {
                    Id = gem2.Id,
                    Position = gridPosA
                });
            
            Dispatcher.Dispatch(
                Boot.Instance.GameStore.gemSimulationState, 
                new GemActionUpdatePosition
                {
                    Id = gem1.Id,
                    Position = gridPosB
                });
            
            Debug.LogFormat("Swapping {0} with {1}", gridPosA, gridPosB);
            // gridPosB is checked first, so when both cells find the same match it is keyed by
            // gridPosB.
            var matchListDictionary = board.GetMatches(new [] {gridPosB, gridPosA});

            // invalid swap, swap back to previous position
            if (matchListDictionary.Count == 0)
            {
                Dispatcher.Dispatch(
                    Boot.Instance.GameStore.gemSimulationState, 
                    new GemActionUpdatePosition
                    {
                        Id = gem1.Id,
                        Position = gridPosA
                    });
                
                Dispatcher.Dispatch(
                    Boot.Instance.GameStore.gemSimulationState, 
                    new GemActionUpdatePosition
                    {
                        Id = gem2.Id,
                        Position = gridPosB
                    });
                return false;
            }
            
            stateMachine.PushState(new MatchActionState(matchListDictionary));
                
            board.prevFrameSwappedPositions.Add(gridPosB);
            board.prevFrameSwappedPositions.Add(gridPosA);
            return true;
        }

        public override void OnExit(BoardActionStateMachine stateMachine)
        {
            base.OnExit(stateMachine);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
            {
                ActionType = BlockActionType.Swap
            });
        }
    }

    /// <summary>
    /// Removes every matched cell, plus the neighbours the match damaged below zero. Then it runs
    /// OnMatch for each match, ordered by the key gem's MatchPriority from low to high.
    /// </summary>
    private class MatchActionState : BoardActionState
    {
        private readonly IReadOnlyDictionary<Vector2Int, List<Vector2Int>> matchListDictionary;

        public MatchActionState(IReadOnlyDictionary<Vector2Int, List<Vector2Int>> matchListDictionary)
        {
            this.matchListDictionary = matchListDictionary;
        }

        public override void OnEnter(BoardActionStateMachine stateMachine, Board board)
        {
            base.OnEnter(stateMachine, board);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
            {
                ActionType = BlockActionType.Match
            });

            // Cells shared by overlapping matches are removed once.
            var removedGridPos = matchListDictionary.Values.SelectMany(x => x).Distinct().ToList();
            // Gem references are captured before the removal below, because the cells are empty
            // afterwards and OnMatch still needs the gems.
            var matchedGems = matchListDictionary.Select(entry =>
                {
                    var matchGem = Boot.Instance.GameStore.gemSimulationState[entry.Key.x, entry.Key.y];
                    var matchList = entry.Value
                        .Select(position => Boot.Instance.GameStore.gemSimulationState[position.x, position.y])
                        .ToList();
                    matchList.RemoveAll(matchedGem => matchedGem == null);
                    return new KeyValuePair<IGemSimulation, List<IGemSimulation>>(matchGem, matchList);
                })
                .ToList();

            // The neighbours of the matched cells are damaged here, and those below zero join the
            // removal list. Matched cells that sit next to each other count as neighbours too.
            var surroundingGems = RemovedSurroundingGems(GetSurroundingGems(removedGridPos), removedGridPos);
            removedGridPos.AddRange(surroundingGems);
            
            // With isInBlock false, the removal runs inside this state's Match block instead of a
            // block of its own.
            stateMachine.PushState(new RemoveGemActionState(removedGridPos, false));

            // Sorting by MatchPriority sets the order in which OnMatch effects fire when one swap
            // produces several matches.
            matchedGems.Sort((gemPairA, gemPairB) => gemPairA.Key.MatchPriority.CompareTo(gemPairB.Key.MatchPriority));

            foreach (var entry in matchedGems)
            {
                OnMatch(entry.Value, entry.Key, GameStore.PlayerLevel);
            }

            stateMachine.PopState();
        }

        /// <summary>
        /// Passes the non-null matched gems and the key gem's position to the key gem. A null key
        /// gem only logs a warning.
        /// </summary>
        private static void OnMatch(IList<IGemSimulation> matchList, IGemSimulation matchGem, int playerLevel)
        {
            if (matchGem != null)
            {
                matchGem.OnMatch(matchList, matchGem.Position, playerLevel);
                return;
            }

            Debug.LogWarning("Gem should not be null on match");
        }

        public override void OnExit(BoardActionStateMachine stateMachine)
        {
            base.OnExit(stateMachine);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
            {
                ActionType = BlockActionType.Match
            });
        }
    }

    /// <summary>
    /// Drains the pending queues in a loop inside one Resolve block: creations first, then moves,
    /// then removals. It pushes a match for anything those produce. Matches, cascades and refills
    /// fill the queues again, so the loop ends only when a step leaves nothing created, moved or
    /// removed. It then raises OnMoveMade.
    /// </summary>
    private class ResolveActionState : BoardActionState
    {
        public override void OnEnter(BoardActionStateMachine stateMachine, Board board)
        {
            base.OnEnter(stateMachine, board);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
            {
                ActionType = BlockActionType.Resolve
            });

            while (!board.CheckTurnEndCondition())
            {
                // Queued creations are created right away and then checked for matches at their
                // cells.
                if (board.prevFrameCreatedGem.Count > 0)
                {
                    // Copied because the shared queue is cleared below while the positions are
                    // still needed for matching.
                    var copyCreatedGems = new List<Tuple<GemScriptableObject, int, Vector2Int, GemCreationDirection>>(board.prevFrameCreatedGem);
                    stateMachine.PushState(new CreateGemActionState(copyCreatedGems));

                    board.prevFrameCreatedGem.Clear();
                    
                    var gridPositions = copyCreatedGems.Select(gem => gem.Item3);
                    var matchListDictionary = board.GetMatches(gridPositions);
                    
                    if (matchListDictionary.Count > 0)
                    {
                        stateMachine.PushState(new MatchActionState(matchListDictionary));
                    }
                }
                else if (board.prevFrameMovedPositions.Count > 0)
                {
                    // Cells moved by a shuffle or an immediate creation are checked for matches.
                    // The set is emptied first, so cells moved by the matches found here are
                    // collected again for the next step.
                    var copyMovedPositions = new List<Vector2Int>(board.prevFrameMovedPositions);

                    board.prevFrameMovedPositions.Clear();

                    var matchListDictionary = board.GetMatches(copyMovedPositions);
                    
                    if (matchListDictionary.Count > 0)
                    {
                        stateMachine.PushState(new MatchActionState(matchListDictionary));
                    }
                }
                else if (board.prevFrameRemovedPositions.Count > 0)
                {
                    // Only removed cells that are still empty count toward the shifted cells
                    // below; a cell already filled again drops out. The set is cleared before the
                    // cascade, so removals caused by matches during the refill are collected again
                    // for the next step.
                    var boardState = Boot.Instance.GameStore.gemSimulationState;
                    var copyRemovedPositions = board.prevFrameRemovedPositions
                        .Where(position => boardState[position.x, position.y] == null).ToList();
                    
                    board.prevFrameRemovedPositions.Clear();
                
                    // The cascade moves gems down and then runs GenerateGemActionState to refill
                    // before the matches below are searched.
                    stateMachine.PushState(new CascadeActionState(copyRemovedPositions));
                
                    // Every cell from the lowest hole up in each affected column may now hold a
                    // different gem. All of those cells, together with any swap or combine cells,
                    // are notified and rechecked.
                    var shiftedPositions = FindShiftedPositions(copyRemovedPositions, board.Height);
                    board.prevFrameSwappedPositions.UnionWith(shiftedPositions);
                    
                    shiftedPositions = board.prevFrameSwappedPositions.ToList();
                    board.prevFrameSwappedPositions.Clear();
                
                    TriggerChangedPosition(shiftedPositions);
                    
                    var matchListDictionary = board.GetMatches(shiftedPositions);
                    if (matchListDictionary.Count > 0)
                    {
                        stateMachine.PushState(new MatchActionState(matchListDictionary));
                    }
                }
            }

            board.MadeMove();
            stateMachine.PopState();
        }
        
        public override void OnExit(BoardActionStateMachine stateMachine)
        {
            base.OnExit(stateMachine);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
            {
                ActionType = BlockActionType.Resolve
            });
        }
    }

    /// <summary>
    /// Applies gravity toward row 0 in every column that has an empty cell, over all stored rows,
    /// and then pushes GenerateGemActionState to fill whatever is left. The holes are recomputed
    /// from the board here.
    /// </summary>
    private class CascadeActionState : BoardActionState
    {
        public CascadeActionState(IEnumerable<Vector2Int> removedGridPos)
        {
        }

        public override void OnEnter(BoardActionStateMachine stateMachine, Board board)
        {
            base.OnEnter(stateMachine, board);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
            {
                ActionType = BlockActionType.Cascade
            });
            
            var boardState = Boot.Instance.GameStore.gemSimulationState;
            
            var colDict = board.FindHoles().ToLookup(pos => pos.x);
            
            // Apply cascade gravity 
            foreach (var pair in colDict)
            {
                // Gems below the lowest hole already rest on something and are left alone.
                var minHole = pair.Min(gridPos => gridPos.y);

                for (var row = minHole; row < board.boardConfig.TotalHeight; row++)
                {
                    var currentPos = new Vector2Int(pair.Key, row);
                    var currentGem = boardState[currentPos.x, currentPos.y];
                            
                    if (currentGem == null) continue;

                    // Immovable gems in the playable rows hold their place. Gems in the rows at or
                    // above Height fall regardless.
                    if (currentGem.IsMovable || row >= board.boardConfig.Height)
                    {
                        // The shift is the number of holes between minHole and this row. Example:
                        // with holes at rows 1 and 3, gems at rows 2, 4 and 5 move to rows 1, 2
                        // and 3.
                        var belowHoleCount = pair.Count(holePosition => row > holePosition.y && holePosition.y >= minHole);
                        var targetPos = new Vector2Int(currentPos.x, currentPos.y - belowHoleCount);

                        Dispatcher.Dispatch(
                            Boot.Instance.GameStore.gemSimulationState,
                            new GemActionUpdatePosition
                            {
                                Id = currentGem.Id,
                                Position = targetPos,
                                IsLeavingHole = true
                            });
                    }
                    else
                    {
                        // An immovable gem blocks the cascade; continue from the next hole above it
                        var checkRow = pair.Where(gridPos => gridPos.y > row).Select(pos => pos.y).ToList();
                        
                        // Holes below an immovable gem cannot be filled through it. The scan
                        // restarts at the next hole above it, and only holes from there up are
                        // counted for the gems beyond. With no hole above it, the column is done.
                        if (checkRow.Any())
                        {
                            minHole = checkRow.Min();
                            // The loop's increment brings row back to minHole.
                            row = minHole - 1;
                        }
                        else
                        {
                            row = board.boardConfig.TotalHeight;
                        }
                    }
                }
            }

            // Popping before the push ends the Cascade block before refilling starts, so the
            // Generate block is not nested inside it.
            stateMachine.PopState();
            stateMachine.PushState(new GenerateGemActionState());
        }

        public override void OnExit(BoardActionStateMachine stateMachine)
        {
            base.OnExit(stateMachine);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
            {
                ActionType = BlockActionType.Cascade
            });
        }
    }

    /// <summary>
    /// Fills each empty stored cell whose column has no immovable gem in a higher row with a random
    /// type chosen to avoid an instant match. It creates them all at once and then matches any that
    /// still line up.
    /// </summary>
    private class GenerateGemActionState : BoardActionState
    {
        public override void OnEnter(BoardActionStateMachine stateMachine, Board board)
        {
            base.OnEnter(stateMachine, board);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
            {
                ActionType = BlockActionType.Generate
            });
            
            var boardState = Boot.Instance.GameStore.gemSimulationState;
            var boardConfig = board.boardConfig;
            var playerLevel = GameStore.PlayerLevel;
            var holeGems = new List<Tuple<GemScriptableObject, int, Vector2Int, GemCreationDirection>>();

            // Apply generating new gem
            for (var col = 0; col < boardConfig.Width; col++)
            {
                for (var row = 0; row < boardConfig.TotalHeight; row++)
                {
                    if (boardState[col, row] == null) 
                    {
                        // Checks every higher row in the column; an immovable gem there leaves
                        // this cell empty.
                        var hasFillableGemBelow = true;
                        for (var i = row + 1; i < boardConfig.TotalHeight; i++)
                        {
                            var gemBellow = boardState[col, i];
                            if (gemBellow != null && !gemBellow.IsMovable)
                            {
                                hasFillableGemBelow = false;
                                break;
                            }
                        }

                        if (hasFillableGemBelow)
                        {
                            IGemSimulation rightGem = null;
                            IGemSimulation rightRightGem = null;
                            IGemSimulation leftGem = null;
                            IGemSimulation leftLeftGem = null;
                            IGemSimulation topGem = null;
                            IGemSimulation topTopGem = null;
                            IGemSimulation downGem = null;
                            IGemSimulation downDownGem = null;

                            // Neighbour pairs are read only where both cells exist: rows row-1 and
                            // row-2 when row is at least 2, rows row+1 and row+2 when both are
                            // under Height, and likewise two columns on each side.
                            if (row >= 2)
                            {
                                topGem = boardState[col, row - 1];
                                topTopGem = boardState[col, row - 2];                            
                            }

                            if (row + 2 < boardConfig.Height)
                            {
                                downGem = boardState[col, row + 1];
                                downDownGem = boardState[col, row + 2];
                            }

                            if (col >= 2)
                            {
                                leftGem = boardState[col - 1, row];
                                leftLeftGem = boardState[col - 2, row];
                            }

                            if (col + 2 < boardConfig.Width)
                            {
                                rightGem = boardState[col + 1, row];
                                rightRightGem = boardState[col + 2, row];
                            }
                            
                            // Example with five gem types: the first pick leaves four untried
                            // candidates. Each reroll draws from the untried list and removes its
                            // pick, so after at most four rerolls the last pick is used even if it
                            // would still match.
                            var index = UnityEngine.Random.Range(0, boardConfig.Gems.Count);
                            var randomGem = boardConfig.Gems[index];                            
                            var possibleGems = new List<GemScriptableObject>(boardConfig.Gems);
                            possibleGems.Remove(randomGem);
                            
                            // The line checks look for a like pair next to the cell on one side,
                            // and the last check looks for a square. Gems chosen earlier in this
                            // pass are not on the board yet, so these checks do not see them.
                            while ((DoesGemMatch(randomGem, rightGem) && DoesGemMatch(rightGem, rightRightGem) || 
                                    DoesGemMatch(randomGem, leftGem) && DoesGemMatch(leftGem, leftLeftGem) ||
                                    DoesGemMatch(randomGem, topGem) && DoesGemMatch(randomGem, topTopGem) ||
                                    DoesGemMatch(randomGem, downGem) && DoesGemMatch(randomGem, downDownGem) ||
                                    WouldFormSquare(randomGem, new Vector2Int(col, row))) && possibleGems.Count > 0)
                            {
                                // The picked gem would form a match; pick another one that was not tried yet
                                index = UnityEngine.Random.Range(0, possibleGems.Count);
                                randomGem = possibleGems[index];
                                possibleGems.Remove(randomGem);
                            }

                            var pos = new Vector2Int(col, row);
                            holeGems.Add(Tuple.Create(randomGem, playerLevel, pos, GemCreationDirection.NoDirection));
                        }
                    }
                }
            }

            // Creation happens after the loop, so cells chosen in this pass do not affect one
            // another. The match check below catches any line they form.
            stateMachine.PushState(new CreateGemActionState(holeGems));
            // Match the new gem created
            var gemPositions = holeGems.Select(gem => gem.Item3);
            var matchListDictionary = board.GetMatches(gemPositions);
                    
            if (matchListDictionary.Count > 0)
            {
                stateMachine.PushState(new MatchActionState(matchListDictionary));
            }
            
            // Pops the Generate state once its nested create and match states have finished.
            stateMachine.PopState();
        }
        
        public override void OnExit(BoardActionStateMachine stateMachine)
        {
            base.OnExit(stateMachine);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
            {
                ActionType = BlockActionType.Generate
            });
        }
    }

    /// <summary>
    /// Dispatches one GemActionCreate for each entry, each with a fresh GUID string as its id,
    /// inside a Generate block.
    /// </summary>
    private class CreateGemActionState : BoardActionState
    {
        private readonly IEnumerable<Tuple<GemScriptableObject, int, Vector2Int, GemCreationDirection>> createdGems;

        public CreateGemActionState(IEnumerable<Tuple<GemScriptableObject, int, Vector2Int, GemCreationDirection>> createdGems)
        {
            this.createdGems = createdGems;
        }

        public override void OnEnter(BoardActionStateMachine stateMachine, Board board)
        {
            base.OnEnter(stateMachine, board);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
            {
                ActionType = BlockActionType.Generate
            });
            
            foreach (var createdGem in createdGems)
            {
                Dispatcher.Dispatch(
                    Boot.Instance.GameStore.gemSimulationState,
                    new GemActionCreate
                    {
                        Id = Guid.NewGuid().ToString(),
                        GemScript = createdGem.Item1.Guid,
                        Level = createdGem.Item2,
                        Position = createdGem.Item3,
                        CreationDirection = createdGem.Item4
                    });
            }
            
            stateMachine.PopState();
        }
        
        public override void OnExit(BoardActionStateMachine stateMachine)
        {
            base.OnExit(stateMachine);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
            {
                ActionType = BlockActionType.Generate
            });
        }
    }

    /// <summary>
    /// Fills the whole stored grid at level 1 inside an InitBoard block, then pops itself and runs
    /// a resolve pass followed by IdleState.
    /// </summary>
    private class InitBoardActionState : BoardActionState
    {
        public override void OnEnter(BoardActionStateMachine stateMachine, Board board)
        {
            base.OnEnter(stateMachine, board);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
            {
                ActionType = BlockActionType.InitBoard
            });
            
            GenerateBoard(board, board.UseInitialBoard);
            
            stateMachine.PopState();
            
            stateMachine.PushState(new ResolveActionState());
            stateMachine.PushState(new IdleState());
        }

        /// <summary>
        /// Goes column by column, each from row 0 up, and dispatches each gem at once, so the two
        /// cells to the left and the two lower rows are already filled when a cell is chosen. With
        /// useInitialBoard, cells covered by the layout take its gem. A null layout entry, or any
        /// other cell, gets a random type, rerolled until it forms no line of three with those
        /// neighbours and no square.
        /// </summary>
        private static void GenerateBoard(Board board, bool useInitialBoard = false)
        {
            var boardState = Boot.Instance.GameStore.gemSimulationState;
            var boardConfig = board.boardConfig;

            for (var col = 0; col < boardConfig.Width; col++)
            {
                for (var row = 0; row < boardConfig.TotalHeight; row++)
                {
                    GemScriptableObject gemScript = null;

                    // The layout may be smaller than the board; cells outside it get random gems.
                    if (useInitialBoard && col < boardConfig.InitialBoard.GetLength(0) && row < boardConfig.InitialBoard.GetLength(1))
                    {
                        gemScript = boardConfig.InitialBoard[col, row];
                    }
                    
                    if (gemScript == null)
                    {
                        var index = UnityEngine.Random.Range(0, boardConfig.Gems.Count);
                        gemScript = boardConfig.Gems[index];                        
                        
                        IGemSimulation topGem = null;
                        IGemSimulation topTopGem = null;
                        IGemSimulation leftGem = null;
                        IGemSimulation leftLeftGem = null;

                        if (row >= 2)
                        {
                            topGem = boardState[col, row - 1];
                            topTopGem = boardState[col, row - 2];
                        }

                        if (col >= 2)
                        {
                            leftGem = boardState[col - 1, row];
                            leftLeftGem = boardState[col - 2, row];
                        }

                        // Layout gems are not checked against their neighbours; only random picks
                        // are rerolled.
                        while (DoesGemMatch(gemScript, topGem) && DoesGemMatch(topGem, topTopGem) || 
                               DoesGemMatch(gemScript, leftGem) && DoesGemMatch(leftGem, leftLeftGem) ||
                               WouldFormSquare(gemScript, new Vector2Int(col, row)))
                        {
                            index = UnityEngine.Random.Range(0, boardConfig.Gems.Count);
                            gemScript = boardConfig.Gems[index];
                        }
                    }
                    
                    if (gemScript != null)
                    {
                        Dispatcher.Dispatch(
                            Boot.Instance.GameStore.gemSimulationState,
                            new GemActionCreate
                            {
                                Id = Guid.NewGuid().ToString(),
                                GemScript = gemScript.Guid,
                                Level = 1,
                                Position = new Vector2Int(col, row)
                            });
                    }
                }
            }
        }
        
        public override void OnExit(BoardActionStateMachine stateMachine)
        {
            base.OnExit(stateMachine);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
            {
                ActionType = BlockActionType.InitBoard
            });
        }
    }

    /// <summary>
    /// Runs the enemy passive effect of every playable gem in random order, inside a freshly reset
    /// turn-effect count. It then pops itself and resolves whatever the effects queued.
    /// </summary>
    private class EnemyPassiveActionState : BoardActionState
    {
        private readonly List<IGemSimulation> gemUpdateList = new List<IGemSimulation>();

        public override void OnEnter(BoardActionStateMachine stateMachine, Board board)
        {
            base.OnEnter(stateMachine, board);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
            {
                ActionType = BlockActionType.EnemyPassive
            });
            
            var boardState = Boot.Instance.GameStore.gemSimulationState;
            
            for (var i = 0; i < board.boardConfig.Width; i++)
            {
                for (var j = 0; j < board.boardConfig.Height; j++)
                {
                    // UnityEngine.Random.Range with ints excludes the maximum, so each cell after
                    // the first is inserted before an existing entry, giving a shuffled order.
                    // Empty cells are inserted too and skipped when the list is run.
                    gemUpdateList.Insert(UnityEngine.Random.Range(0, gemUpdateList.Count), boardState[i, j]);
                }
            }
            
            // The counter is reset, so TurnEffectCount reflects only this pass.
            board.OnEndTurnEffectBegin();
            for (var i = 0; i < gemUpdateList.Count; i++)
            {
                gemUpdateList[i]?.EnemyPassiveEffects();
            }
            board.OnEndTurnEffectEnd();

            stateMachine.PopState();
            stateMachine.PushState(new ResolveActionState());
        }
        
        public override void OnExit(BoardActionStateMachine stateMachine)
        {
            base.OnExit(stateMachine);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
            {
                ActionType = BlockActionType.EnemyPassive
            });
        }
    }

    /// <summary>
    /// Advances the turn count, runs each playable gem's player passive effect in random order, and
    /// resolves the results. Only then does it report the new turn count.
    /// </summary>
    private class PlayerPassiveActionState : BoardActionState
    {
        private readonly List<IGemSimulation> gemUpdateList = new List<IGemSimulation>();

        public override void OnEnter(BoardActionStateMachine stateMachine, Board board)
        {
            base.OnEnter(stateMachine, board);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
            {
                ActionType = BlockActionType.PlayerPassive
            });

            // Incremented before the effects run, so TotalTurns already holds the new value while
            // they run.
            board.totalTurns++;
            
            var boardState = Boot.Instance.GameStore.gemSimulationState;
            
            for (var i = 0; i < board.boardConfig.Width; i++)
            {
                for (var j = 0; j < board.boardConfig.Height; j++)
                {
                    gemUpdateList.Insert(UnityEngine.Random.Range(0, gemUpdateList.Count), boardState[i, j]);
                }
            }
            for (var i = 0; i < gemUpdateList.Count; i++)
            {
                gemUpdateList[i]?.PlayerPassiveEffects();
            }
            stateMachine.PopState();
            stateMachine.PushState(new ResolveActionState());

            // Invoked after the resolve pass pushed above has run, so listeners are notified once
            // the passive effects have settled.
            board.OnTotalTurnsChanged.Invoke(board.totalTurns);
        }
        
        public override void OnExit(BoardActionStateMachine stateMachine)
        {
            base.OnExit(stateMachine);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
            {
                ActionType = BlockActionType.PlayerPassive
            });
        }
    }

    /// <summary>
    /// Raises OnEnemyTurn. When the store finds a new gem to explain, it highlights that gem with a
    /// tooltip and, for an ability hint, advances the FTUE ability progress.
    /// </summary>
    private class EnemyTurnActionState : BoardActionState
    {
        public override void OnEnter(BoardActionStateMachine stateMachine, Board board)
        {
            base.OnEnter(stateMachine, board);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
            {
                ActionType = BlockActionType.EnemyTurn
            });
            
            board.OnEnemyTurn.Invoke();

            if (Boot.Instance.GameStore.FindNewGemToTriggerToolTip(true, out var gemPositions, out var hintAbility, out var gemId))
            {
                Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BoardHintHighlightGemWithToolTip
                {
                    GemPositions = gemPositions,
                    GemId = gemId
                });

                if (hintAbility)
                {
                    Boot.Instance.GameStore.FtueCollection.UpdateFtueAbilityProgress(hintAbility);
                }
            }
            
            stateMachine.PopState();
        }
        
        public override void OnExit(BoardActionStateMachine stateMachine)
        {
            base.OnExit(stateMachine);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
            {
                ActionType = BlockActionType.EnemyTurn
            });
        }
    }

    /// <summary>
    /// Starts using a battle item, or cancels it if the item is already casting. An item that needs
    /// a target leaves this state on the stack, which makes the board a targeting state until
    /// SelectGem or CancelCast pops it.
    /// </summary>
    private class ItemActionState : BoardActionState
    {
        private readonly BattleItem item;

        public ItemActionState(BattleItem item)
        {
            this.item = item;
        }

        public override void OnEnter(BoardActionStateMachine stateMachine, Board board)
        {
            base.OnEnter(stateMachine, board);

            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
            {
                ActionType = BlockActionType.UseItem
            });
            
            if (item.IsCasting)
            {
                item.CancelCast();
                stateMachine.PopState();
                stateMachine.PushState(new IdleState());
                return;
            }

            Dispatcher.Dispatch(
                Boot.Instance.GameStore.itemSimulationState,
                new ItemUseAction
                {
                    ItemId = item.ItemId,
                    SourcePlayerId = item.SourcePlayer == null ? string.Empty : item.SourcePlayer.PlayerEntityId,
                    TargetPlayerId = item.TargetPlayer == null ? string.Empty : item.TargetPlayer.PlayerEntityId
                });

            item.Cast();

            if (!item.DoesEffectRequireTarget(out _))
            {
                stateMachine.PopState(); 
                stateMachine.PushState(new IdleState());
            }
        }
        
        public override void OnExit(BoardActionStateMachine stateMachine)
        {
            base.OnExit(stateMachine);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
            {
                ActionType = BlockActionType.UseItem
            });
        }
    }

    /// <summary>
    /// Same flow as ItemActionState, for abilities. Casting an ability that is already casting
    /// cancels it, and an ability that needs a target keeps this state on top until a gem is
    /// selected or the cast is cancelled.
    /// </summary>
    private class CastActionState : BoardActionState
    {
        private readonly AbilitySimulation ability;

        public CastActionState(AbilitySimulation ability)
        {
            this.ability = ability;
        }

        public override void OnEnter(BoardActionStateMachine stateMachine, Board board)
        {
            base.OnEnter(stateMachine, board);

            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
            {
                ActionType = BlockActionType.Cast
            });
            
            if (ability.IsCasting)
            {
                Dispatcher.Dispatch(
                    Boot.Instance.GameStore.abilitySimulationState,
                    new AbilityActionCancelCast
                    {
                        Id = ability.Guid
                    });
                stateMachine.PopState();
                stateMachine.PushState(new IdleState());
                return;
            }
            
            Dispatcher.Dispatch(
                Boot.Instance.GameStore.abilitySimulationState,
                new AbilityActionCast
                {
                    Id = ability.Guid
                });

            if (!ability.DoesEffectRequireTarget(out _))
            {
                stateMachine.PopState(); 
                stateMachine.PushState(new IdleState());
            }
        }
        
        public override void OnExit(BoardActionStateMachine stateMachine)
        {
            base.OnExit(stateMachine);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
            {
                ActionType = BlockActionType.Cast
            });
        }
    }

    /// <summary>
    /// Activates the gem at the cell and disables it afterwards, then resolves and plays out the
    /// turn like a swap. This state has no OnExit of its own, and it opens and closes a Resolve
    /// block in OnEnter around the whole sequence.
    /// </summary>
    private class ActivateGemActionState : BoardActionState
    {
        private readonly Vector2Int activateGridPos;

        public ActivateGemActionState(Vector2Int activateGridPos)
        {
            this.activateGridPos = activateGridPos;
        }

        public override void OnEnter(BoardActionStateMachine stateMachine, Board board)
        {
            base.OnEnter(stateMachine, board);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
            {
                ActionType = BlockActionType.Resolve
            });
            
            var boardState = Boot.Instance.GameStore.gemSimulationState;

            // An empty cell is not activated, but the turn still passes.
            if (boardState[activateGridPos.x, activateGridPos.y] != null)
            {
                Dispatcher.Dispatch(
                    Boot.Instance.GameStore.gemSimulationState, 
                    new GemActionActivated
                    {
                        Id = boardState[activateGridPos.x, activateGridPos.y].Id,
                        DisableAfterActivation = true,
                    });
            }
            stateMachine.PushState(new ResolveActionState());

            if (board.IsEnemyDefeated)
            {
                stateMachine.PushState(new SwitchEnemyState());
            }
            else if (!board.HasGameEnded)
            {
                stateMachine.PushState(new EnemyPassiveActionState());
                stateMachine.PushState(new EnemyTurnActionState());
                stateMachine.PushState(new PlayerPassiveActionState());
                stateMachine.PushState(new CheckDeadlockState());
                stateMachine.PushState(new IdleState());
            }

            stateMachine.PopState();
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
            {
                ActionType = BlockActionType.Resolve
            });
        }
    }

    /// <summary>
    /// Removes each gem at the given cells and adds all the cells, empty ones included, to the
    /// removed set that the next resolve pass cascades. isInBlock wraps the work in a Remove block.
    /// MatchActionState turns it off because its removal already runs inside the Match block.
    /// </summary>
    private class RemoveGemActionState : BoardActionState
    {
        private readonly IEnumerable<Vector2Int> removedGridPos;
        private readonly bool isInBlock;

        public RemoveGemActionState(IEnumerable<Vector2Int> removedGridPos, bool isInBlock)
        {
            this.removedGridPos = removedGridPos;
            this.isInBlock = isInBlock;
        }

        public override void OnEnter(BoardActionStateMachine stateMachine, Board board)
        {
            base.OnEnter(stateMachine, board);

            if (isInBlock)
            {
                Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
                {
                    ActionType = BlockActionType.Remove
                });
            }

            var gemSimulationState = Boot.Instance.GameStore.gemSimulationState;

            foreach (var gridPos in removedGridPos)
            {
                var gem = gemSimulationState[gridPos.x, gridPos.y];
                
                if (gem != null)
                {
                    Dispatcher.Dispatch(
                        Boot.Instance.GameStore.gemSimulationState, 
                        new GemActionRemove
                        {
                            Id = gem.Id,
                            Position = gridPos
                        });
                }
            }

            // Recorded after the removals, so ResolveActionState sees these cells on its next step
            // and filters out any that are filled again.
            board.prevFrameRemovedPositions.UnionWith(removedGridPos);
            
            stateMachine.PopState();
        }
        
        public override void OnExit(BoardActionStateMachine stateMachine)
        {
            base.OnExit(stateMachine);
            if (isInBlock)
            {
                Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
                {
                    ActionType = BlockActionType.Remove
                });
            }
        }
    }

    /// <summary>
    /// Looks for any playable cell and in-grid four-way neighbour that would combine or match after
    /// a swap; the first hit ends the check. If none is found, ShuffleBoardState runs before this
    /// state pops.
    /// </summary>
    private class CheckDeadlockState : BoardActionState
    {
        private static readonly List<Vector2Int> swapOffset = new List<Vector2Int>
        {
            new Vector2Int(-1, 0),
            new Vector2Int(1, 0),
            new Vector2Int(0, -1),
            new Vector2Int(0, 1),
        };
        
        public override void OnEnter(BoardActionStateMachine stateMachine, Board board)
        {
            base.OnEnter(stateMachine, board);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
            {
                ActionType = BlockActionType.CheckDeadlock
            });

            var boardConfig = board.boardConfig;
            var gridPosA = new Vector2Int();
            var gridPosB = new Vector2Int();
            
            for (var row = 0; row < boardConfig.Height; row++)
            {
                for (var col = 0; col < boardConfig.Width; col++)
                {
                    gridPosA.x = col;
                    gridPosA.y = row;

                    // Each pair is tested from both of its cells.
                    for (var offsetIndex = 0; offsetIndex < swapOffset.Count; offsetIndex++)
                    {
                        gridPosB.x = col + swapOffset[offsetIndex].x;
                        gridPosB.y = row + swapOffset[offsetIndex].y;

                        if (gridPosB.x < 0 || gridPosB.x >= boardConfig.Width || 
                            gridPosB.y < 0 || gridPosB.y >= boardConfig.Height ||
                            (!DoCheckCombine(gridPosA, gridPosB, board) && !DoCheckMatch(gridPosA, gridPosB, board)))
                            continue;

                        stateMachine.PopState();
                        return;
                    }
                }
            }

            // The shuffle runs to completion, including its own nested deadlock check, before this
            // state pops.
            stateMachine.PushState(new ShuffleBoardState());
            stateMachine.PopState();
        }
        
        /// <summary>
        /// Same checks as SwapActionState.DoCheckCombine, without swapping or applying anything.
        /// </summary>
        private static bool DoCheckCombine(Vector2Int gridPosA, Vector2Int gridPosB, Board board)
        {
            var boardState = Boot.Instance.GameStore.gemSimulationState;
            var gem1 = boardState[gridPosA.x, gridPosA.y];
            var gem2 = boardState[gridPosB.x, gridPosB.y];
            
            if (gem1 == null || gem2 == null) return false;
            if (gem1.ChainHealth > 0 || gem2.ChainHealth > 0) return false;
            if (!gem1.GemScript.IsSwappable || !gem2.GemScript.IsSwappable) return false;

            var combineResult = board.combineConfig.DoesCombine(gem1.GemScript, gem2.GemScript);

            return combineResult != -1;
        }

        /// <summary>
        /// Trial swap: the gems are swapped, searched for matches through gridPosB and gridPosA,
        /// and swapped back, so each gem ends at its starting cell.
        /// </summary>
        private static bool DoCheckMatch(Vector2Int gridPosA, Vector2Int gridPosB, Board board)
        {
            var boardState = Boot.Instance.GameStore.gemSimulationState;
            var gem1 = boardState[gridPosA.x, gridPosA.y];
            var gem2 = boardState[gridPosB.x, gridPosB.y];
            
            if (gem1 == null || gem2 == null) return false;
            if (gem1.ChainHealth > 0 || gem2.ChainHealth > 0) return false;
            if (!gem1.GemScript.IsSwappable || !gem2.GemScript.IsSwappable) return false;

            Dispatcher.Dispatch(
                Boot.Instance.GameStore.gemSimulationState, 
                new GemActionUpdatePosition
                {
                    Id = gem2.Id,
                    Position = gridPosA
                });
            
            Dispatcher.Dispatch(
                Boot.Instance.GameStore.gemSimulationState, 
                new GemActionUpdatePosition
                {
                    Id = gem1.Id,
                    Position = gridPosB
                });
            
            var matchListDictionary = board.GetMatches(new [] {gridPosB, gridPosA});

            Dispatcher.Dispatch(
                Boot.Instance.GameStore.gemSimulationState, 
                new GemActionUpdatePosition
                {
                    Id = gem1.Id,
                    Position = gridPosA
                });
            
            Dispatcher.Dispatch(
                Boot.Instance.GameStore.gemSimulationState, 
                new GemActionUpdatePosition
                {
                    Id = gem2.Id,
                    Position = gridPosB
                });
            return matchListDictionary.Count > 0;
        }
        
        public override void OnExit(BoardActionStateMachine stateMachine)
        {
            base.OnExit(stateMachine);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
            {
                ActionType = BlockActionType.CheckDeadlock
            });
       }
    }

    /// <summary>
    /// Rebuilds a playable board when no move exists. It collects the shuffleable gems, candidate
    /// slot groups where a line or square could form, and the gem types with at least three
    /// matching gems. It then plants one near-complete match of a random type, swaps the remaining
    /// gems at random, and resolves and rechecks for deadlock. With no slot group or no such type,
    /// it reports no more moves.
    /// </summary>
    private class ShuffleBoardState : BoardActionState
    {
        /// <summary>
        /// Gem types whose possible-match list holds at least three cells, built from
        /// possibleGemMatches in OnEnter.
        /// </summary>
        private Dictionary<GemScriptableObject, List<Vector2Int>> gemMatchDictionary;
        /// <summary>
        /// Each entry is a horizontal or vertical base of three cells, followed by up to three
        /// cells next to it.
        /// </summary>
        private readonly List<List<Vector2Int>> possibleMatch3Slots = new List<List<Vector2Int>>();
        /// <summary>
        /// Each entry is a 2x2 base of four cells, followed by up to four cells extending it.
        /// </summary>
        private readonly List<List<Vector2Int>> possibleMatch4Slots = new List<List<Vector2Int>>();
        /// <summary>
        /// Keyed by type and filled for the first gem of each type found. The list is that gem's
        /// cell plus the cells of the gems it matches with.
        /// </summary>
        private readonly Dictionary<GemScriptableObject, List<Vector2Int>> possibleGemMatches = new Dictionary<GemScriptableObject, List<Vector2Int>>();
        /// <summary>
        /// Cells still free to be swapped at random. Cells used by the planted match are taken out.
        /// </summary>
        private readonly HashSet<Vector2Int> availableSwapPositions = new HashSet<Vector2Int>();

        public override void OnEnter(BoardActionStateMachine stateMachine, Board board)
        {
            base.OnEnter(stateMachine, board);

            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
            {
                ActionType = BlockActionType.Shuffle
            });
            
            var boardState = Boot.Instance.GameStore.gemSimulationState;
            var boardConfig = board.boardConfig;
            
            possibleMatch3Slots.Clear();
            possibleMatch4Slots.Clear();
            possibleGemMatches.Clear();
            availableSwapPositions.Clear();

            for (var row = 0; row < boardConfig.Height; row++)
            {
                for (var col = 0; col < boardConfig.Width; col++)
                {
                    var boardGem = boardState[col, row];

                    if (boardGem == null || !boardGem.CanShuffle) continue;
                    
                    availableSwapPositions.Add(new Vector2Int(col, row));
                    
                    if (!possibleGemMatches.ContainsKey(boardGem.GemScript))
                    {
                        possibleGemMatches.Add(boardGem.GemScript, board.GetPossibleMatches(boardGem));
                    }
                    
                    FindHoles(boardGem, out var match3, out var match4);
                    possibleMatch3Slots.AddRange(match3);
                    possibleMatch4Slots.AddRange(match4);
                }
            }

            if (possibleMatch3Slots.Count == 0 &&  possibleMatch4Slots.Count == 0)
            {
                board.NoMoreMoves();
                stateMachine.PopState();
                return;
            }
            
            // Only types with at least three gems that match can be arranged into a line of three.
            gemMatchDictionary = possibleGemMatches
                .Where(entry => entry.Value.Count >= 3)
                .ToDictionary(entry => entry.Key, entry => entry.Value);
            
            if (gemMatchDictionary.Count == 0)
            {
                board.NoMoreMoves();
                stateMachine.PopState();
                return;
            }

            FixPositionsForSingleMatch(board);
            SwapAvailableSlots(board);
            stateMachine.PushState(new ResolveActionState());
            stateMachine.PushState(new CheckDeadlockState());
            stateMachine.PushState(new IdleState());
            stateMachine.PopState();
        }
        
        public override void OnExit(BoardActionStateMachine stateMachine)
        {
            base.OnExit(stateMachine);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
            {
                ActionType = BlockActionType.Shuffle
            });
        }
        
        private void FindHoles(IGemSimulation gem, out List<List<Vector2Int>> match3, out List<List<Vector2Int>> match4)
        {
            match3 = new List<List<Vector2Int>>();
            match4 = new List<List<Vector2Int>>();
            
            var matchPos = FindHorizontalHoles(gem);
            if (matchPos.Count >= 3) match3.Add(matchPos);
            
            matchPos = FindVerticalHoles(gem);
            if (matchPos.Count >= 3) match3.Add(matchPos);
            
            matchPos = FindSquareHoles(gem);
            if (matchPos.Count >= 4) match4.Add(matchPos);
        }

        /// <summary>
        /// Returns the gem's cell and the two cells to its right when all three can be shuffled,
        /// followed by whichever of the three cells in row y+1 can be. Fewer than three cells means
        /// there is no base, and FindHoles drops the list.
        /// </summary>
        private List<Vector2Int> FindHorizontalHoles(IGemSimulation gem)
        {
            var holeSlots = new List<Vector2Int>();
            for (var i = 0; i < 3; i++)
            {
                var offsetPos = gem.Position;
                offsetPos.x += i;
                
                if (CanShufflePosition(offsetPos))
                {
                    holeSlots.Add(offsetPos);
                }
            }

            if (holeSlots.Count == 3)
            {
                for (var i = 0; i < 3; i++)
                {
                    var offsetPos = gem.Position;
                    offsetPos.x += i;
                    offsetPos.y += 1;
                    
                    if (CanShufflePosition(offsetPos))
                    {
                        holeSlots.Add(offsetPos);
                    }
                }
            }
            
            return holeSlots;
        }

        /// <summary>
        /// Vertical counterpart: the gem's cell and the cells at y+1 and y+2, then whichever of the
        /// three cells in column x+1 can be shuffled.
        /// </summary>
        private List<Vector2Int> FindVerticalHoles(IGemSimulation gem)
        {
            var holeSlots = new List<Vector2Int>();
            for (var i = 0; i < 3; i++)
            {
                var offsetPos = gem.Position;
                offsetPos.y += i;
                
                if (CanShufflePosition(offsetPos))
                {
                    holeSlots.Add(offsetPos);
                }
            }
            
            if (holeSlots.Count == 3)
            {
                for (var i = 0; i < 3; i++)
                {
                    var offsetPos = gem.Position;
                    offsetPos.x += 1;
                    offsetPos.y += i;
                    
                    if (CanShufflePosition(offsetPos))
                    {
                        holeSlots.Add(offsetPos);
                    }
                }
            }

            return holeSlots;
        }

        /// <summary>
        /// A cell can be shuffled when it lies in the playable grid and holds a gem that allows
        /// shuffling.
        /// </summary>
        private bool CanShufflePosition(Vector2Int pos)
        {
            var boardState = Boot.Instance.GameStore.gemSimulationState;

            return IsInGrid(pos) && boardState[pos.x, pos.y] != null && boardState[pos.x, pos.y].CanShuffle;
        }
        
        /// <summary>
        /// With the gem at (x,y), the base is (x,y), (x,y+1), (x+1,y) and (x+1,y+1). The extensions
        /// (x,y+2), (x+2,y), (x+2,y+1) and (x+1,y+2) follow when they can be shuffled. The gem's
        /// own cell is not rechecked, because the caller passes only shuffleable gems.
        /// </summary>
        private List<Vector2Int> FindSquareHoles(IGemSimulation gem)
        {
            var holeSlots = new List<Vector2Int>();
            
            var pos1 = gem.Position;
            var pos2 = new Vector2Int(pos1.x, pos1.y + 1);
            var pos3 = new Vector2Int(pos1.x + 1, pos1.y);
            var pos4 = new Vector2Int(pos1.x + 1, pos1.y + 1);

            if (CanShufflePosition(pos2) && CanShufflePosition(pos3) && CanShufflePosition(pos4))
            {
                holeSlots.Add(pos1);
                holeSlots.Add(pos2);
                holeSlots.Add(pos3);
                holeSlots.Add(pos4);
            
                var pos5 = pos2;
                pos5.y += 1;
                if (CanShufflePosition(pos5))
                {
                    holeSlots.Add(pos5);
                }
            
                var pos6 = pos3;
                pos6.x += 1;
                if (CanShufflePosition(pos6))
                {
                    holeSlots.Add(pos6);
                }
            
                var pos7 = pos4;
                pos7.x += 1;
                if (CanShufflePosition(pos7))
                {
                    holeSlots.Add(pos7);
                }
            
                var pos8 = pos4;
                pos8.y += 1;
                if (CanShufflePosition(pos8))
                {
                    holeSlots.Add(pos8);
                }
            }
            
            return holeSlots;
        }

        /// <summary>
        /// Picks a random type with at least three matching gems and a random slot group, works out
        /// the target cells, and swaps gems of that type into them, marking every touched cell as
        /// moved. The 3-slot groups are used by default and the 4-slot groups when no 3-slot group
        /// exists. A coin flip decides when the type has more than three gems and 4-slot groups
        /// exist.
        /// </summary>
        private void FixPositionsForSingleMatch(Board board)
        {
            var boardState = Boot.Instance.GameStore.gemSimulationState;
            var match3Turn = true;

            var match = gemMatchDictionary.ElementAt(UnityEngine.Random.Range(0, gemMatchDictionary.Count));
            
            var matchPos = match.Value;
            var newHoles = new List<Vector2Int>();

            if (possibleMatch3Slots.Count == 0)
            {
                match3Turn = false;
            }
            else if (matchPos.Count > 3 && possibleMatch4Slots.Count > 0)
            {
                // Five of the ten values 0 to 9 are even, so each kind is picked half the time.
                match3Turn = UnityEngine.Random.Range(0, 10) % 2 == 0;
            }

            List<Vector2Int> matchHoleSlots;
            if (match3Turn)
            {
                matchHoleSlots = possibleMatch3Slots.ElementAt(UnityEngine.Random.Range(0, possibleMatch3Slots.Count));
                var matchCount = 3;

                // With extension cells present, the targets are one extension cell plus the base
                // cells in neither its row nor its column, which leaves a match one swap away.
                // Example: base (2,5),(3,5),(4,5) with extension (3,6) gives (3,6),(2,5),(4,5),
                // and swapping (3,6) with (3,5) completes the row.
                if (matchHoleSlots.Count > matchCount)
                {
                    var expandedGridPos = matchHoleSlots.ElementAt(UnityEngine.Random.Range(matchCount, matchHoleSlots.Count));
                    newHoles.Add(expandedGridPos);
                    
                    for (var i = 0; i < matchCount; i++)
                    {
                        if (matchHoleSlots[i].x != expandedGridPos.x &&
                            matchHoleSlots[i].y != expandedGridPos.y)
                        {
                            newHoles.Add(matchHoleSlots[i]);
                        }
                    }
                }
                else
                {
                    // Without extensions, the three base cells are filled directly, so the match
                    // is already formed and the resolve pass clears it.
                    newHoles.AddRange(matchHoleSlots.GetRange(0, matchCount));
                }
            }
            else
            {
                matchHoleSlots = possibleMatch4Slots.ElementAt(UnityEngine.Random.Range(0, possibleMatch4Slots.Count));

                var matchCount = 4;

                // A base cell is left out when the extension lies one step right of it or one step
                // above it in y. Example: with the base at x..x+1, y..y+1 and extension (x+2,y),
                // the cell (x+1,y) is left out and the other three plus the extension are filled,
                // so swapping (x+2,y) with (x+1,y) completes the square.
                if (matchHoleSlots.Count > matchCount)
                {
                    var expandedGridPos = matchHoleSlots.ElementAt(UnityEngine.Random.Range(matchCount, matchHoleSlots.Count));
                    newHoles.Add(expandedGridPos);
                
                    for (var i = 0; i < matchCount; i++)
                    {
                        var diffX = expandedGridPos.x - matchHoleSlots[i].x;
                        var diffY = expandedGridPos.y - matchHoleSlots[i].y;
                        if ((diffX != 1 || diffY != 0) && (diffX != 0 || diffY != 1))
                        {
                            newHoles.Add(matchHoleSlots[i]);
                        }
                    }
                }
                else
                {
                    newHoles.AddRange(matchHoleSlots.GetRange(0, matchCount));
                }
            }
            
            // Pairs the type's gems, in list order, with the target cells, and stops when either
            // list runs out. Both cells leave the free set so the random shuffle below cannot undo
            // the setup. The dictionary's position list is consumed in place.
            while (matchPos.Count > 0 && newHoles.Count > 0)
            {
                var pos = matchPos[0];
                availableSwapPositions.Remove(pos);
                var newHolePos = newHoles[0];
                availableSwapPositions.Remove(newHolePos);
                var changedGem = boardState[pos.x, pos.y];
                var holeGem = boardState[newHolePos.x, newHolePos.y];
                    
                Dispatcher.Dispatch(
                    Boot.Instance.GameStore.gemSimulationState,
                    new GemActionUpdatePosition
                    {
                        Id = holeGem.Id,
                        Position = pos
                    });
                
                Dispatcher.Dispatch(
                    Boot.Instance.GameStore.gemSimulationState,
                    new GemActionUpdatePosition
                    {
                        Id = changedGem.Id,
                        Position = newHolePos
                    });
                    
                board.prevFrameMovedPositions.Add(pos);
                board.prevFrameMovedPositions.Add(newHolePos);
                
                matchPos.RemoveAt(0);
                newHoles.RemoveAt(0);
            }
        }
        
        /// <summary>
        /// Swaps random pairs of the remaining free cells until at most one is left. Every moved
        /// cell is recorded, so the resolve pass checks it for matches.
        /// </summary>
        private void SwapAvailableSlots(Board board)
        {
            var boardState = Boot.Instance.GameStore.gemSimulationState;

            while (availableSwapPositions.Count > 1)
            {
                var pos1 = availableSwapPositions.ElementAt(UnityEngine.Random.Range(0, availableSwapPositions.Count));
                availableSwapPositions.Remove(pos1);
                var pos2 = availableSwapPositions.ElementAt(UnityEngine.Random.Range(0, availableSwapPositions.Count));
                availableSwapPositions.Remove(pos2);
                
                var gem1 = boardState[pos1.x, pos1.y];
                var gem2 = boardState[pos2.x, pos2.y];
                
                Dispatcher.Dispatch(
                    Boot.Instance.GameStore.gemSimulationState,
                    new GemActionUpdatePosition
                    {
                        Id = gem2.Id,
                        Position = pos1
                    });
                                
                Dispatcher.Dispatch(
                    Boot.Instance.GameStore.gemSimulationState,
                    new GemActionUpdatePosition
                    {
                        Id = gem1.Id,
                        Position = pos2
                    });
                
                board.prevFrameMovedPositions.Add(pos1);
                board.prevFrameMovedPositions.Add(pos2);
            }
        }
    }

    /// <summary>
    /// Marks the game as ended before anything else, so every later push is ignored, including the
    /// idle and turn states of flows still unwinding. It then re-enables every disabled player
    /// entity and dispatches the end-game result.
    /// </summary>
    private class EndGameState : BoardActionState
    {
        private readonly bool isWin;

        /// <summary>
        /// FTUE board progress is advanced on a win and cleared on a loss as soon as the state is
        /// created.
        /// </summary>
        public EndGameState(bool isWin)
        {
            this.isWin = isWin;

            if (isWin)
                Boot.Instance.GameStore.FtueCollection.UpdateFtueBoardProgress();
            else
                Boot.Instance.GameStore.FtueCollection.ClearFtueBoardProgress();
        }

        public override void OnEnter(BoardActionStateMachine stateMachine, Board board)
        {
            base.OnEnter(stateMachine, board);
            board.HasGameEnded = true;
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
            {
                ActionType = BlockActionType.EndGame
            });
            
            // A copy is iterated, so the loop is unaffected if enabling an entity changes the
            // source collection.
            var entityToEnable = new List<string>(PlayerEntityState.DisabledPlayerEntities);
            foreach (var entityId in entityToEnable)
            {
                Dispatcher.Dispatch(Boot.Instance.GameStore.playerEntityState, new PlayerActionUpdateEnable
                {
                    Id = entityId, 
                    IsEnabled = true
                });
            }

            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockEndGame
            {
                IsWin = isWin
            });

            stateMachine.PopState();
        }
        
        public override void OnExit(BoardActionStateMachine stateMachine)
        {
            base.OnExit(stateMachine);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
            {
                ActionType = BlockActionType.EndGame
            });
        }
    }

    /// <summary>
    /// Runs when the board settles. It switches the enemy first if one is marked defeated, then
    /// shows at most one guide, in this order of priority: an FTUE battle-item prompt, an FTUE
    /// board trigger highlight, or a hint for a random valid swap. Then it pops itself.
    /// </summary>
    private class IdleState : BoardActionState
    {
        private static readonly List<Vector2Int> swapOffset = new List<Vector2Int>
        {
            new Vector2Int(-1, 0),
            new Vector2Int(1, 0),
            new Vector2Int(0, -1),
            new Vector2Int(0, 1),
        };

        /// <summary>
        /// Returns the first pending, non-empty trigger whose listed item scripts include an item
        /// in the player's battle item collection, together with that item's slot. Otherwise it
        /// returns slot -1 and an empty trigger id.
        /// </summary>
        private static bool FindBattleItemTrigger(out int battleSlot, out string triggerId, out string playerId)
        {
            var ftueCollection = Boot.Instance.GameStore.FtueCollection;
            var ftueSystem = Boot.Instance.FtueSystem;
            var itemCollection = Boot.Instance.SaveSystem.ItemCollection;
            
            playerId = Boot.Instance.GameStore.Player.Reference.Value.PlayerId;
            triggerId = string.Empty;

            foreach (var id in ftueCollection.BoardTriggers)
            {
                if (string.IsNullOrEmpty(id))
                    continue;

                var triggerData = ftueSystem.GetFtueBoardTriggerData(id);

                foreach (var item in itemCollection.BattleItems)
                {
                    if (!triggerData.ItemScript.Contains(item.Value.ItemObject))
                        continue;
                    
                    triggerId = id;
                    battleSlot = item.Key;
                    return true;
                }
            }
            
            battleSlot = -1;
            return false;
        }
        
        /// <summary>
        /// Finds a swap that would combine or match, for the hint. Each row and column step adds a
        /// fresh random offset wrapped with modulo, so the suggested pair differs between calls.
        /// </summary>
        private static bool FindMatch(Board board, out Vector2Int hintGridPosA, out Vector2Int hintGridPosB)
        {
            var boardConfig = board.boardConfig;
            hintGridPosA = new Vector2Int();
            hintGridPosB = new Vector2Int();
            
            for (var row = 0; row < boardConfig.Height; row++)
            {
                // Example with Height 8: step 3 with a random offset of 6 gives row (6+3)%8 = 1.
                var offsetRow = (UnityEngine.Random.Range(0, boardConfig.Height) + row) % boardConfig.Height;

                for (var col = 0; col < boardConfig.Width; col++)
                {
                    var offsetCol = (UnityEngine.Random.Range(0, boardConfig.Width) + col) % boardConfig.Width;

                    hintGridPosA.x = offsetCol;
                    hintGridPosA.y = offsetRow;
                    
                    for (var offsetIndex = 0; offsetIndex < swapOffset.Count; offsetIndex++)
                    {
                        hintGridPosB.x = offsetCol + swapOffset[offsetIndex].x;
                        hintGridPosB.y = offsetRow + swapOffset[offsetIndex].y;

                        if (hintGridPosB.x < 0 || hintGridPosB.x >= boardConfig.Width ||
                            hintGridPosB.y < 0 || hintGridPosB.y >= boardConfig.Height ||
                            (!DoCheckCombine(hintGridPosA, hintGridPosB, board) &&
                             !DoCheckMatch(hintGridPosA, hintGridPosB, board, out _))
                        ) continue;

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Fires a mana trigger when the entity uses the trigger's mana script and has mana to
        /// cast. The pointer goes to the ability's UI rect if one is registered, and the trigger
        /// fires even without one.
        /// </summary>
        private static bool CheckFtueManaScript(PlayerEntity entity, string id, FtueBoardManaTriggerData data, ref List<Vector3> pointerPos, ref string triggerId)
        {
            if (entity != null && entity.AbilityLoadout.ManaScript == data.ManaScript && entity.AbilityLoadout.HasManaToCast())
            {
                if (Boot.Instance.GameStore.VisualController.RectTransformRegistry.AbilityRectTransform.TryGetValue(data.ManaScript, out var abilityRect))
                {
                    pointerPos.Add(FxBoard.UIToScreenPosition(abilityRect.position));
                }
                
                triggerId = id;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks the pending FTUE board triggers in order and returns the first one whose condition
        /// holds. It also returns the cells to highlight, the screen pointer positions, the player
        /// and gem ids involved, and the dim flag. Triggers set for a later battle than
        /// battleWonCount are skipped.
        /// </summary>
        private static bool FindTriggerMatches(Board board, out List<Vector2Int> highLightPos, out List<Vector3> pointerPos, out string playerId, out string triggerId, out string gemId, out bool shouldDimBoardIfPossible)
        {
            highLightPos = new List<Vector2Int>();
            pointerPos = new List<Vector3>();
            
            var boardConfig = board.boardConfig;
            var boardState = Boot.Instance.GameStore.gemSimulationState;
            
            playerId = Boot.Instance.GameStore.Player.Reference.Value.PlayerId;
            triggerId = string.Empty;
            gemId = string.Empty;
            shouldDimBoardIfPossible = true;

            foreach (var id in Boot.Instance.GameStore.FtueCollection.BoardTriggers)
            {
                if (id == string.Empty) continue;

                var triggerData = Boot.Instance.FtueSystem.GetFtueBoardTriggerData(id);
                // Taken from each trigger examined, so when none fires, the flag of the last
                // trigger examined is returned.
                shouldDimBoardIfPossible = triggerData.ShouldDimBoardIfPossible;
                
                if (board.battleWonCount < triggerData.TriggerFromBattleNum) continue;
                
                switch (triggerData)
                {
                    case FtueBoardEntityTriggerData data:
                        if (data.Entity != null && Boot.Instance.GameStore.Enemy.Reference.Value.PlayerObject == data.Entity)
                        {
                            triggerId = id;
                            playerId = Boot.Instance.GameStore.Enemy.Reference.Value.PlayerId;
                            return true;
                        }
                        
                        break;
                    // Countdown prompts fire while the enrage counter is above one; the next case
                    // fires at exactly one.
                    case FtueBoardEnrageCountdownTriggerData _:
                        if (Singleton<FtueTriggerManager>.Instance.EnrageCounter.Turn > 1)
                        {
                            triggerId = id;
                            return true;
                        }
                        
                        break;
                    case FtueBoardEnrageTriggerData _:
                        if (Singleton<FtueTriggerManager>.Instance.EnrageCounter.Turn == 1)
                        {
                            triggerId = id;
                            return true;
                        }
                        break;
                    case FtueBoardManaTriggerData data:
                        if (CheckFtueManaScript(Boot.Instance.GameStore.Pet1.Reference.Value, id, data, ref pointerPos, ref triggerId))
                        {
                            return true;
                        }
                        
                        if (CheckFtueManaScript(Boot.Instance.GameStore.Pet2.Reference.Value, id, data, ref pointerPos, ref triggerId))
                        {
                            return true;
                        }
                        
                        if (CheckFtueManaScript(Boot.Instance.GameStore.Pet3.Reference.Value, id, data, ref pointerPos, ref triggerId))
                        {
                            return true;
                        }
                        break;
                    case FtueBoardGemMatchTriggerData data:
                        // Single-tap trigger: the first playable cell, scanning from row 0, that
                        // holds any listed type is highlighted, with a pointer on its tile.
                        if (data.RequiredMatchCount == 1) // single gem clicked
                        {
                            for (var row = 0; row < boardConfig.Height; row++)
                            {
                                for (var col = 0; col < boardConfig.Width; col++)
                                {
                                    foreach (var gem in data.GemScripts)
                                    {
                                        if (boardState[col, row] == null || boardState[col, row].GemScript != gem)
                                            continue;
                                        
                                        var gridPos = new Vector2Int(col, row);
                                        highLightPos.Add(gridPos);

                                        var tileWorldPosition = Boot.Instance.GameStore.board.transform.TransformPoint(BoardVisual.GridPosToBoardPos(gridPos));
                                        pointerPos.Add(FxBoard.BattleToScreenPosition(tileWorldPosition));
                                        
                                        triggerId = id;
                                        return true;
                                    }
                                }
                            }
                            
                            break;
                        }
                        
                        // for swap actions
                        if (data.RequiredMatchCount > 1)
                        {
                            // Swap trigger: tries every playable cell with each in-grid neighbour
                            // and each listed type, and keeps a trial-swap match of exactly the
                            // required size.
                            for (var row = 0; row < boardConfig.Height; row++)
                            {
                                for (var col = 0; col < boardConfig.Width; col++)
                                {
                                    var gridPosA = new Vector2Int(col, row);
                                    
                                    for (var offsetIndex = 0; offsetIndex < swapOffset.Count; offsetIndex++)
                                    {
                                        var gemBCol = col + swapOffset[offsetIndex].x;
                                        var gemBRow = row + swapOffset[offsetIndex].y;
                                        
                                        if (gemBCol < 0 || gemBCol >= boardConfig.Width || 
                                            gemBRow < 0 || gemBRow >= boardConfig.Height)
                                            continue;
                                        
                                        var gridPosB = new Vector2Int(gemBCol, gemBRow);

                                        Dictionary<Vector2Int, List<Vector2Int>> matchListDictionary = null;
                                        for (var gemIndex = 0; gemIndex < data.GemScripts.Length; gemIndex++)
                                        {
                                            if (data.GemScripts[gemIndex] == null || !DoCheckMatch(gridPosA, gridPosB, board, out matchListDictionary, data.GemScripts[gemIndex])) 
                                                continue;
                                            
                                            foreach (var keyValuePair in matchListDictionary)
                                            {
                                                if (keyValuePair.Value.Count != data.RequiredMatchCount)
                                                    continue;
                                                    
                                                if (data.GemScripts[gemIndex] != null)
                                                {
                                                    // The match cells come from the swapped layout, but
                                                    // the board has been swapped back, so this counts
                                                    // how many of them already hold the type and how
                                                    // many of those share the first cell's column or
                                                    // row. Example: required 3, match (2,4),(3,4),(4,4),
                                                    // type at (2,4) and (3,4): count 2, sameRows 2, and
                                                    // 2+1 is not below 3, so the match is kept.
                                                    var gemApparentCount = 0;
                                                    var sameCols = 1;
                                                    var sameRows = 1;
                                                    for (var i = 0; i < keyValuePair.Value.Count; i++)
                                                    {
                                                        if (boardState[keyValuePair.Value[i].x, keyValuePair.Value[i].y].GemScript != data.GemScripts[gemIndex])
                                                            continue;

                                                        if (i > 0)
                                                        {
                                                            if (keyValuePair.Value[i].x == keyValuePair.Value[0].x)
                                                            {
                                                                sameCols++;
                                                            }
                                                            else if (keyValuePair.Value[i].y == keyValuePair.Value[0].y)
                                                            {
                                                                sameRows++;
                                                            }
                                                        }

                                                        gemApparentCount++;
                                                    }

                                                    // Rejected when at most one cell already holds the
                                                    // type, or when neither the column count nor the row
                                                    // count, plus one, reaches the required size.
                                                    if (gemApparentCount <= 1 || sameCols + 1 < data.RequiredMatchCount && sameRows + 1 < data.RequiredMatchCount)
                                                        continue;
                                                }
                                                    
                                                // move cursor to the non-clicking
                                                if (data.GemScripts[gemIndex] == boardState[gridPosA.x, gridPosA.y].GemScript)
                                                {
                                                    // In this branch cell A holds the trigger type, so
                                                    // the pointer path runs from A to B; in the other it
                                                    // runs from B to A.
                                                    pointerPos.Add(FxBoard.BattleToScreenPosition(Boot.Instance.GameStore.board.transform.TransformPoint(BoardVisual.GridPosToBoardPos(gridPosA))));
                                                    pointerPos.Add(FxBoard.BattleToScreenPosition(Boot.Instance.GameStore.board.transform.TransformPoint(BoardVisual.GridPosToBoardPos(gridPosB))));
                                                }
                                                else
                                                {
                                                    pointerPos.Add(FxBoard.BattleToScreenPosition(Boot.Instance.GameStore.board.transform.TransformPoint(BoardVisual.GridPosToBoardPos(gridPosB))));
                                                    pointerPos.Add(FxBoard.BattleToScreenPosition(Boot.Instance.GameStore.board.transform.TransformPoint(BoardVisual.GridPosToBoardPos(gridPosA))));
                                                }

                                                // Highlights the match cells plus both swapped
                                                // cells, each swapped cell added once.
                                                highLightPos.AddRange(keyValuePair.Value);

                                                if (!highLightPos.Contains(gridPosA)) highLightPos.Add(gridPosA);
                                                if (!highLightPos.Contains(gridPosB)) highLightPos.Add(gridPosB);
                                                    
                                                triggerId = id;
                                                gemId = data.GemScripts[gemIndex].Guid;
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }

                            break;
                        }
                        break;
                    // Fires once no other required trigger is still pending, unless that pending
                    // trigger is the one currently running. An empty requirement list never fires.
                    case FtueBoardRequiredConditionTriggerData data:
                        if (!data.RequiredTriggerDataToComplete.Any()) break;

                        var isEnterFromConditionList = true;
                        foreach (var requiredTriggersData in data.RequiredTriggerDataToComplete)
                        {
                            // It's possible the board trigger's condition also contain the same board trigger, so we ignore this
                            // A required trigger that is still pending and not the currently running one blocks this trigger
                            if (requiredTriggersData.Guid != id &&
                                Boot.Instance.GameStore.FtueCollection.BoardTriggers.Contains(requiredTriggersData.Guid) &&
                                Boot.Instance.GameStore.FtueCollection.FtueBoardTriggerId != requiredTriggersData.Guid)
                            {
                                isEnterFromConditionList = false;
                                break;
                            }
                        }

                        if (isEnterFromConditionList)
                        {
                            triggerId = id;
                            return true;
                        }
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// An enemy marked defeated is switched first. The switch state pushes and runs its own
        /// IdleState before this one continues.
        /// </summary>
        public override void OnEnter(BoardActionStateMachine stateMachine, Board board)
        {
            base.OnEnter(stateMachine, board);

            if (board.IsEnemyDefeated)
            {
                stateMachine.PushState(new SwitchEnemyState());
            }
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
            {
                ActionType = BlockActionType.Idle
            });
            
            // Battle-item prompts take priority, so board trigger highlights and swap hints appear
            // only when there is no such prompt.
            if (FindBattleItemTrigger(out var battleItemSlot, out var itemTriggerId, out var itemPlayerId))
            {
                Dispatcher.Dispatch(
                    Boot.Instance.GameStore.itemSimulationState,
                    new ItemFtueAction
                    {
                        ItemSlot = battleItemSlot,
                        PlayerId = itemPlayerId,
                        TriggerId = itemTriggerId
                    });
            }
            else
            {
                if (FindTriggerMatches(board, out var highlights, out var pointers, out var playerId, out var triggerId, out var gemId, out var shouldDimBoardIfPossible))
                {
                    Dispatcher.Dispatch(
                        Boot.Instance.GameStore.gemSimulationState,
                        new GemActionHighlight
                        {
                            HighlightGems = highlights,
                            PointerPosition = pointers,
                            PlayerId = playerId,
                            TriggerId = triggerId,
                            GemId = gemId,
                            ShouldDimBoardIfPossible = shouldDimBoardIfPossible
                        });                    
                } 
                else if (FindMatch(board, out var hintGridPosA, out var hintGridPosB))
                {
                    var boardState = Boot.Instance.GameStore.gemSimulationState;
                    var hintGem1 = boardState[hintGridPosA.x, hintGridPosA.y];
                    var hintGem2 = boardState[hintGridPosB.x, hintGridPosB.y];
                    
                    Dispatcher.Dispatch(
                        Boot.Instance.GameStore.gemSimulationState,
                        new GemActionHint
                        {
                            HintId1 = hintGem1.Id,
                            HintId2 = hintGem2.Id
                        });
                }
            }
            
            stateMachine.PopState();
        }

        /// <summary>
        /// Used by FindMatch and FindTriggerMatches. With matchType set, both gems must be of that
        /// type; otherwise it makes the same checks as the deadlock version.
        /// </summary>
        public static bool DoCheckCombine(Vector2Int gridPosA, Vector2Int gridPosB, Board board, GemScriptableObject matchType = null)
        {
            var boardState = Boot.Instance.GameStore.gemSimulationState;
            var gem1 = boardState[gridPosA.x, gridPosA.y];
            var gem2 = boardState[gridPosB.x, gridPosB.y];
            
            if (matchType != null && (gem1.GemScript != matchType || gem2.GemScript != matchType))
            {
                return false;
            }
            
            if (gem1 == null || gem2 == null) return false;
            if (gem1.ChainHealth > 0 || gem2.ChainHealth > 0) return false;
            if (!gem1.GemScript.IsSwappable || !gem2.GemScript.IsSwappable) return false;

            var combineResult = board.combineConfig.DoesCombine(gem1.GemScript, gem2.GemScript);

            return combineResult != -1;
        }

        /// <summary>
        /// Trial swap like the deadlock check that also returns the matches found. With matchType
        /// set, at least one of the two gems must be of that type. The returned cells describe the
        /// swapped layout, while the board is back in its original one.
        /// </summary>
        public static bool DoCheckMatch(Vector2Int gridPosA, Vector2Int gridPosB, Board board, out Dictionary<Vector2Int, List<Vector2Int>> matchListDictionary, GemScriptableObject matchType = null)
        {
            var boardState = Boot.Instance.GameStore.gemSimulationState;
            var gem1 = boardState[gridPosA.x, gridPosA.y];
            var gem2 = boardState[gridPosB.x, gridPosB.y];
            
            matchListDictionary = null;
            
            if (gem1 == null || gem2 == null) return false;
            
            if (matchType != null && gem1.GemScript != matchType && gem2.GemScript != matchType)
            {
                return false;
            }
            
            if (gem1.ChainHealth > 0 || gem2.ChainHealth > 0) return false;
            if (!gem1.GemScript.IsSwappable || !gem2.GemScript.IsSwappable) return false;
            
            Dispatcher.Dispatch(
                Boot.Instance.GameStore.gemSimulationState, 
                new GemActionUpdatePosition
                {
                    Id = gem2.Id,
                    Position = gridPosA
                });
                        
            Dispatcher.Dispatch(
                Boot.Instance.GameStore.gemSimulationState, 
                new GemActionUpdatePosition
                {
                    Id = gem1.Id,
                    Position = gridPosB
                });
                        
            matchListDictionary = board.GetMatches(new [] {gridPosB, gridPosA});
            
            Dispatcher.Dispatch(
                Boot.Instance.GameStore.gemSimulationState,
                new GemActionUpdatePosition
                {
                    Id = gem1.Id,
                    Position = gridPosA
                });
            
            Dispatcher.Dispatch(
                Boot.Instance.GameStore.gemSimulationState, 
                new GemActionUpdatePosition
                {
                    Id = gem2.Id,
                    Position = gridPosB
                });
            
            return matchListDictionary.Count > 0;
        }
        
        public override void OnExit(BoardActionStateMachine stateMachine)
        {
            base.OnExit(stateMachine);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
            {
                ActionType = BlockActionType.Idle
            });
        }
    }

    /// <summary>
    /// Brings in the second enemy of the list when there is one: it announces the switch, resets
    /// the new enemy, makes it current, drops the old one and clears the defeated flag. With a
    /// single enemy left, nothing changes and the flag stays set. IdleState runs afterwards either
    /// way.
    /// </summary>
    private class SwitchEnemyState : BoardActionState
    {
        public override void OnEnter(BoardActionStateMachine stateMachine, Board board)
        {
            base.OnEnter(stateMachine, board);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionStart
            {
                ActionType = BlockActionType.SwitchEnemy
            });

            if (Boot.Instance.GameStore.EnemyList.Count > 1)
            {
                var currentEnemy = Boot.Instance.GameStore.Enemy.Reference.Value;
                // Index 1 is taken as the next enemy, and the current one is then removed from the
                // list by reference.
                var nextEnemy = Boot.Instance.GameStore.EnemyList[1];
                
                Dispatcher.Dispatch(
                    Boot.Instance.GameStore.rootSimulationState,
                    new BlockSwitchEnemy
                    {
                        OldEnemyId = currentEnemy.PlayerId,
                        NewEnemyId = nextEnemy.PlayerId
                    });

                nextEnemy.Reset();
                Boot.Instance.GameStore.Enemy.SetReference(nextEnemy);
                Boot.Instance.GameStore.EnemyList.Remove(currentEnemy);
                board.IsEnemyDefeated = false;
            }

            stateMachine.PopState();
            stateMachine.PushState(new IdleState());
        }

        public override void OnExit(BoardActionStateMachine stateMachine)
        {
            base.OnExit(stateMachine);
            
            Dispatcher.Dispatch(Boot.Instance.GameStore.rootSimulationState, new BlockActionEnd
            {
                ActionType = BlockActionType.SwitchEnemy
            });
        }
    }

    /// <summary>
    /// Stack of board states in which PushState runs the new state's OnEnter immediately, so a
    /// whole flow executes inside nested calls. PopState removes whatever is on top, not
    /// necessarily the caller, so each state pops only after its nested pushes have popped
    /// themselves.
    /// </summary>
    public class BoardActionStateMachine
    {
        private readonly Board board;
        private readonly Stack<BoardActionState> boardActionStateStack = new Stack<BoardActionState>();
        
        public BoardActionStateMachine(Board board)
        {
            this.board = board;
        }

        public void PushState(BoardActionState state)
        {
            // After EndGameState sets the flag, pushes are dropped without running, so nothing
            // further happens on the board.
            if (board.HasGameEnded) return;
            
            boardActionStateStack.Push(state);
            state.OnEnter(this, board);
        }

        public void PopState()
        {
            // Popping an empty stack does nothing.
            if (boardActionStateStack.Count <= 0) return;
            
            var poppedAction = boardActionStateStack.Pop();
            poppedAction.OnExit(this);
        }
        
        public BoardActionState GetCurrentState()
        {
            if (boardActionStateStack.Count <= 0) return null;

            return boardActionStateStack.Peek();
        }

        /// <summary>
        /// An empty stack, or IdleState on top, means no flow is running.
        /// </summary>
        public bool IsInteractable()
        {
            return boardActionStateStack.Count == 0 || 
                   boardActionStateStack.Count > 0 && boardActionStateStack.Peek().GetType() == typeof(IdleState);
        }
        
        /// <summary>
        /// Pops one state at a time, so each state's OnExit, and the block end it dispatches, still
        /// runs.
        /// </summary>
        public void Clear()
        {
            while (boardActionStateStack.Count > 0)
            {
                PopState();
            }
        }
    }

    #endregion
}
