/// <summary>
/// A trait that one pet holds, at a rating.
/// </summary>
public class Trait
{
    private readonly PlayerEntity owner;

    public TraitObject TraitObject { get; }
    public int TraitRating { get; }

    public Trait(TraitObject traitObject, int traitRating, PlayerEntity owner)
    {
        TraitObject = traitObject;
        TraitRating = traitRating;
        this.owner = owner;
    }

    /// <summary>
    /// The level the effect works at: the pet's level plus the rating's bonus.
    /// </summary>
    private int EffectLevel => owner.Level + TraitObject.EffectPowerPerRating[TraitRating].currentBonus;

    /// <summary>
    /// The value the trait gives its pet now; 0 when its effect shows no number.
    /// </summary>
    public float GetAppliedValue()
    {
        return TraitObject.EffectPowerPerRating[TraitRating].effect.GetEffectDescriptionValue(EffectLevel) ?? 0f;
    }

    public void ApplyTrait()
    {
        TraitObject.EffectPowerPerRating[TraitRating].effect.Apply(owner.PlayerId, EffectLevel);
    }
}
