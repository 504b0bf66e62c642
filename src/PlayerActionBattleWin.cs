/*
 * Battle action subtype for a win; it adds no fields.
 */
using JetBrains.Annotations;

public class PlayerActionBattleWin : PlayerActionBattle
{

}
