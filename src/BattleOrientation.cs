/// <summary>
/// Directions a character can face in battle, relative to the camera.
/// </summary>
public enum BattleOrientation
{
	FacingCamera,
	FacingAwayFromCamera,
	FacingLeft,
	FacingRight,
	FacingLeftAttackUp
}
