/*
 * Asset for one Ftue step, made of a list of conditions plus narrative sequences for entering and
 * exiting. Initialize passes the success callback to each condition, and IsSuccessful reports
 * whether every condition has succeeded.
 */
using System.Collections.Generic;
using System.Linq;

using JetBrains.Annotations;

using Sirenix.OdinInspector;
using Sirenix.Utilities;

using UnityEngine;

[CreateAssetMenu(menuName = "Ftue/Ftue")]
public class FtueScriptableObject : SerializedScriptableObject
{
    [HideInInspector, SerializeField]
    protected string ftueId;
    [SerializeField, NotNull]
    protected List<BaseFtueConditionScriptable> conditions = new List<BaseFtueConditionScriptable>();
    [SerializeField, NotNull]
    public FtueNarrativeTextSequence OnEnterNarrativeSequence;
    [SerializeField, NotNull]
    public FtueNarrativeTextSequence OnExitNarrativeSequence;
    #region Properties
    public string FtueId => ftueId;
    #endregion
    #region Class functions
    /// <summary>
    /// With no conditions the callback runs immediately; otherwise each condition receives it, so
    /// with three conditions it may run three times, once per success.
    /// </summary>
    public void Initialize(System.Action onSuccessCallback)
    {
        if (!conditions.Any())
        {
            onSuccessCallback();
        }
        foreach (var condition in conditions)
        {
            condition.Initialize(onSuccessCallback);
        }
    }

    /// <summary>
    /// An empty condition list counts as successful.
    /// </summary>
    public bool IsSuccessful()
    {
        foreach (var condition in conditions)
        {
            if (!condition.IsSuccessful)
            {
                return false;
            }
        }
        return true;
    }
    #endregion
}
