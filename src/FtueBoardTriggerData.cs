/*
 * Base data for a board trigger: an ID, a flag for dimming the board, the battle number it starts
 * from, a narrative sequence and related item assets. This class has no asset menu entry; its
 * subclasses declare their own and add further fields.
 */
using System.Collections.Generic;

using JetBrains.Annotations;

using Sirenix.OdinInspector;
using Sirenix.Utilities;

using UnityEngine;

public class FtueBoardTriggerData : ScriptableObject
{
    #region exposed variables
    /// <summary>
    /// Read-only in the inspector and never assigned anywhere in this class.
    /// </summary>
    [SerializeField, ReadOnly]
    private string guid;
    [SerializeField]
    private bool shouldDimBoardIfPossible = true;
    [SerializeField]
    private int triggerFromBattleNum;
    [SerializeField, NotNull]
    private FtueNarrativeTextSequence ftueNarrativeSequence = null;

    [SerializeField]
    private List<ItemScriptableObject> itemScript = new List<ItemScriptableObject>();
    #endregion
    #region Properties
    public string Guid => guid;
    /// <summary>
    /// Returns the live serialized list.
    /// </summary>
    public List<ItemScriptableObject> ItemScript => itemScript;
    public FtueNarrativeTextSequence FtueNarrativeSequence => ftueNarrativeSequence;
    public bool ShouldDimBoardIfPossible => shouldDimBoardIfPossible;
    public int TriggerFromBattleNum => triggerFromBattleNum;
    #endregion
   
}
