// SKELETON: compile shell, to be replaced by the real implementation.
public struct TwoDimensionalIndex {
    private int x, y;
    public TwoDimensionalIndex(int x, int y) { this.x = x; this.y = y; }
    public int this[int i] { get { return i == 0 ? x : y; } set { if (i == 0) x = value; else y = value; } }
    public static bool operator ==(TwoDimensionalIndex a, TwoDimensionalIndex b) { return a.x == b.x && a.y == b.y; }
    public static bool operator !=(TwoDimensionalIndex a, TwoDimensionalIndex b) { return !(a == b); }
    public override bool Equals(object o) { return o is TwoDimensionalIndex && this == (TwoDimensionalIndex)o; }
    public override int GetHashCode() { return x * 397 ^ y; }
}
