/// <summary>
/// Two kinds of assault, numbered zero and one by declaration order.
/// </summary>
public enum AssaultType {
	Helicopter,
	Rubberboat,
}
