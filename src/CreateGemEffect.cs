/*
 * Places copies of one gem type on the board: at a fixed cell, or at random cells across the whole
 * board, one column or one row. ApplyAbilityEffect picks the routine from positionType. Each
 * random routine gathers distinct candidate cells in a HashSet, bounded by both the requested
 * count and the number of cells that can take a gem, then hands them to CreateGemAtPositions. When
 * gemToBeReplaced is set, candidates come only from cells holding that gem type, and a random
 * column or row is one that contains such a gem. All overloads ignore their target and use the
 * level alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using static SRF.SRFIListExtensions;

[Serializable]
public class CreateGemEffect : NonTargetedEffect {
    /// <summary>
    /// Lists the effects that GemSimulation.GetAllEffects reports for the gem this effect creates.
    /// </summary>
    public List<BaseEffectScriptable> GetAllEffects() {
        return GemSimulation.GetAllEffects(gem);
    }

    /// <summary>
    /// True when the created gem's health progression has a positive base value.
    /// </summary>
    public bool HasSpecialGemHealth() {
        return gem.GemHealthProgression.BaseValue > 0;
    }

    private enum PositionType
    {
        Board,
        Column,
        Row
    }

    /// <summary>
    /// Optional. When null, any cell that is empty or holds a replaceable gem may be used; when
    /// set, only cells holding this gem type are candidates.
    /// </summary>
    [UnityEngine.SerializeField]
    private GemScriptableObject gemToBeReplaced;

    [NotNull]
    [SerializeField]
    private GemScriptableObject gem;

    [SerializeField]
    [HideReferenceObjectPicker]
    [Required]
    private ProgressionValueInt noOfGems = new ProgressionValueInt();

    [UnityEngine.SerializeField]
    private PositionType positionType;

    /// <summary>
    /// Fixed column for non-random placement (with rowNo, a fixed cell); also the fallback when
    /// FindRandomColumnWithGem finds no matching column.
    /// </summary>
    [UnityEngine.SerializeField]
    private int colNo;

    /// <summary>
    /// Fixed row for non-random placement; also the fallback when FindRandomRowWithGem finds no
    /// matching row.
    /// </summary>
    [UnityEngine.SerializeField]
    private int rowNo;

    /// <summary>
    /// With Board, switches from the single fixed cell to noOfGems random cells; with Column or
    /// Row, makes the column or row itself random.
    /// </summary>
    [UnityEngine.SerializeField]
    private bool isRandom = false;

    [UnityEngine.SerializeField]
    private bool createOnlyIfNoExist = false;

    /// <summary>
    /// Creates gems one at a time, in the enumeration order of the given positions, at the effect's
    /// level and with no creation direction.
    /// </summary>
    private void CreateGemAtPositions(IEnumerable<Vector2Int> randomPositions, int level) {
        foreach (Vector2Int randomPosition in randomPositions) {
            Singleton<Boot>.Instance.GameStore.board.CreateGem(gem, level, randomPosition, GemCreationDirection.NoDirection);
        }
    }

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers =null ) {
        // This is checked once before any placement, so createOnlyIfNoExist never limits how many
        // gems a single call creates.
        if (createOnlyIfNoExist && Board.HasGemOnBoard(gem)) { return; }
        switch (positionType) {
            case PositionType.Board:
                CreateGemBoard(level);
                return;
            case PositionType.Column:
                CreateGemColumn(level);
                return;
            case PositionType.Row:
                CreateGemRow(level);
                break;
        }
    }

    private void CreateGemRow(int level) {

        int rowNum = rowNo;
        int boardWidth = Singleton<Boot>.Instance.GameStore.BoardConfig.Width;
        int boardHeight = Singleton<Boot>.Instance.GameStore.BoardConfig.Height;

        if (isRandom) {
            if (gemToBeReplaced == null) {
                // Random.Range with int bounds excludes the upper bound, so rowNum runs from 0 to
                // boardHeight - 1.
                rowNum = UnityEngine.Random.Range(0, boardHeight);
            }
            else {
                rowNum = FindRandomRowWithGem(gemToBeReplaced);
            }
        }

        HashSet<Vector2Int> positions = new HashSet<Vector2Int>();

        // Counting creatable cells first bounds the random loop below; without it, a request
        // larger than the number of free cells would retry forever. Example: with 6 columns and 4
        // creatable cells, noOfGems 2 gives two distinct cells and noOfGems 10 gives all 4.
        int noOfFreeSpots = NoOfPossiblePositionForRow(rowNum);

        if (gemToBeReplaced == null) {
            // Random columns are retried until enough distinct creatable cells are found; the
            // HashSet drops repeats.
            while (positions.Count < noOfFreeSpots && positions.Count < noOfGems.GetValue(level)) {
                var position = new Vector2Int(UnityEngine.Random.Range(0, boardWidth), rowNum);
                if (CanCreateGetGemAt(position)) {
                    positions.Add(position);
                }
            }
        }
        else {
            // Each candidate is removed once tried, so the loop also ends after every matching
            // cell in the row has been checked.
            List<Vector2Int> positionsAvailable = GetGemsInRow(gemToBeReplaced, rowNum);
            while (positionsAvailable.Count > 0 && positions.Count < noOfFreeSpots && positions.Count < noOfGems.GetValue(level)) {
                int index = UnityEngine.Random.Range(0, positionsAvailable.Count);
                Vector2Int position = positionsAvailable[index];
                positionsAvailable.RemoveAt(index);
                if (CanCreateGetGemAt(position)) {
                    positions.Add(position);
                }
            }
        }

        CreateGemAtPositions(positions, level);
    }

    /// <summary>
    /// Counts the cells in the row that are empty or hold a replaceable gem; this is the upper
    /// bound on how many positions can be gathered.
    /// </summary>
    private int NoOfPossiblePositionForRow(int row) {
        int boardWidth = Singleton<Boot>.Instance.GameStore.BoardConfig.Width;
        int noOfFreeSpots = 0;
        for (int col = 0; col < boardWidth; col++) {
            if (CanCreateGetGemAt(new Vector2Int(col, row))) {
                noOfFreeSpots++;
            }
        }

        return noOfFreeSpots;
    }

    /// <summary>
    /// Column counterpart of NoOfPossiblePositionForRow.
    /// </summary>
    private int NoOfPossiblePositionForCol(int col) {
        int boardHeight = Singleton<Boot>.Instance.GameStore.BoardConfig.Height;
        int noOfFreeSpots = 0;
        for (int row = 0; row < boardHeight; row++) {
            if (CanCreateGetGemAt(new Vector2Int(col, row))) {
                noOfFreeSpots++;
            }
        }

        return noOfFreeSpots;
    }

    /// <summary>
    /// Counts creatable cells over the whole board, for the random board branch.
    /// </summary>
    private int NoOfPossiblePositionForBoard() {
        int boardHeight = Singleton<Boot>.Instance.GameStore.BoardConfig.Height;
        int boardWidth = Singleton<Boot>.Instance.GameStore.BoardConfig.Width;
        int noOfFreeSpots = 0;
        for (int row = 0; row < boardHeight; row++) {
            for (int col = 0; col < boardWidth; col++) {
                if (CanCreateGetGemAt(new Vector2Int(col, row))) {
                    noOfFreeSpots++;
                }
            }
        }

        return noOfFreeSpots;
    }

    /// <summary>
    /// A cell can take a new gem when it is empty or its gem reports CanBeReplaced.
    /// </summary>
    private static bool CanCreateGetGemAt(Vector2Int position) {
        IGemSimulation gemSimulation =
            Singleton<Boot>.Instance.GameStore.gemSimulationState[position.x, position.y];
        return gemSimulation == null || gemSimulation.CanBeReplaced;
    }

    private void CreateGemColumn(int level) {
        int colNum = colNo;
        int boardWidth = Singleton<Boot>.Instance.GameStore.BoardConfig.Width;
        int boardHeight = Singleton<Boot>.Instance.GameStore.BoardConfig.Height;

        // Same choice as for rows: a uniform random column when no gem type is targeted, otherwise
        // a random column holding a replaceable gem of that type.
        if (isRandom) {
            if (gemToBeReplaced == null) {
                colNum = UnityEngine.Random.Range(0, boardWidth);
            }
            else {
                colNum = FindRandomColumnWithGem(gemToBeReplaced);
            }
        }

        int noOfFreeSpots = NoOfPossiblePositionForCol(colNum);

        HashSet<Vector2Int> positions = new HashSet<Vector2Int>();

        // Mirrors the row loop with columns and rows swapped; termination again relies on
        // noOfFreeSpots.
        if (gemToBeReplaced == null) {
            while (positions.Count < noOfFreeSpots && positions.Count < noOfGems.GetValue(level)) {
                var position = new Vector2Int(colNum, UnityEngine.Random.Range(0, boardHeight));
                if (CanCreateGetGemAt(position)) {
                    positions.Add(position);
                }
            }
        }
        else {
            List<Vector2Int> positionsInCol = GetGemsInColumn(gemToBeReplaced, colNum);
            while (positionsInCol.Count > 0 && positions.Count < noOfFreeSpots && positions.Count < noOfGems.GetValue(level)) {
                int index = UnityEngine.Random.Range(0, positionsInCol.Count);
                Vector2Int position = positionsInCol[index];
                positionsInCol.RemoveAt(index);
                if (CanCreateGetGemAt(position)) {
                    positions.Add(position);
                }
            }
        }
        
        CreateGemAtPositions(positions, level);
    }

    /// <summary>
    /// True for the single fixed-cell mode, which is Board placement without isRandom.
    /// </summary>
    private bool IsCreateSpecificBoardGem() {
        return positionType == PositionType.Board && !isRandom;
    }

    private void CreateGemBoard(int level) {
        // Random board placement draws cells from the whole grid, bounded by the count of
        // creatable cells on the board.
        if (isRandom) {
            HashSet<Vector2Int> positions = new HashSet<Vector2Int>();
            int boardWidth = Singleton<Boot>.Instance.GameStore.board.Width;
            int boardHeight = Singleton<Boot>.Instance.GameStore.board.Height;
            int noOfFreeSpots = NoOfPossiblePositionForBoard();
            if (gemToBeReplaced == null) {
                while (positions.Count < noOfFreeSpots && positions.Count < noOfGems.GetValue(level)) {
                    var position = new Vector2Int(UnityEngine.Random.Range(0, boardWidth),
                        UnityEngine.Random.Range(0, boardHeight));
                    if (CanCreateGetGemAt(position)) {
                        positions.Add(position);
                    }
                }
            }
            else {
                List<Vector2Int> positionsWithGemType = GetGemsInBoard(gemToBeReplaced);
                // Draws without replacement from target-type cells across the board, ending when
                // they run out or enough cells are found.
                while (positionsWithGemType.Count > 0 && positions.Count < noOfFreeSpots && positions.Count < noOfGems.GetValue(level)) {
                    int index = UnityEngine.Random.Range(0, positionsWithGemType.Count);
                    Vector2Int position = positionsWithGemType[index];
                    positionsWithGemType.RemoveAt(index);
                    if (CanCreateGetGemAt(position)) {
                        positions.Add(position);
                    }
                }
            }

            CreateGemAtPositions(positions, level);
        }
        else {
            // Non-random board placement creates exactly one gem at (colNo, rowNo), ignoring
            // noOfGems and without checking CanCreateGetGemAt.
            var randomPositions = new List<Vector2Int> {new Vector2Int(colNo, rowNo)};
            CreateGemAtPositions(randomPositions, level);
        }
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null) {
        ApplyAbilityEffect(level);
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null) {
        ApplyAbilityEffect(level);
    }

    public override void ApplyPositionEffect(Vector2Int position, int level) {
        ApplyAbilityEffect(level);
    }

    private bool IsRow() {
        return (positionType == PositionType.Row && !isRandom) || IsCreateSpecificBoardGem();
    }

    private bool IsColumn() {
        return (positionType == PositionType.Column && !isRandom) || IsCreateSpecificBoardGem();
    }

    private IList ValidRows() {
        return Enumerable.Range(0, Singleton<Boot>.Instance.GameStore.BoardConfig.Height).ToList();
    }

    private IList ValidColumns() {
        return Enumerable.Range(0, Singleton<Boot>.Instance.GameStore.BoardConfig.Width).ToList();
    }

    private bool ShowNoOfGems() {
        return !IsCreateSpecificBoardGem();
    }

    /// <summary>
    /// Collects, row by row, every cell whose gem matches gemToBeReplaced according to
    /// Board.IsSameType.
    /// </summary>
    private List<Vector2Int> GetGemsInBoard(GemScriptableObject gemType) {
        var positions = new List<Vector2Int>();
        int boardWidth = Singleton<Boot>.Instance.GameStore.board.Width;
        int boardHeight = Singleton<Boot>.Instance.GameStore.board.Height;

        for (int row = 0; row < boardHeight; row++) {
            for (int col = 0; col < boardWidth; col++) {
                IGemSimulation gemSimulation =
                    Singleton<Boot>.Instance.GameStore.gemSimulationState[col, row];
                if (Board.IsSameType(gemToBeReplaced, gemSimulation)) {
                    positions.Add(new Vector2Int(col, row));
                }
            }
        }

        return positions;
    }

    private List<Vector2Int> GetGemsInColumn(GemScriptableObject gemType, int col) {
        var positions = new List<Vector2Int>();
        int boardHeight = Singleton<Boot>.Instance.GameStore.board.Height;

        for (int row = 0; row < boardHeight; row++) {
            IGemSimulation gemSimulation =
                Singleton<Boot>.Instance.GameStore.gemSimulationState[col, row];
            if (Board.IsSameType(gemToBeReplaced, gemSimulation)) {
                positions.Add(new Vector2Int(col, row));
            }
        }

        return positions;
    }

    private List<Vector2Int> GetGemsInRow(GemScriptableObject gemType, int row) {
        var positions = new List<Vector2Int>();
        int boardWidth = Singleton<Boot>.Instance.GameStore.board.Width;

        for (int col = 0; col < boardWidth; col++) {
            IGemSimulation gemSimulation =
                Singleton<Boot>.Instance.GameStore.gemSimulationState[col, row];
            if (Board.IsSameType(gemToBeReplaced, gemSimulation)) {
                positions.Add(new Vector2Int(col, row));
            }
        }

        return positions;
    }

    /// <summary>
    /// Builds a random order of all column indices by inserting each smaller index at a random
    /// spot. For width 3, it starts with [2], inserts 1 at index 0 or 1, then inserts 0 at index 0
    /// to 2, giving some permutation of 0, 1, 2.
    /// </summary>
    private int FindRandomColumnWithGem(GemScriptableObject gemType) {
        int boardWidth = Singleton<Boot>.Instance.GameStore.board.Width;
        int boardHeight = Singleton<Boot>.Instance.GameStore.board.Height;

        int count = boardWidth - 1;
        
        var shuffle = new List<int>();
        shuffle.Add(count);
        for (; count > 0; count--) {
            // Random.value can be 1.0, which gives an index equal to Count; Insert accepts that as
            // an append.
            var next = (int)(UnityEngine.Random.value * shuffle.Count);

            shuffle.Insert(next, count - 1);
        }

        // Returns the first column in that order holding a replaceable gem of the target type, so
        // any such column can be chosen; if there is none, colNo is returned.
        for (int shuffleIndex = 0; shuffleIndex < shuffle.Count; shuffleIndex++) {
            int col = shuffle[shuffleIndex];
            for (int row = 0; row < boardHeight; row++) {
                IGemSimulation gemSimulation =
                    Singleton<Boot>.Instance.GameStore.gemSimulationState[col, row];
                if (Board.IsSameType(gemToBeReplaced, gemSimulation) && gemSimulation.CanBeReplaced) {
                    return col;
                }
            }
        }

        return colNo;
    }

    /// <summary>
    /// Same random scan as FindRandomColumnWithGem, but over row indices, falling back to rowNo.
    /// </summary>
    private int FindRandomRowWithGem(GemScriptableObject gemType) {
        int boardWidth = Singleton<Boot>.Instance.GameStore.board.Width;
        int boardHeight = Singleton<Boot>.Instance.GameStore.board.Height;

        var count = boardHeight - 1;

        var shuffle = new List<int>();
        shuffle.Add(count);
        for (; count > 0; count--) {
            var next = (int)(UnityEngine.Random.value * shuffle.Count);

            shuffle.Insert(next, count - 1);
        }

        for (int shuffleIndex = 0; shuffleIndex < shuffle.Count; shuffleIndex++) {
            int row = shuffle[shuffleIndex];
            for (int col = 0; col < boardWidth; col++) {
                IGemSimulation gemSimulation =
                    Singleton<Boot>.Instance.GameStore.gemSimulationState[col, row];
                if (Board.IsSameType(gemToBeReplaced, gemSimulation) && gemSimulation.CanBeReplaced) {
                    return row;
                }
            }
        }

        return rowNo;
    }
}
