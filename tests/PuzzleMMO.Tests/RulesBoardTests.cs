/*
 * Tests the board rules by starting a battle, laying a board with Rules.Lay and taking the cell
 * ids with Ids. Each test then acts through board.Swap or an effect's ApplyAbilityEffect and
 * compares the ids afterwards. Ids missing afterwards are the removed gems, and ids never seen
 * before are refills. The enemy's lost health measures match and activation damage, TotalTurns
 * counts accepted turns, and Since reads shuffle blocks and hints dispatched after a recorded
 * action count. Game objects are built and changed by reflection through Fields, before
 * StartBattle or before the effect is applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The board's rules: which cells a swap matches or combines, how the columns cascade and refill,
/// and the shuffle of a board left without a move. Boards are laid out with Rules.Lay.
/// </summary>
public class RulesBoardTests
{
    /// <summary>
    /// These are the layouts for the swap theory, keyed by the name its rows pass.
    /// </summary>
    private static readonly Dictionary<string, string[]> Layouts = new Dictionary<string, string[]>
    {
        ["row"] = Rules.RedRow,
        ["column"] = Rules.With("1=GYRGBYRG"),
        ["square"] = Rules.With("1=BYRGYRRG", "0=RGBYYGBY"),
        // The swapped gem also completes a row of four yellows at (1..4,1): the square wins the tie.
        ["square and row of four"] = Rules.With("1=BYYGYRRG", "0=RGBYYGBY"),
    };

    /// <summary>
    /// The expected damage is two per removed gem: 3 gems give 6 and 4 give 8. In the last row, the
    /// blue at (2,0) swapped with the red at (2,1) triggers the blue-red combine. Only the two
    /// swapped cells go, and the combine's 7 damage replaces the row of reds.
    /// </summary>
    [Theory]
    [InlineData("row", "2,0", "2,1", false, "0,0 1,0 2,0", 6)]
    [InlineData("column", "0,1", "1,1", false, "1,0 1,1 1,2", 6)]
    [InlineData("square", "3,1", "3,2", false, "3,0 4,0 3,1 4,1", 8)]
    [InlineData("square and row of four", "3,1", "3,2", false, "3,0 4,0 3,1 4,1", 8)]
    [InlineData("row", "2,0", "2,1", true, "2,0 2,1", 7)]
    public void ASwapRemovesTheCellsItMatchesAndACombineComesFirst(string layout, string a, string b, bool blueCombinesWithRed,
        string removedAfterSwap, int enemyDamage)
    {
        using var game = Game.Start();
        if (blueCombinesWithRed)
        {
            // The combine lists blue then red and damages the enemy by 7, a flat value with no
            // increase per level.
            var combine = Fields.New<CombineObject>("combinesWith", new List<GemScriptableObject> { game.Scene.Gems[2], game.Scene.Gems[0] },
                "combineEffects", new List<BaseEffectScriptable>
                {
                    Fields.New<DamagePlayerEffect>("player", game.Scene.Enemy, "fromPlayer", game.Scene.Player, "effectPower", Rules.Float(7f))
                });
            // The combine config is set before StartBattle.
            Fields.Set(game.Scene.CombineConfig, "combineScriptableObjects", new List<CombineObject> { combine });
        }
        game.StartBattle();
        game.Lay(Layouts[layout]);
        var before = game.Ids();
        // This copy simulates the swap, so the expected ids are taken from the cells they hold
        // after it.
        var swapped = new Dictionary<Vector2Int, string>(before)
        {
            [Rules.Cell(a)] = before[Rules.Cell(b)],
            [Rules.Cell(b)] = before[Rules.Cell(a)]
        };
        var expected = Rules.Cells(removedAfterSwap).Select(cell => swapped[cell]).OrderBy(id => id).ToList();

        game.Store.board.Swap(Rules.Cell(a), Rules.Cell(b));

        var after = game.Ids();
        // Refills bring new ids, so the ids present before and absent after are exactly the
        // removed gems.
        var gone = before.Values.Except(after.Values).OrderBy(id => id).ToList();
        Assert.Equal(expected, gone);
        // Every cell must be filled again after the refill.
        Assert.DoesNotContain(null, after.Values);
        Assert.Equal(game.Scene.Enemy.MaxHealth - enemyDamage, game.Scene.Enemy.CurrentHealth);
        Assert.Equal(1, game.Store.board.TotalTurns);
    }

    [Fact]
    public void MatchedCellsCascadeDownRefillFromTheTopAndAChainedMatchResolvesInTheSameTurn()
    {
        using var game = Game.Start();
        game.StartBattle();
        // Greens line up in column 1; the red at (1,3) then drops to (1,0) between the reds at (0,0) and (2,0).
        game.Lay(Rules.With("3=BRRGBYRG", "1=GYRGBYRG", "0=RGRYRGBY"));
        var before = game.Ids();
        int fire = game.Mana(game.Scene.Fire);

        game.Store.board.Swap(new Vector2Int(0, 1), new Vector2Int(1, 1));

        var after = game.Ids();
        int top = game.Store.BoardConfig.TotalHeight - 1;
        // The yellow swapped to (0,1) falls into the cell left by the red at (0,0).
        Assert.Equal(before[new Vector2Int(1, 1)], after[new Vector2Int(0, 0)]);
        for (int y = 1; y < top; y++) Assert.Equal(before[new Vector2Int(0, y + 1)], after[new Vector2Int(0, y)]);
        // Column 1 lost four gems (three greens and a red), so everything above drops four cells.
        for (int y = 0; y + 4 <= top; y++) Assert.Equal(before[new Vector2Int(1, y + 4)], after[new Vector2Int(1, y)]);
        for (int y = 0; y < top; y++) Assert.Equal(before[new Vector2Int(2, y + 1)], after[new Vector2Int(2, y)]);
        // Columns from 3 on were untouched and keep every id in place.
        for (int x = 3; x < game.Store.BoardConfig.Width; x++)
            for (int y = 0; y <= top; y++) Assert.Equal(before[new Vector2Int(x, y)], after[new Vector2Int(x, y)]);
        // The refills are the top four cells of column 1 and the top cell of columns 0 and 2, each
        // one new.
        var refilled = Enumerable.Range(top - 3, 4).Select(y => new Vector2Int(1, y)).Append(new Vector2Int(0, top)).Append(new Vector2Int(2, top));
        foreach (var cell in refilled) Assert.DoesNotContain(after[cell], before.Values);
        Assert.DoesNotContain(null, after.Values);
        // 12 is six removed gems at two each.
        Assert.Equal(game.Scene.Enemy.MaxHealth - 12, game.Scene.Enemy.CurrentHealth);
        Assert.Equal(fire + 3, game.Mana(game.Scene.Fire));
        Assert.Equal(1, game.Store.board.TotalTurns);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ABoardLeftWithoutAMoveIsShuffledUntilTheHintedSwapMatches(bool deadlocked)
    {
        using var game = Game.Start();
        game.StartBattle();
        // Replacing row 2 removes the green at (6,2), which gave the base its only move, so the
        // board is deadlocked.
        game.Lay(deadlocked ? Rules.With("2=RGBYRGBY") : Rules.Base);
        var before = game.Ids();
        int seen = game.Actions.Count;

        // The swap of (0,0) with (1,0) matches nothing and must not count as a turn.
        game.Store.board.Swap(new Vector2Int(0, 0), new Vector2Int(1, 0));

        bool shuffled = game.Since<BlockActionStart>(seen).Any(block => block.ActionType == BlockActionType.Shuffle);
        Assert.Equal(deadlocked, shuffled);
        // Both dictionaries are filled in the same cell order, so SequenceEqual compares them cell
        // by cell.
        Assert.Equal(!deadlocked, before.SequenceEqual(game.Ids()));
        Assert.Equal(0, game.Store.board.TotalTurns);
        var hint = game.Since<GemActionHint>(seen).Last();
        var gems = game.Store.gemSimulationState.GemSimulations;
        game.Store.board.Swap(gems[hint.HintId1].Position, gems[hint.HintId2].Position);
        // A hinted swap that matched leaves at least one of its two gems removed.
        Assert.False(gems.ContainsKey(hint.HintId1) && gems.ContainsKey(hint.HintId2), "the hinted swap matched nothing");
    }

    [Theory]
    [InlineData("column", "4,5")]
    [InlineData("cross", "3,3")]
    public void AChainTakesTheWholeHitOfAColumnOrCrossAndItsGemStays(string shape, string centre)
    {
        using var game = Game.Start();
        game.StartBattle();
        game.Lay(Rules.Base);
        // The cell (4,3) lies in column 4 and on the cross centred at (3,3), so both shapes reach
        // it.
        var chained = game.Gem(new Vector2Int(4, 3));
        Dispatcher.Dispatch(game.Store.gemSimulationState, new GemActionUpdateChainHealth { Id = chained.Id, ChainHealth = 1 });
        // With no adjacent offsets, the column effect hits only the column of the aimed cell.
        BaseEffectScriptable effect = shape == "column"
            ? Fields.New<DamageGemsInColumnsEffect>("destroyAdjacentOffset", new List<int>())
            : Fields.New<DamageGemsInCrossAreaEffect>();

        effect.ApplyAbilityEffect(Rules.Cell(centre), 1);

        Assert.True(game.Store.gemSimulationState.GemSimulations.ContainsKey(chained.Id), "the chained gem was removed");
        // The hit spends the chain and the gem's health but leaves the gem on the board.
        Assert.Equal(0, chained.ChainHealth);
        Assert.Equal(0, chained.GemHealth);
    }

    /// <summary>A hit on columns 4 and 5 removes their 14 visible gems and activates all but the clicked one
    /// (2 damage each), the one beside it in column 5 too.</summary>
    [Fact]
    public void AColumnHitActivatesEveryGemItRemovesButTheClickedOne()
    {
        using var game = Game.Start();
        game.StartBattle();
        game.Lay(Rules.Base);

        Fields.New<DamageGemsInColumnsEffect>("destroyAdjacentOffset", new List<int> { 1 }).ApplyAbilityEffect(new Vector2Int(4, 5), 1);

        // 13 is the 14 gems of the two seven-row columns less the clicked one, at two damage each.
        Assert.Equal(game.Scene.Enemy.MaxHealth - 2 * 13, game.Scene.Enemy.CurrentHealth);
    }

    [Fact]
    public void AnAreaOfSizeZeroHitsTheOneCellItIsAimedAt()
    {
        using var game = Game.Start();
        game.StartBattle();
        game.Lay(Rules.Base);
        var before = game.Ids();

        Fields.New<DamageGemsInAreaEffect>("gridSize", 0).ApplyAbilityEffect(new Vector2Int(3, 3), 1);

        // Only the id at (3,3) is missing, so no other cell was hit.
        Assert.Equal(new[] { before[new Vector2Int(3, 3)] }, before.Values.Except(game.Ids().Values));
    }

    /// <summary>Reds activated without removeAfterActivate run their effects and stay enabled.</summary>
    [Fact]
    public void GemsActivatedWithoutRemovalStayEnabled()
    {
        using var game = Game.Start();
        game.StartBattle();
        game.Lay(Rules.Base);
        // Only the visible rows are taken, since y < Height leaves out the hidden rows above.
        var reds = game.Store.gemSimulationState.GemSimulations.Values
            .Where(gem => gem.GemScript == game.Scene.Gems[0] && gem.Position.y < game.Store.BoardConfig.Height).ToList();

        Fields.New<ActivateGemEffect>("gemToActivate", game.Scene.Gems[0]).ApplyAbilityEffect(1);

        Assert.All(reds, red => Assert.True(red.IsEnabled));
        // Every red found counts two damage, so each one ran its effect once.
        Assert.Equal(game.Scene.Enemy.MaxHealth - 2 * reds.Count, game.Scene.Enemy.CurrentHealth);
    }

    /// <summary>A placement on the yellows of row 0, of column 3 or of the board, one gem at a time, also
    /// draws the last yellow in its list.</summary>
    [Theory]
    [InlineData("Row", false, "7,0")]
    [InlineData("Column", false, "3,6")]
    [InlineData("Board", true, "7,6")]
    public void APlacementOnAGemTypeCanDrawItsLastCell(string positionType, bool isRandom, string last)
    {
        using var game = Game.Start();
        game.StartBattle();
        game.Lay(Rules.Base);
        // Yellows are replaced by reds. The non-public PositionType enum is parsed by name, and
        // rowNo or colNo is used according to the placement type.
        var placement = Fields.New<CreateGemEffect>("gem", game.Scene.Gems[0], "gemToBeReplaced", game.Scene.Gems[3],
            "noOfGems", Fields.New<ProgressionValueInt>("baseValue", 1), "isRandom", isRandom, "rowNo", 0, "colNo", 3,
            "positionType", Enum.Parse(typeof(CreateGemEffect).GetNestedType("PositionType", BindingFlags.NonPublic), positionType));
        // Placements wait in the board's queue; the third item of each entry is the cell drawn.
        var queued = Rules.Field<List<Tuple<GemScriptableObject, int, Vector2Int, GemCreationDirection>>>(game.Store.board, "prevFrameCreatedGem");
        var drawn = new HashSet<Vector2Int>();

        // Each pass empties the queue so only that pass's cells are added. A hundred passes give
        // the random draw room to reach the last yellow.
        for (int i = 0; i < 100; i++)
        {
            placement.ApplyAbilityEffect(1);
            drawn.UnionWith(queued.Select(created => created.Item3));
            queued.Clear();
        }

        Assert.Contains(Rules.Cell(last), drawn);
    }

    [Fact]
    public void ADeadlockedBoardWithLineSlotsButNoSquareSlotIsShuffledWithoutThrowing()
    {
        using var game = Game.Start();
        game.StartBattle();
        // Greens and yellows (the odd columns) are not shuffled, so the reds and blues have
        // line slots down the even columns but no 2x2 square slot.
        Fields.Set(game.Scene.Gems[1], "canShuffle", false);
        Fields.Set(game.Scene.Gems[3], "canShuffle", false);
        game.Lay(Rules.With("2=RGBYRGBY"));
        // The fixed seed makes the shuffle's random draws repeat from run to run.
        UnityEngine.Random.InitState(3);
        int seen = game.Actions.Count;

        game.Store.board.Swap(new Vector2Int(0, 0), new Vector2Int(1, 0));

        Assert.Contains(game.Since<BlockActionStart>(seen), block => block.ActionType == BlockActionType.Shuffle);
        // Both the start and the end of the shuffle block must appear, so the shuffle ran to its
        // end.
        Assert.Contains(game.Since<BlockActionEnd>(seen), block => block.ActionType == BlockActionType.Shuffle);
    }

    [Fact]
    public void ARemovedGemWhoseEffectTargetsAGemTypeSkipsTheCellsItsMatchHasEmptied()
    {
        using var game = Game.Start();
        // Each red, as it is removed, destroys one yellow: the targeting scans the whole board while
        // the reds removed before it have left their cells empty.
        var yellows = Fields.New<EffectTargetingGemTypes>("gemTypes", new HashSet<GemScriptableObject> { game.Scene.Gems[3] });
        var destroyYellow = Fields.New<DestroyGemEffect>("noOfGems", Fields.New<ProgressionValueInt>("baseValue", 1, "increasePerLevel", 0),
            "effectTargeting", yellows);
        // The remove effect is set on the reds before StartBattle.
        Fields.Set(game.Scene.Gems[0], "onRemoveEffects", new List<BaseEffectScriptable> { destroyYellow });
        game.StartBattle();
        game.Lay(Rules.RedRow);
        var before = game.Ids();

        game.SwapInRedRow();

        var gone = before.Values.Except(game.Ids().Values).ToList();
        Assert.Contains(before[new Vector2Int(0, 0)], gone);
        // The match removes three reds, so any further removed gem is a yellow destroyed by their
        // effect.
        Assert.True(gone.Count > 3, "no yellow was destroyed");
    }
}
