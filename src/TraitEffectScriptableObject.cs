using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// The effect a trait puts on its pet at the start of a battle.
/// </summary>
[CreateAssetMenu(menuName = "Trait/TraitEffect")]
public class TraitEffectScriptableObject : SerializedScriptableObject
{
    [SerializeField]
    private BaseEffectScriptable effect;

    /// <summary>
    /// Null when the effect shows no number.
    /// </summary>
    public float? GetEffectDescriptionValue(int level)
    {
        return effect.GetEffectDescriptionValue(level);
    }

    public void Apply(string playerId, int level)
    {
        effect.Initialize(playerId, level);
        effect.ApplyAbilityEffect(level);
    }
}
