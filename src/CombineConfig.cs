/*
 * An asset of gem combination rules. A lookup returns the index of the first rule whose gem list
 * holds both given gems, and that index is then used to fetch the rule's effects. A result of -1
 * means a gem was null or no rule matched.
 */
using System.Collections.Generic;

using Sirenix.OdinInspector;
using Sirenix.Serialization;

using UnityEngine;

[CreateAssetMenu(menuName = "Puzzle/CombineConfig")]
public class CombineConfig : SerializedScriptableObject
{
    [OdinSerialize]
    private List<CombineObject> combineScriptableObjects = new List<CombineObject>();

    public int DoesCombine(GemScriptableObject gem1, GemScriptableObject gem2)
    {
        if (gem1 == null || gem2 == null)
        {
            return -1;
        }
 
        // Rules are checked in list order, so when several match, the earliest wins.
        for (int i = 0; i < combineScriptableObjects.Count; i++)
        {
            if (combineScriptableObjects[i].DoesCombine(gem1, gem2))
            {
                return i;
            }
        }

        return -1;
    }

    public List<BaseEffectScriptable> GetCombineEffects(int index)
    {
        // The index must come from a DoesCombine call that succeeded, so a -1 result is not valid
        // here.
        return combineScriptableObjects[index].CombineEffects;
    }
}

[System.Serializable]
public class CombineObject
{
    [UnityEngine.SerializeField]
    private List<GemScriptableObject> combinesWith;

    [ShowInInspector]
    public List<BaseEffectScriptable> CombineEffects => combineEffects;

    [UnityEngine.SerializeField]
    private List<BaseEffectScriptable> combineEffects = new List<BaseEffectScriptable>();

    /// <summary>
    /// Walks combinesWith once. gemA is filled by an entry equal to gem1, and gemB by a different
    /// entry equal to gem2, so the order of the pair does not matter. For example, [red, blue]
    /// matches (red, blue) and (blue, red) alike. A pair of the same gem, such as two reds, needs
    /// red listed twice.
    /// </summary>
    public bool DoesCombine(GemScriptableObject gem1, GemScriptableObject gem2)
    {
        GemScriptableObject gemA = null;
        GemScriptableObject gemB = null;
        foreach (var gem in combinesWith)
        {
            if (gemA == false && gem == gem1)
            {
                gemA = gem1;
            }
            else if(gemB == false && gem == gem2)
            {
                gemB = gem2;
            }

            if (gemA && gemB)
                break;
        }

        return gemA && gemB;
    }
}
