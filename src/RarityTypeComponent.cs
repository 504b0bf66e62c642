/*
 * Item component that stores an inspector-set rarity value.
 */
using UnityEngine;

public class RarityTypeComponent : BaseItemComponentScriptable
{
    public RarityType Rarity => rarity;

    [SerializeField]
    private RarityType rarity;
}
