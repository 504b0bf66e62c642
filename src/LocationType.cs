/// <summary>
/// Points on a transform that a position can refer to: ground, center or head.
/// </summary>
public enum LocationType
{
	Ground,
	Center,
	Head
}
