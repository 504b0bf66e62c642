/*
 * Item component holding a single inspector-set float Amount.
 */
using UnityEngine;

public class ReduceCatchResistanceComponent : BaseItemComponentScriptable
{
    public float Amount => amount;

    [SerializeField]
    private float amount;
}
