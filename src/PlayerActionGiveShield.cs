/*
 * Shield action data: an increment, a shield value and a flag for absorbing final damage.
 */
using JetBrains.Annotations;

public class PlayerActionGiveShield : PlayerAction
{
    public string Id;
    public int ShieldIncrement;
    public int Shield;
    public bool DoesShieldAbsorbFinalDamage;
}
