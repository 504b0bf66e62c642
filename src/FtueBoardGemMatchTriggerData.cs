/*
 * Board trigger data that lists gem assets and a required match count, which defaults to zero.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Ftue/FtueBoardGemMatchTriggerData")]
public class FtueBoardGemMatchTriggerData : FtueBoardTriggerData
{
    [SerializeField] private GemScriptableObject[] gems;
    [SerializeField] private int requiredMatchCount = 0;

    #region Properties
    public GemScriptableObject[] GemScripts => gems;
    public int RequiredMatchCount => requiredMatchCount;
    #endregion
}
