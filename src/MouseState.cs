/// <summary>
/// Two mouse states; Entered is zero and so the default.
/// </summary>
public enum MouseState {
	Entered,
	Exited,
}
