/// <summary>
/// Three size units numbered zero to two; Pixels is the default.
/// </summary>
public enum SizeFormat {
	Pixels,
	Percentages,
	ScreenPercentages,
}
