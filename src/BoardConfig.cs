/*
 * Holds the editable settings for one puzzle board: its size, extra buffer rows, match priorities,
 * hint timings, the gem and mana sets, and an optional preset layout. Callers read these values
 * through properties. Most are read-only, though Width, Height and Gems can also be set. The
 * VisualWidth and VisualHeight constants describe the fixed area that BoardControl fits smaller
 * boards into.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "Board", menuName = "Puzzle/BoardConfig")]
public class BoardConfig : SerializedScriptableObject
{
    [SerializeField]
    private int width;
    [SerializeField]
    private int height;
    [SerializeField]
    private int bufferHeight;
    [SerializeField]
    private List<GemMatchPriority> matchPriority;
    [SerializeField]
    private float timeToShowHint;
    [SerializeField]
    private float hintInterval;
    
    /// <summary>
    /// Allocated as 8 by 8 whatever Width and Height hold; the inspector table draws each cell
    /// through the method named in the attribute.
    /// </summary>
    [TableMatrix(HorizontalTitle = "Initial BoardState", DrawElementMethod = "DrawGemScriptElement", SquareCells = true)]
    public GemScriptableObject[,] InitialBoard = new GemScriptableObject[8, 8];

    public int Width
    {
        get => width;
        set => width = value;
    }

    public int Height
    {
        get => height;
        set => height = value;
    }

    /// <summary>
    /// Playable rows plus buffer rows, so height 7 with bufferHeight 3 gives 10.
    /// </summary>
    public int TotalHeight => height + bufferHeight;

    public List<GemScriptableObject> Gems
    {
        get => gems;
        set => gems = value;
    }

    public List<GemScriptableObject> EnemyGems => enemyGems;
    public IEnumerable<ManaScriptableObject> ManaScriptableObjects => manaScriptableObjects;
    public bool UseInitialBoard => useInitialBoard;
    public float TimeToShowHint => timeToShowHint;
    public float HintInterval => hintInterval;

    private IList<GemMatchPriority> _matchPriority;
    
    /// <summary>
    /// Built on first read and then cached, so every later call returns the same read-only wrapper,
    /// which reflects the serialized list rather than copying it.
    /// </summary>
    public IList<GemMatchPriority> MatchPriority => _matchPriority ?? (_matchPriority = matchPriority.AsReadOnly());

    // In game combat dimension
    public const int VisualWidth = 8;
    /// <summary>
    /// BoardControl fits a smaller board into this 8 by 7 area when it places the collider and maps
    /// positions to cells.
    /// </summary>
    public const int VisualHeight = 7;

    [SerializeField]
    private List<GemScriptableObject> gems = new List<GemScriptableObject>();
    
    [SerializeField]
    private List<ManaScriptableObject> manaScriptableObjects = new List<ManaScriptableObject>();
    
    [SerializeField]
    private List<GemScriptableObject> enemyGems = new List<GemScriptableObject>();
    
    [SerializeField]
    private bool useInitialBoard;
}
