/*
 * Item component listing the effects an item applies, along with source and target player
 * references; Item only creates a BattleItem when an asset has this component.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ItemEffectComponent : BaseItemComponentScriptable
{
    [SerializeField]
    private List<BaseEffectScriptable> itemEffects = new List<BaseEffectScriptable>();
    [SerializeField]
    private PlayerReference sourcePlayer;
    [SerializeField]
    private PlayerReference targetPlayer;

    public List<BaseEffectScriptable> ItemEffects => itemEffects;

    public PlayerReference SourcePlayer => sourcePlayer;

    public PlayerReference TargetPlayer => targetPlayer;
}
