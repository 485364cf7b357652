/// <summary>
/// A cell of the path manager's grids: index 0 is x, index 1 is y (the world z axis). A value type,
/// so a copy can be changed without touching the original.
/// </summary>
public struct TwoDimensionalIndex {
    private int x;
    private int y;

    public TwoDimensionalIndex(int x, int y) {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// 0 is x; any other index is y.
    /// </summary>
    public int this[int i] {
        get { return i == 0 ? x : y; }
        set {
            if (i == 0)
                x = value;
            else
                y = value;
        }
    }

    public static bool operator ==(TwoDimensionalIndex a, TwoDimensionalIndex b) {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(TwoDimensionalIndex a, TwoDimensionalIndex b) {
        return !(a == b);
    }

    public override bool Equals(object obj) {
        return obj is TwoDimensionalIndex && this == (TwoDimensionalIndex) obj;
    }

    public override int GetHashCode() {
        return (x * 397) ^ y;
    }
}
