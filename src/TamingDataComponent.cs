/*
 * Item component holding catch effectiveness and a 1 to 5 food level range; TamingFoodLevel
 * returns the larger end, so (2, 4) gives 4.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class TamingDataComponent : BaseItemComponentScriptable
{
    [SerializeField]
    private float catchEffectiveness = 1.0f;
    [SerializeField, MinMaxSlider(1, 5, false)]
    private Vector2Int tamingFoodLevel = new Vector2Int(1, 1);

    public float CatchEffectiveness => catchEffectiveness;
    public int TamingFoodLevel => Mathf.Max(tamingFoodLevel.x, tamingFoodLevel.y);
}
