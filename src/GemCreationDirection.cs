/// <summary>
/// Directions in which a gem may be created, including no direction at all.
/// </summary>
public enum GemCreationDirection
{
	NoDirection,
	Left,
	Right,
	Up,
	Down
}
