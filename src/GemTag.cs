/// <summary>
/// Tags a gem carries in its GemTags set, added and removed through AddGemTag and RemoveGemTag.
/// </summary>
public enum GemTag
{
	BurningNormal,
	BurningHigh,
	Chained,
	SlimePetCreatedFrom,
	SlimePetCreatedTo,
	Highlighted
}
