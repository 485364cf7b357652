using UnityEngine;

/// <summary>
/// The footprint of an object on the path manager's grids: flt_gridX cells along the object's right
/// and flt_gridY cells along its forward, centred on its position and turned with its yaw. The path
/// thread reads it, so the position, yaw and mover are cached on the main thread and no member here
/// calls the engine.
/// </summary>
public class cscr_GridObject : MonoBehaviour {

    /// <summary>
    /// Decides which grids the footprint blocks (cscr_PathManager.PlaceOnGrid).
    /// </summary>
    public enum GridType {
        Pirate,
        Marine,
        Civilian,
        Helicopter,
        Rubberboat,
        SpawnBox,
        Obstacle
    }

    public GridType Type;

    /// <summary>
    /// Footprint in cells of cscr_PathManager.flt_cellSize world units.
    /// </summary>
    public float flt_gridX = 1;
    public float flt_gridY = 1;

    /// <summary>
    /// The position as of this object's last Update.
    /// </summary>
    public Vector3 WorldPosition { get; private set; }

    /// <summary>
    /// The mover on the same object, or null.
    /// </summary>
    public cscr_MovingGridObject Mover { get; private set; }
    public bool HasMover { get; private set; }

    Transform _transform;
    // Sine and cosine of the yaw, cached with the position.
    float flt_sin;
    float flt_cos = 1;

    void Awake() {
        _transform = transform;
        CacheMover();
        CachePosition();
    }

    /// <summary>
    /// A mover added after this component (its RequireComponent adds this one first) is found
    /// here.
    /// </summary>
    void Start() {
        CacheMover();
    }

    void Update() {
        CachePosition();
    }

    void CacheMover() {
        Mover = GetComponent<cscr_MovingGridObject>();
        HasMover = Mover != null;
    }

    void CachePosition() {
        WorldPosition = _transform.position;

        float yaw = _transform.eulerAngles.y * Mathf.Deg2Rad;
        flt_sin = Mathf.Sin(yaw);
        flt_cos = Mathf.Cos(yaw);
    }

    /// <summary>
    /// Whether a world point lies on the footprint, edges included; height is ignored.
    /// </summary>
    public bool IsInsideMe(Vector3 worldPoint) {
        float dx = worldPoint.x - WorldPosition.x;
        float dz = worldPoint.z - WorldPosition.z;

        // Into the object's frame: right is (cos, -sin) and forward (sin, cos) for a yaw turning
        // clockwise seen from above.
        float right = dx * flt_cos - dz * flt_sin;
        float forward = dx * flt_sin + dz * flt_cos;

        return Mathf.Abs(right) <= flt_gridX * cscr_PathManager.flt_cellSize / 2f
            && Mathf.Abs(forward) <= flt_gridY * cscr_PathManager.flt_cellSize / 2f;
    }

    /// <summary>
    /// The centre of the cell nearest to <paramref name="from"/> on the footprint grown by
    /// <paramref name="margin"/>. A circular margin is a circle of its radius around the centre; a
    /// rectangular one grows the unturned footprint in whole cells around the centre cell. When that
    /// cell is blocked (255) in <paramref name="grid"/>, the free cell nearest to
    /// <paramref name="from"/> in the first ring around it that has one is taken instead, up to
    /// <paramref name="int_searchRange"/> rings; 0 keeps the blocked cell.
    /// </summary>
    public Vector3 GetClosestPointToThis(Vector3 from, cscr_GridObjectRadius margin, byte[,] grid, int int_searchRange = 4) {
        cscr_PathManager pm = cscr_PathManager.Instance;
        TwoDimensionalIndex start = pm.WorldToGrid(from);
        TwoDimensionalIndex cell;

        if (margin.circular) {
            Vector3 offset = (from - WorldPosition).SetY(0);
            float radius = margin.radius * cscr_PathManager.flt_cellSize;
            if (offset.magnitude > radius)
                offset = offset.normalized * radius;

            cell = pm.WorldToGrid(WorldPosition + offset);
        } else {
            // A footprint of 3 cells with no margin covers the centre cell and one on each side;
            // the helper's upper bound is x + width.
            TwoDimensionalIndex centre = pm.WorldToGrid(WorldPosition);
            int halfX = Mathf.FloorToInt(flt_gridX / 2f + margin.xWidth);
            int halfY = Mathf.FloorToInt(flt_gridY / 2f + margin.yWidth);

            cell = pm.GetClosestGridPosition(start, centre[0] - halfX, centre[1] - halfY, halfX * 2, halfY * 2);
        }
        cell = pm.GetClosestGridPosition(cell);

        if (grid[cell[0], cell[1]] == 255) {
            for (int ring = 1; ring <= int_searchRange; ring++) {
                TwoDimensionalIndex best = cell;
                int bestDistance = int.MaxValue;

                for (int x = -ring; x <= ring; x++) {
                    for (int y = -ring; y <= ring; y++) {
                        if (Mathf.Abs(x) != ring && Mathf.Abs(y) != ring)
                            continue;

                        TwoDimensionalIndex candidate = new TwoDimensionalIndex(cell[0] + x, cell[1] + y);
                        if (!pm.IsInsideGrid(candidate) || grid[candidate[0], candidate[1]] == 255)
                            continue;

                        int dx = candidate[0] - start[0];
                        int dy = candidate[1] - start[1];
                        if (dx * dx + dy * dy < bestDistance) {
                            bestDistance = dx * dx + dy * dy;
                            best = candidate;
                        }
                    }
                }

                if (bestDistance != int.MaxValue) {
                    cell = best;
                    break;
                }
            }
        }

        return pm.GridToWorld(cell);
    }

    /// <summary>
    /// The unturned footprint in world units: x and y are the world x and z of its lower corner.
    /// </summary>
    public Rect GetRect() {
        float width = flt_gridX * cscr_PathManager.flt_cellSize;
        float height = flt_gridY * cscr_PathManager.flt_cellSize;

        return new Rect(WorldPosition.x - width / 2f, WorldPosition.z - height / 2f, width, height);
    }
}
