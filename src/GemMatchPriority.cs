/// <summary>
/// Kinds of match a gem can take part in, by length or by shape.
/// </summary>
public enum GemMatchPriority
{
	Match3,
	Match4,
	Match5,
	Match6,
	Match7,
	Match2X2,
	MatchT
}
