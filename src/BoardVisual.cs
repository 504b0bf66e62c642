/*
 * Draws the match-3 board and animates every change the game reports to it. Each public board
 * change queues a blocking command on Boot.Instance.VisualSystem. Those commands run private
 * coroutines that build DOTween sequences and wait for them to finish. The viewState grid of
 * GemViews is the single record of which view sits in each cell. Every coroutine reads and
 * rewrites it, so the order of queued changes matters. Passive-phase, highlight and FTUE helpers
 * mainly move gem views between sorting layers and toggle overlays; they do not alter the grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CommandLibrary;
using DG.Tweening;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Serialization;
using UnityEngine.Timeline;

public class BoardVisual : MonoBehaviour
{
    [NotNull]
    [SerializeField]
    private SpriteRenderer boardBackground;

    [NotNull]
    [SerializeField]
    private SpriteRenderer boardBackgroundOverlay;

    /// <summary>
    /// Parent for gem layers passed to each GemView; layer1 is the default parent for gems and
    /// inert gems, layer3 holds raised gems.
    /// </summary>
    [NotNull]
    [SerializeField]
    private Transform layer0;

    [NotNull]
    [SerializeField]
    private GameObject inertGemPrefab;

    [FormerlySerializedAs("parentLayer")]
    [NotNull]
    [SerializeField]
    private Transform layer1;

    [NotNull]
    [SerializeField]
    private Transform layer2;

    [NotNull]
    [SerializeField]
    private Transform layer3;

    /// <summary>
    /// Switched on while gems are highlighted and off on init, unhighlight and Clear.
    /// </summary>
    [NotNull]
    [SerializeField]
    private Transform layerBlock;

    [NotNull]
    [SerializeField]
    private SpriteMask spriteMask;

    [NotNull]
    [SerializeField]
    private PlayableDirector dimPlayerDirector;

    [NotNull]
    [SerializeField]
    private PlayableDirector unDimPlayerDirector;

    [NotNull]
    [SerializeField]
    private PlayableDirector boardCastDirector;

    [NotNull]
    [SerializeField]
    private PlayableDirector boardBuildOutDirector;

    [NotNull]
    [SerializeField]
    private FtueCollection ftueCollection;

    [NotNull]
    [SerializeField]
    private GameEventListVector3 gameEventBoardShowPointer;

    [NotNull]
    [SerializeField]
    private GameEvent gameEventBoardHidePointer;

    [NotNull]
    [SerializeField]
    private GameObject enrageBackground;

    /// <summary>
    /// Tween and wait durations, in seconds for the DOTween and WaitForSeconds calls that use them.
    /// </summary>
    [SerializeField]
    private float createGemTime = 0.5f;

    [SerializeField]
    private float removeGemTime = 0.2f;

    /// <summary>
    /// Cascade time per cell dropped: a gem falling three rows with 0.1 takes 0.3.
    /// </summary>
    [SerializeField]
    private float cascadeTimePerCell = 0.1f;

    [SerializeField]
    private float swapTime = 0.2f;

    [SerializeField]
    private float illegalSwapTime = 0.1f;

    [SerializeField]
    private float dimDuration = 1f;

    [SerializeField]
    private float unDimDuration = 1f;

    [SerializeField]
    private float waveDuration = 0.25f;

    [SerializeField]
    private float highlightDuration = 0.5f;

    /// <summary>
    /// Timeout handed to Commands.WaitForCondition when a gem tooltip is shown.
    /// </summary>
    [SerializeField]
    private float tooltipTimeOutDuration = 100;

    /// <summary>
    /// Gem views indexed [x, y], sized BoardConfig.Width by TotalHeight; null marks an empty cell.
    /// Allocated in InitBoard and set to null in Clear.
    /// </summary>
    private GemView[,] viewState;

    /// <summary>
    /// Holds the caller's own list from HighLightGems, not a copy; UnhighlightGems clears that
    /// list.
    /// </summary>
    private IList<Vector2Int> highlightedGems;
    /// <summary>
    /// Pooled filler tiles covering visual cells outside the playable board; despawned in Clear.
    /// </summary>
    private IList<GameObject> inertGems = new List<GameObject>();

    /// <summary>
    /// Flag used to prevent re-dimming / undimming the board and causing visual issues.
    /// </summary>
    private bool isDimmed;

    /// <summary>
    /// Returning pooled views when the board object is disabled keeps them from leaking into the
    /// next InitBoard.
    /// </summary>
    private void OnDisable()
    {
        Clear();
    }

    /// <summary>
    /// Runs as a queued command after InitBoard has allocated viewState. Every gem starts
    /// TotalHeight units above its cell and drops in together.
    /// </summary>
    private IEnumerator<CommandDelegate> DoInitBoard(List<GemVisual> initialBoard)
    {
        var boardConfig = Boot.Instance.GameStore.BoardConfig;
        foreach (var gem in initialBoard)
        {
            var newGemView = InstantiateGem(gem);
            viewState[gem.Position.x, gem.Position.y] = newGemView;

            // Position above board and animate
            Vector2 initialGemPosition = GridPosToBoardPos(gem.Position) + new Vector2(0, boardConfig.TotalHeight);
            // Only Y is animated later, so X is already final here.
            newGemView.transform.localPosition = initialGemPosition;
        }

        Sequence generateSequence = DOTween.Sequence();
        // Walks the whole grid rather than initialBoard, so only cells filled above get a tween.
        for (int x = 0; x < boardConfig.Width; x++)
        {
            for (int y = 0; y < boardConfig.TotalHeight; y++)
            {
                var gemView = viewState[x, y];
                if (gemView == null)
                {
                    continue;
                }
                Vector2 targetGemPosition = GridPosToBoardPos(gemView.GemVisual.Position);
                // Fixed 0.5 s drop, independent of createGemTime.
                var tween = gemView.transform.DOLocalMoveY(targetGemPosition.y, 0.5f);
                if (y == 0)
                {
                    // Bottom-row gems start 0.1 s late; all tweens are joined, so the rest fall at
                    // once.
                    tween.SetDelay(0.1f);
                }
                generateSequence.Join(tween);
            }
        }

        generateSequence.Play();

        // An empty board gives a zero-length sequence, and the command ends without waiting.
        if (generateSequence.Duration() > 0f)
        {
            yield return Commands.DOTween(
                    new Commands.CommandDoTween(
                            () => { return generateSequence; }));
        }
    }

    /// <summary>
    /// Allocates the grid and queues the drop-in animation, then sizes the background and mask and
    /// lays inert tiles at once, before the animation plays.
    /// </summary>
    public void InitBoard(List<GemVisual> initialBoard)
    {
        var boardConfig = Boot.Instance.GameStore.BoardConfig;
        viewState = new GemView[boardConfig.Width, boardConfig.TotalHeight];

        // Board Init Animation
        Boot.Instance.VisualSystem.AddBlocking(
                Commands.Coroutine(
                        () => { return DoInitBoard(initialBoard); }),
                CommandPlayback.Lane.Any,
                CommandPlayback.Lane.Any);

        var columnCount = BoardConfig.VisualWidth;
        var rowCount = BoardConfig.VisualHeight;

        // Resize background
        float width = columnCount * 0.5f;
        float height = rowCount * 0.5f;

        boardBackground.size = new Vector2(width, height);
        boardBackground.transform.localPosition = new Vector2(width, height);

        boardBackgroundOverlay.size = boardBackground.size;
        boardBackgroundOverlay.transform.localPosition = boardBackground.transform.localPosition;

        // Resize spriteMask
        spriteMask.transform.localScale = new Vector3(columnCount, rowCount, 1);

        // Build inert gem grid
        var board = Boot.Instance.GameStore.board;
        // Same offsets as GridPosToBoardPos. An odd leftover puts the extra column on the left:
        // VisualWidth 8 and board width 7 give ceil(0.5) = 1.
        int columnOffset = (int) Math.Ceiling((columnCount - board.Width) / 2f);
        int rowOffset = rowCount - board.Height;
        for (int x = 0; x < columnCount; ++x)
        {
            for (int y = 0; y < rowCount; ++y)
            {
                // Fills columns left and right of the playable area and the rowOffset rows below
                // it, since the real board sits against the top.
                if (x < columnOffset || x >= columnOffset + board.Width || y < rowOffset)
                {
                    var inertGem = PoolManager.Spawn(inertGemPrefab.transform, Vector3.one, Quaternion.identity, layer1)
                            .gameObject;
                    // Tiles are one unit wide, centred at half-unit offsets like gem positions.
                    inertGem.transform.localPosition = new Vector2(x + 0.5f, y + 0.5f);
                    inertGems.Add(inertGem);
                }
            }
        }

        layerBlock.gameObject.SetActive(false);
    }

    /// <summary>
    /// Spawns the gem's prefab from the pool under layer1, binds its data and layers, and starts it
    /// unselected.
    /// </summary>
    private GemView InstantiateGem(GemVisual gem)
    {
        var inst = PoolManager
                .Spawn(gem.GemScript.GemPrefab.transform, Vector3.one, Quaternion.identity, layer1)
                .gameObject.GetComponent<GemView>();
        inst.SetGemVisual(gem, layer0, layer1, layer2, layer3, layerBlock);
        inst.OnGemUnselect();
        return inst;
    }

    /// <summary>
    /// Replaces the view in each listed cell with a fresh one that grows from zero scale to its
    /// prefab scale over createGemTime.
    /// </summary>
    private IEnumerator<CommandDelegate> DoGenerateGems(IEnumerable<GemVisual> gemList)
    {
        Sequence generateSequence = DOTween.Sequence();

        foreach (var gem in gemList)
        {
            var gridPos = new Vector2Int(gem.Position.x, gem.Position.y);
            var gemView = viewState[gridPos.x, gridPos.y];
            if (gemView != null)
            {
                // Old tweens are stopped before Kill so none keeps driving a pooled transform.
                gemView.transform.DOKill();
                gemView.Kill();
            }

            var newGemView = InstantiateGem(gem);
            viewState[gridPos.x, gridPos.y] = newGemView;
            Vector2 gemPosition = GridPosToBoardPos(gridPos);
            newGemView.transform.localPosition = gemPosition;

            // The prefab's scale is captured before zeroing it so the tween returns to it.
            var inGemScale = newGemView.transform.localScale;
            newGemView.transform.localScale = new Vector3(0f, 0f, 0f);
            generateSequence.Join(newGemView.transform.DOScale(inGemScale, createGemTime));
        }

        if (generateSequence.Duration() > 0f)
        {
            yield return Commands.DOTween(new Commands.CommandDoTween(() =>
            {
                return generateSequence;
            }));
        }
    }

    public void GenerateGems(List<GemVisual> gemList)
    {
        Boot.Instance.VisualSystem.AddBlocking(
                Commands.Coroutine(
                        () => { return DoGenerateGems(gemList); }),
                CommandPlayback.Lane.Any,
                CommandPlayback.Lane.Any);
    }

    /// <summary>
    /// Each tuple is (gem data, target cell, creation direction). Targets with y below
    /// BoardConfig.Height are staged on layer3 and placed in order by appended steps; others
    /// replace their cell at once with no tween.
    /// </summary>
    private IEnumerator<CommandDelegate> DoCreateGems(
            List<Tuple<GemVisual, Vector2Int, GemCreationDirection>> gemsCreated)
    {
        var boardConfig = Boot.Instance.GameStore.BoardConfig;

        Sequence createSequence = DOTween.Sequence();

        foreach (var gemVisual in gemsCreated)
        {
            var newGemView = InstantiateGem(gemVisual.Item1);
            // Read before the scale is forced to one, so the appended tween ends at the prefab
            // scale.
            var originGemScale = newGemView.transform.localScale;

            // Prepare for Append or Join
            newGemView.transform.localScale = Vector3.one;
            if (gemVisual.Item2.y < boardConfig.Height)
            {
                // Is falling, add after other gems on board is in position.
                newGemView.transform.SetParent(layer3, false);
                // AppendCallback makes each placement wait until every earlier step in the
                // sequence has finished, so these gems appear one after another.
                createSequence = createSequence.AppendCallback(() =>
                {
                    var posInv = gemVisual.Item2;
                    // viewState is read inside the callback, when the step plays, not when the
                    // sequence is built.
                    var gemView = viewState[posInv.x, posInv.y];
                    if (gemView != null)
                    {
                        gemView.transform.DOKill();
                        gemView.Kill();
                    }

                    viewState[posInv.x, posInv.y] = newGemView;
                    Vector2 gemPosition = GridPosToBoardPos(posInv);
                    newGemView.transform.localPosition = gemPosition;
                    newGemView.OnCreate(gemVisual.Item3);
                }).Append(newGemView.transform.DOScale(originGemScale, createGemTime));
            }
            else
            {
                // Is appearing in place of a removed gem. Can be added immediately
                var posOverwritten = gemVisual.Item2;
                // This branch adds nothing to createSequence; if every tuple takes it, the
                // coroutine ends without waiting.
                var gemView = viewState[posOverwritten.x, posOverwritten.y];
                if (gemView != null)
                {
                    gemView.transform.DOKill();
                    gemView.Kill();
                }

                viewState[posOverwritten.x, posOverwritten.y] = newGemView;
                Vector2 gemPosition = GridPosToBoardPos(posOverwritten);
                newGemView.transform.localPosition = gemPosition;
                newGemView.transform.localScale = originGemScale;
            }
        }

        if (createSequence.Duration() > 0f)
        {
            yield return Commands.DOTween(new Commands.CommandDoTween(() =>
            {
                return createSequence;
            }));
        }
    }

    public void CreateGems(List<Tuple<GemVisual, Vector2Int, GemCreationDirection>> gemsCreated)
    {
        Boot.Instance.VisualSystem.AddBlocking(
                Commands.Coroutine(
                        () => { return DoCreateGems(gemsCreated); }),
                CommandPlayback.Lane.Any,
                CommandPlayback.Lane.Any);
    }

    /// <summary>
    /// Maps a grid cell to local board position: cell plus 0.5 to centre it, plus the column and
    /// row offsets of the board inside the visual area. With VisualWidth 9, width 7, VisualHeight
    /// 10, height 8, cell (0,0) maps to (1.5, 2.5).
    /// </summary>
    public static Vector2 GridPosToBoardPos(Vector2Int gridPos)
    {
        var nbColumnBackground = BoardConfig.VisualWidth;
        var nbRowsBackground = BoardConfig.VisualHeight;

        var board = Boot.Instance.GameStore.board;
        int columnOffsetGenerated = (int) Math.Ceiling((nbColumnBackground - board.Width) / 2f);
        int rowOffsetGenerated = nbRowsBackground - board.Height;

        return new Vector2(
                gridPos.x + 0.5f + columnOffsetGenerated,
                gridPos.y + 0.5f + rowOffsetGenerated);
    }

    /// <summary>
    /// Same mapping for fractional grid coordinates.
    /// </summary>
    public static Vector2 GridPosToBoardPos(Vector2 gridPos)
    {
        var nbColumnBackground = BoardConfig.VisualWidth;
        var nbRowsBackground = BoardConfig.VisualHeight;

        var board = Boot.Instance.GameStore.board;
        int columnOffsetGenerated = (int) Math.Ceiling((nbColumnBackground - board.Width) / 2f);
        int rowOffsetGenerated = nbRowsBackground - board.Height;

        return new Vector2(
                gridPos.x + 0.5f + columnOffsetGenerated,
                gridPos.y + 0.5f + rowOffsetGenerated);
    }

    /// <summary>
    /// Each tuple is (from, to). Only the Y of the transform is tweened; the grid entry moves to
    /// the target cell.
    /// </summary>
    private IEnumerator<CommandDelegate> DoCascade(IEnumerable<Tuple<Vector2Int, Vector2Int>> cascadingPositions)
    {
        Sequence cascadeSequence = DOTween.Sequence();

        foreach (var cascadingPosition in cascadingPositions)
        {
            var descendingPos = cascadingPosition.Item1;
            var newPosition = cascadingPosition.Item2;
            var gemView = viewState[descendingPos.x, descendingPos.y];
            if (gemView != null)
            {
                // Duration grows with distance: from y 5 to y 2 at 0.1 per cell is 0.3 s.
                Vector2 gemPosition = GridPosToBoardPos(new Vector2Int(newPosition.x, newPosition.y));
                cascadeSequence = cascadeSequence.Join(
                        gemView.transform.DOLocalMoveY(
                                gemPosition.y,
                                cascadeTimePerCell * (descendingPos.y - newPosition.y)));
            }

            // The grid is rewritten tuple by tuple. Within a column, a target cell must be emptied
            // before a later tuple reads it, so the list has to run bottom-up. The slot moves even
            // when the source cell is empty.
            viewState[newPosition.x, newPosition.y] = viewState[descendingPos.x, descendingPos.y];
            viewState[descendingPos.x, descendingPos.y] = null;
        }

        if (cascadeSequence.Duration() > 0f)
        {
            yield return Commands.DOTween(new Commands.CommandDoTween(() =>
            {
                return cascadeSequence;
            }));
        }
    }

    public void Cascade(List<Tuple<Vector2Int, Vector2Int>> cascadingPositions)
    {
        Boot.Instance.VisualSystem.AddBlocking(
                Commands.Coroutine(
                () => { return DoCascade(cascadingPositions); }),
                CommandPlayback.Lane.Any,
                CommandPlayback.Lane.Any);
    }

    /// <summary>
    /// Snapshots the positions, announces them through BoardEvents, shrinks each gem to zero, then
    /// kills the views only after the tween finishes.
    /// </summary>
    private IEnumerator<CommandDelegate> DoRemoveGemsAt(IEnumerable<Vector2Int> removedPositions)
    {
        var removedPosList = removedPositions.ToList();
        // The event receives its own copy of the list.
        Singleton<BoardEvents>.Instance.BoardDestroyGems.Invoke(removedPosList.ToList());
        Sequence removeSequence = DOTween.Sequence();
        List<GemView> removedGems = new List<GemView>();

        foreach (var pos in removedPosList)
        {
            var gemView = viewState[pos.x, pos.y];
            if (gemView == null)
            {
                continue;
            }

            removeSequence.Join(gemView.transform.DOScale(Vector3.zero, removeGemTime));
            // Cells are emptied before the animation ends, so commands queued after this see the
            // cells as free.
            viewState[pos.x, pos.y] = null;
            removedGems.Add(gemView);
        }

        // Unlike the other coroutines, this waits even when no gem was found.
        yield return Commands.DOTween(
                new Commands.CommandDoTween(
                        () => { return removeSequence; }));

        foreach (var removedGem in removedGems)
        {
            removedGem.Kill();
        }
    }

    public void RemoveGemsAt(List<Vector2Int> removedPositions)
    {
        // An empty action queued first, with Lane.GameAction as its second lane; the removal
        // coroutine that follows uses Any for both lanes.
        Boot.Instance.VisualSystem.AddBlocking(
                Commands.Do(
                        () => { }),
                CommandPlayback.Lane.Any,
                    CommandPlayback.Lane.GameAction);
        Boot.Instance.VisualSystem.AddBlocking(
                Commands.Coroutine(
                        () => { return DoRemoveGemsAt(removedPositions); }),
                CommandPlayback.Lane.Any,
                CommandPlayback.Lane.Any);
    }

    /// <summary>
    /// Slides two gems into each other's cells and swaps their grid entries at once; an empty cell
    /// in either position cancels the swap without waiting.
    /// </summary>
    private IEnumerator<CommandDelegate> DoSwap(Vector2Int positionA, Vector2Int positionB)
    {
        var swapSequence = DOTween.Sequence();
        var gemA = viewState[positionA.x, positionA.y];
        var gemB = viewState[positionB.x, positionB.y];
        if (gemA == null || gemB == null)
        {
            yield break;
        }

        swapSequence.Join(gemA.transform.DOLocalMove(GridPosToBoardPos(positionB), swapTime));
        swapSequence.Join(gemB.transform.DOLocalMove(GridPosToBoardPos(positionA), swapTime));

        viewState[positionA.x, positionA.y] = gemB;
        viewState[positionB.x, positionB.y] = gemA;

        if (swapSequence.Duration() > 0f)
        {
            yield return Commands.DOTween(
                    new Commands.CommandDoTween(
                            () => { return swapSequence; }));
        }
    }

    /// <summary>
    /// Reads positions as pairs (0,1), (2,3) and so on, so the count must be even. All pairs move
    /// together in one sequence.
    /// </summary>
    private IEnumerator<CommandDelegate> DoSwap(List<Vector2Int> positions)
    {
        var swapSequence = DOTween.Sequence();
        for (var i = 0; i < positions.Count;)
        {
            var posA = positions[i++];
            var posB = positions[i++];
            var gemA = viewState[posA.x, posA.y];
            var gemB = viewState[posB.x, posB.y];
            // An empty cell ends the coroutine at once; pairs before it are already swapped in
            // viewState.
            if (gemA == null || gemB == null)
            {
                yield break;
            }

            swapSequence.Join(gemA.transform.DOLocalMove(GridPosToBoardPos(posB), swapTime));
            swapSequence.Join(gemB.transform.DOLocalMove(GridPosToBoardPos(posA), swapTime));

            viewState[posA.x, posA.y] = gemB;
            viewState[posB.x, posB.y] = gemA;
        }

        if (swapSequence.Duration() > 0f)
        {
            yield return Commands.DOTween(
                    new Commands.CommandDoTween(
                            () => { return swapSequence; }));
        }
    }

    public void SwapGemsAt(Vector2Int positionA, Vector2Int positionB)
    {
        Boot.Instance.VisualSystem.AddBlocking(
                Commands.Coroutine(
                        () => { return DoSwap(positionA, positionB); }),
                CommandPlayback.Lane.Any,
                CommandPlayback.Lane.Any);
    }

    public void SwapGemsAt(List<Vector2Int> positions)
    {
        Boot.Instance.VisualSystem.AddBlocking(
                Commands.Coroutine(
                        () => { return DoSwap(positions); }),
                CommandPlayback.Lane.Any,
                CommandPlayback.Lane.Any);
    }

    /// <summary>
    /// Gems move toward each other's current positions and then back, so the total time is twice
    /// illegalSwapTime. viewState is left unchanged.
    /// </summary>
    private IEnumerator<CommandDelegate> DoIllegalSwap(Vector2Int positionA, Vector2Int positionB)
    {
        var swapSequence = DOTween.Sequence();
        var gemA = viewState[positionA.x, positionA.y];
        var gemB = viewState[positionB.x, positionB.y];
        if (gemA == null || gemB == null)
        {
            yield break;
        }

        swapSequence.Join(gemA.transform.DOLocalMove(gemB.transform.localPosition, illegalSwapTime));
        swapSequence.Join(gemB.transform.DOLocalMove(gemA.transform.localPosition, illegalSwapTime));

        // The target positions are read while the sequence is built, before any tween runs, so
        // these are the starting positions.
        swapSequence.Append(gemA.transform.DOLocalMove(gemA.transform.localPosition, illegalSwapTime));
        swapSequence.Join(gemB.transform.DOLocalMove(gemB.transform.localPosition, illegalSwapTime));

        if (swapSequence.Duration() > 0f)
        {
            yield return Commands.DOTween(
                    new Commands.CommandDoTween(
                            () => { return swapSequence; }));
        }
    }

    public void InvalidSwapAt(Vector2Int gridPos, Vector2Int swappedGridPos)
    {
        Boot.Instance.VisualSystem.AddBlocking(
                Commands.Coroutine(
                        () => { return DoIllegalSwap(gridPos, swappedGridPos); }),
                CommandPlayback.Lane.Any,
                CommandPlayback.Lane.Any);
    }

    /// <summary>
    /// Only one of the dim and undim directors is active at a time, so their timelines do not
    /// fight.
    /// </summary>
    private void Dim()
    {
        isDimmed = true;
        unDimPlayerDirector.gameObject.SetActive(false);
        dimPlayerDirector.gameObject.SetActive(true);
        dimPlayerDirector.Play();
    }

    /// <summary>
    /// Waits dimDuration only when it actually dims; an already dimmed board returns at once.
    /// </summary>
    public IEnumerator DoDim()
    {
        if (!isDimmed)
        {
            Dim();
            yield return new WaitForSeconds(dimDuration);
        }
    }

    private void Undim()
    {
        isDimmed = false;
        unDimPlayerDirector.gameObject.SetActive(true);
        dimPlayerDirector.gameObject.SetActive(false);
        unDimPlayerDirector.Play();
    }

    /// <summary>
    /// Mirror of DoDim: it waits only if the board was dimmed.
    /// </summary>
    public IEnumerator DoUndim()
    {
        if (isDimmed)
        {
            Undim();
            yield return new WaitForSeconds(unDimDuration);
        }
    }

    /// <summary>
    /// Raises gems that act in the enemy passive to layer3 and returns the rest to layer1. It then
    /// dims the board and, once the dim wait ends, fires the passive effect on gems that have enemy
    /// passive-turn effects.
    /// </summary>
    public IEnumerator DoSetEnemyPassive()
    {
        var boardConfig = Boot.Instance.GameStore.BoardConfig;
        for (var x = 0; x < boardConfig.Width; ++x)
        {
            for (var y = 0; y < boardConfig.TotalHeight; ++y)
            {
                var gemView = viewState[x, y];
                if (gemView == null)
                {
                    continue;
                }

                if (gemView.GemVisual.IsActiveInEnemyPassive())
                {
                    gemView.transform.SetParent(layer3, false);
                }
                else
                {
                    gemView.transform.SetParent(layer1, false);
                }
            }
        }

        yield return DoDim();
        TriggerEnemyPassiveAnimation();
    }

    [Button]
    public void SetEnemyPassivePhase()
    {
        StartCoroutine(DoSetEnemyPassive());
    }

    /// <summary>
    /// Same layering for the player's passive, but with no dimming; it triggers animations and
    /// finishes in one step.
    /// </summary>
    public IEnumerator DoFriendlyPassivePhase()
    {
        var boardConfig = Boot.Instance.GameStore.BoardConfig;
        for (var x = 0; x < boardConfig.Width; ++x)
        {
            for (var y = 0; y < boardConfig.TotalHeight; ++y)
            {
                var gemView = viewState[x, y];
                if (gemView == null)
                {
                    continue;
                }

                if (gemView.GemVisual.IsActiveInPlayerPassive())
                {
                    gemView.transform.SetParent(layer3, false);
                }
                else
                {
                    gemView.transform.SetParent(layer1, false);
                }
            }
        }
        TriggerPlayerPassiveAnimation();
        yield break;
    }

    /// <summary>
    /// Raises the listed gems to layer3 and waits highlightDuration; empty cells are skipped.
    /// UnHighlight drops them back.
    /// </summary>
    public IEnumerator HighlightPositions(List<Vector2Int> highlightedPositions)
    {
        foreach (var highlightedPos in highlightedPositions)
        {
            var gemView = viewState[highlightedPos.x, highlightedPos.y];
            if (gemView != null)
            {
                gemView.transform.SetParent(layer3, false);
            }
        }

        yield return new WaitForSeconds(highlightDuration);
    }

    /// <summary>
    /// Returns every gem to layer1 and clears its highlight state.
    /// </summary>
    public void UnHighlight()
    {
        var boardConfig = Boot.Instance.GameStore.BoardConfig;
        for (var x = 0; x < boardConfig.Width; ++x)
        {
            for (var y = 0; y < boardConfig.TotalHeight; ++y)
            {
                var gemView = viewState[x, y];
                if (gemView != null)
                {
                    gemView.transform.SetParent(layer1, false);
                    gemView.OnUnhighlight();
                }
            }
        }
    }

    [Button]
    public void SetFriendlyPassivePhase()
    {
        StartCoroutine(DoFriendlyPassivePhase());
    }

    /// <summary>
    /// Returns all gems to layer1 without calling OnUnhighlight and without undimming.
    /// </summary>
    [Button]
    public void ResetPhase()
    {
        var boardConfig = Boot.Instance.GameStore.BoardConfig;
        for (var x = 0; x < boardConfig.Width; ++x)
        {
            for (var y = 0; y < boardConfig.TotalHeight; ++y)
            {
                var gemView = viewState[x, y];
                if (gemView == null)
                {
                    continue;
                }

                gemView.transform.SetParent(layer1, false);
            }
        }
    }

    /// <summary>
    /// Clears gem highlights, hides the pointer and block layer, and closes any FTUE gem tooltip.
    /// </summary>
    public void ResetHints()
    {
        UnhighlightGems();
        ftueCollection.HideFtueToolTipOnGem();
    }

    /// <summary>
    /// Only gems whose data reports enemy passive-turn effects animate.
    /// </summary>
    private void TriggerEnemyPassiveAnimation()
    {
        var boardConfig = Boot.Instance.GameStore.BoardConfig;
        for (var x = 0; x < boardConfig.Width; ++x)
        {
            for (var y = 0; y < boardConfig.TotalHeight; ++y)
            {
                var gemView = viewState[x, y];
                if (gemView == null || !gemView.GemVisual.HasEnemyPassiveTurnEffects())
                {
                    continue;
                }
                gemView.OnTriggerPassive();
            }
        }
    }

    private void TriggerPlayerPassiveAnimation()
    {
        var boardConfig = Boot.Instance.GameStore.BoardConfig;
        for (var x = 0; x < boardConfig.Width; ++x)
        {
            for (var y = 0; y < boardConfig.TotalHeight; ++y)
            {
                var gemView = viewState[x, y];
                if (gemView == null|| !gemView.GemVisual.HasPlayerPassiveTurnEffects())
                {
                    continue;
                }
                gemView.OnTriggerPassive();
            }
        }
    }

    /// <summary>
    /// The command waits waveDuration after starting the timeline, regardless of the timeline's own
    /// length.
    /// </summary>
    public void PlayBoardCastTimeline(TimelineAsset timelineAsset)
    {
        Boot.Instance.VisualSystem.AddBlocking(
                Commands.Sequence(
                        Commands.Do(
                                () =>
                                {
                                    boardCastDirector.playableAsset = timelineAsset;
                                    boardCastDirector.Play();
                                }),
                        Commands.WaitForSeconds(waveDuration)),
                CommandPlayback.Lane.Any,
                CommandPlayback.Lane.Any);
    }

    /// <summary>
    /// Resets overlays even when no board exists. With a board, it kills every gem view, returns
    /// inert tiles to the pool and resets the dim flag, so InitBoard can run again.
    /// </summary>
    public void Clear()
    {
        if (enrageBackground.activeSelf)
        {
            enrageBackground.SetActive(false);
        }

        layerBlock.gameObject.SetActive(false);

        // Nothing else to release if InitBoard never ran or Clear already did.
        if (viewState == null)
        {
            return;
        }

        var boardConfig = Boot.Instance.GameStore.BoardConfig;
        for (var y = 0; y < boardConfig.TotalHeight; ++y)
        {
            for (var x = 0; x < boardConfig.Width; ++x)
            {
                var gemView = viewState[x, y];
                if (gemView == null)
                {
                    continue;
                }

                gemView.Kill();
                viewState[x, y] = null;
            }
        }

        foreach (var inertGem in inertGems)
        {
            PoolManager.Despawn(inertGem.transform);
        }

        inertGems.Clear();
        viewState = null;
        isDimmed = false;
    }

    /// <summary>
    /// The null-conditional calls in these helpers ignore empty cells.
    /// </summary>
    public void SelectGem(Vector2Int position)
    {
        viewState[position.x, position.y]?.OnGemSelect();
    }

    public void UnselectGem(Vector2Int position)
    {
        viewState[position.x, position.y]?.OnGemUnselect();
    }

    public void TriggerHint(Vector2Int positionA, Vector2Int positionB)
    {
        viewState[positionA.x, positionA.y]?.OnTriggerHint();
        viewState[positionB.x, positionB.y]?.OnTriggerHint();
    }

    /// <summary>
    /// Highlights the listed gems, raises the pointer event with pointerPos (which may be null) and
    /// turns on the block layer. An empty list with shouldDimBoardIfPossible true still does the
    /// pointer and block parts; an empty list with it false, or a null list, does nothing.
    /// </summary>
    public void HighLightGems(IList<Vector2Int> highlightPos, IList<Vector3> pointerPos = null, bool shouldDimBoardIfPossible = true)
    {
        if (highlightPos == null || (highlightPos.Count == 0 && shouldDimBoardIfPossible == false))
        {
            return;
        }

        highlightedGems = highlightPos;
        foreach (var position in highlightPos)
        {
            viewState[position.x, position.y]?.OnHighlight();
        }
        gameEventBoardShowPointer.Raise(pointerPos);
        layerBlock.gameObject.SetActive(true);
    }

    /// <summary>
    /// Clears the stored list in place, which also empties the list the caller passed to
    /// HighLightGems.
    /// </summary>
    public void UnhighlightGems()
    {
        if (highlightedGems != null)
        {
            foreach (var position in highlightedGems)
            {
                viewState[position.x, position.y]?.OnUnhighlight();
            }
            highlightedGems.Clear();
        }
        gameEventBoardHidePointer.Raise();
        layerBlock.gameObject.SetActive(false);
    }

    public void DisplayFtueContext(string playerId, string ftueId, string gemId)
    {
        ftueCollection.SetActiveBoardTrigger(playerId, ftueId, gemId);
    }

    public void DisplayFtueItemContext(string playerId, string ftueId, int itemSlot)
    {
        ftueCollection.SetActivateBoardItemTrigger(playerId, ftueId, itemSlot);
    }

    public void HideFtueContext()
    {
        ftueCollection.RemoveBoardTrigger();
    }

    /// <summary>
    /// Reads the highlight flag of the view in cell (x, y).
    /// </summary>
    public bool IsGemHighlighted(int x, int y)
    {
        return viewState[x, y].Highlighted;
    }

    /// <summary>
    /// Queues a command that shows the gem tooltip and then blocks until the tooltip is closed or
    /// tooltipTimeOutDuration passes.
    /// </summary>
    public void DisplayToolTip(string gemId)
    {
        Boot.Instance.VisualSystem.AddBlocking(
                Commands.Sequence(
                        Commands.Do(
                                () =>
                                {
                                    ftueCollection.ShowFtueToolTipOnGem(gemId);
                                }),
                        Commands.WaitForCondition(
                                () => { return !ftueCollection.IsFtueToolTipActive; },
                                tooltipTimeOutDuration)),
                CommandPlayback.Lane.Any,
                    CommandPlayback.Lane.Any);
    }

    /// <summary>
    /// Only plays the build-out timeline; views stay in the grid until Clear.
    /// </summary>
    public void DismissBoard()
    {
        boardBuildOutDirector.Play();
    }

    /// <summary>
    /// Clear turns this background off again.
    /// </summary>
    public void PlayEnrageFx()
    {
        if (!enrageBackground.activeSelf)
        {
            enrageBackground.SetActive(true);
        }
    }
}
