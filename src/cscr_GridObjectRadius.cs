/// <summary>
/// A margin around a grid object, in grid cells (5 world units each): a circle of radius around the
/// object's centre, or the footprint grown by xWidth and yWidth on each side.
/// </summary>
[System.Serializable]
public struct cscr_GridObjectRadius {
    public bool circular;
    public float radius;
    public float xWidth;
    public float yWidth;

    /// <summary>
    /// No margin at all: the footprint itself.
    /// </summary>
    public static readonly cscr_GridObjectRadius Zero = new cscr_GridObjectRadius();

    /// <summary>
    /// A circular margin.
    /// </summary>
    public cscr_GridObjectRadius(float radius) {
        circular = true;
        this.radius = radius;
        xWidth = 0;
        yWidth = 0;
    }

    public static bool operator ==(cscr_GridObjectRadius a, cscr_GridObjectRadius b) {
        return a.circular == b.circular && a.radius == b.radius && a.xWidth == b.xWidth && a.yWidth == b.yWidth;
    }

    public static bool operator !=(cscr_GridObjectRadius a, cscr_GridObjectRadius b) {
        return !(a == b);
    }

    public override bool Equals(object obj) {
        return obj is cscr_GridObjectRadius && this == (cscr_GridObjectRadius) obj;
    }

    public override int GetHashCode() {
        return circular.GetHashCode() ^ radius.GetHashCode() ^ (xWidth.GetHashCode() * 397) ^ (yWidth.GetHashCode() * 7919);
    }
}
