/// <summary>
/// Vertical alignment choices; Top is zero and so the default.
/// </summary>
public enum VAnchor {
	Top,
	Middle,
	Bottom
}
