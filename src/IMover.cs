/// <summary>
/// Contract for anything that exposes a grid object through a read-only property.
/// </summary>
public interface IMover {
	cscr_GridObject GridObject { get; }
}
