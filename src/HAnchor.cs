/// <summary>
/// Horizontal alignment choices; Left is zero and so the default value.
/// </summary>
public enum HAnchor {
	Left,
	Middle,
	Right
}
