// SKELETON: compile shell, to be replaced by the real implementation.
[System.Serializable]
public struct cscr_GridObjectRadius {
    public bool circular; public float radius, xWidth, yWidth;
    public cscr_GridObjectRadius(float radius) { circular = true; this.radius = radius; xWidth = yWidth = 0; }
    public static readonly cscr_GridObjectRadius Zero = new cscr_GridObjectRadius();
    public static bool operator ==(cscr_GridObjectRadius a, cscr_GridObjectRadius b) { throw new System.NotImplementedException(); }
    public static bool operator !=(cscr_GridObjectRadius a, cscr_GridObjectRadius b) { throw new System.NotImplementedException(); }
    public override bool Equals(object o) { throw new System.NotImplementedException(); }
    public override int GetHashCode() { throw new System.NotImplementedException(); }
}
