/*
 * Battle action subtype for a loss; it adds no fields.
 */
using JetBrains.Annotations;

public class PlayerActionBattleLose : PlayerActionBattle
{

}
