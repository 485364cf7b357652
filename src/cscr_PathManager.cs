using System;
using System.Collections;
using System.Threading;

using UnityEngine;

/// <summary>
/// Owns the square occupancy grids and a coroutine that redraws them and replans every
/// mover's route.
/// </summary>
public sealed class cscr_PathManager : MonoBehaviour {

    public static cscr_PathManager Instance { get; private set; }

    /// <summary>
    /// How often (in seconds) should the path data be updated?
    /// </summary>
    public float flt_updateInterval = 0.5f;
    /// <summary>
    /// Every 5 units represents one grid unit.
    /// </summary>
    public const float flt_cellSize = 5f;
    /// <summary>
    /// Should the grid be drawn under the Ocean mesh?
    /// </summary>
    public bool bool_drawGrid = false;

    /// <summary>
    /// Pirate Grid that contains positional information about all Player Pirates' locations.
    /// 
    /// 0       => Free
    /// 0 &gt; n &lt; 255 => Essentially Free
    /// 255     => Blocked Off
    /// </summary>
    public byte[,] grid_pirates;
    /// <summary>
    /// Marine Grid that contains positional information about all Marines' and Civilians' locations.
    /// 
    /// 0       => Free
    /// 255     => Blocked Off
    /// </summary>
    public byte[,] grid_marines;
    /// <summary>
    /// Civilian Grid that contains positional information about all Civilians' locations.
    /// 
    /// 0       => Free
    /// 255     => Blocked Off
    /// </summary>
    public byte[,] grid_civilians;

    /// <summary>
    /// Zodiac Grid that contains positional information about all Rubberboats' locations.
    /// 
    /// 0       => Free
    /// 255     => Blocked Off
    /// </summary>
    public byte[,] grid_zodiacs;

    /// <summary>
    /// Helicopter Grid that contains positional information about all Helicopters' locations.
    /// 
    /// 0       => Free
    /// 255     => Blocked Off
    /// </summary>
    public byte[,] grid_helis;

    Thread pathThread;

    Vector3 worldPosition;
    Transform _transform;

    public bool canRun = false;

    TwoDimensionalIndex[] corners = new TwoDimensionalIndex[2];
    
    /// <summary>
    /// Centres the grid on the transform; with 64 cells per side it is 64/2*5 - 2.5 = 157.5.
    /// </summary>
    Vector3 Offset {
        get { return new Vector3((grid_pirates.GetLength(0) / 2f * flt_cellSize) - flt_cellSize / 2, 0, grid_pirates.GetLength(1) / 2f * flt_cellSize - flt_cellSize / 2); }
    }

    void Awake()
    {
        CreateNewGrid();

        Instance = this;
        _transform = transform;
        canRun = false;
    }

    System.Collections.IEnumerator Start()
    {
        while (cscr_Mission.CurrentMission == null) yield return null;

        // The water border cells become blocked rows and columns each time ClearGrid runs; they are
        // taken against the grid's own position, which Update may not have read yet.
        worldPosition = _transform.position;
        corners[0] = WorldToGrid(cscr_Util.waterBorders[0]);
        corners[1] = WorldToGrid(cscr_Util.waterBorders[1]);

        while (cscr_Mission.CurrentMission.MissionState == MissionState.BRIEFING_OR_ARMORY) yield return null;

        // The passes start once the mission has finished initializing, so unit lists exist before
        // the first pass. They run on the game clock: the thread's interval is wall-clock time, which
        // a host stepping frames faster than real time does not keep.
        canRun = true;
        StartCoroutine(RunCoroutine());
    }

    void OnDestroy()
    {
        if (pathThread != null)
            pathThread.Abort();
    }

    void Update() {
        worldPosition = _transform.position;
    }

    void OnValidate()
    {
        CreateNewGrid();
    }

    private void RunThread() {
        try
        {
            while (true)
            {
                RunOnce();
                // The interval is read on every loop, so changes take effect on the next sleep.
                Thread.Sleep((int)(flt_updateInterval * 1000));
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Thread exception!" + "\n" + e);
        }
    }
    
    IEnumerator RunCoroutine() {
        while (true) {
            RunOnce();
            yield return new WaitForSeconds(flt_updateInterval);
        }
    }
    
    /// <summary>
    /// Grids are cleared before canRun is checked, so a paused manager leaves only the border
    /// walls.
    /// </summary>
    void RunOnce() {
        ClearGrid();

        if (!canRun)
            return;

        for (int i = 0; i < cscr_Armory.Instance.ChosenUnits.Length; i++)
            PlaceOnGrid(cscr_Armory.Instance.ChosenUnits[i].GridObject);
        for (int i = 0; i < cscr_ObjectCache.Instance.roc_civUnits.Count; i++)
            PlaceOnGrid(cscr_ObjectCache.Instance.roc_civUnits[i].GridObject);
        for (int i = 0; i < cscr_ObjectCache.Instance.roc_obstacles.Count; i++)
            PlaceOnGrid(cscr_ObjectCache.Instance.roc_obstacles[i].GridObject);


        // Wrecks add weight without blocking: the centre gets +5 and neighbours are raised to at
        // least the centre's old value +4, capped at 255; a wreck off the grid adds nothing.
        for (int i = 0; i < cscr_ObjectCache.Instance.roc_wrecks.Count; i++) {
            TwoDimensionalIndex pos = WorldToGrid(cscr_ObjectCache.Instance.roc_wrecks[i].WorldPosition);
            if (!IsInsideGrid(pos))
                continue;

            byte centreWeight = grid_pirates[pos[0], pos[1]];
            grid_pirates[pos[0], pos[1]] = (byte)Mathf.Min(255, centreWeight + 5);

            byte neighbourWeight = (byte) Mathf.Min(255, centreWeight + 4);
            // Neighbours off the grid are skipped, and a higher neighbour (a blocked 255) keeps its
            // value.
            RaiseWeight(pos[0] - 1, pos[1] - 1, neighbourWeight);
            RaiseWeight(pos[0] - 1, pos[1] + 0, neighbourWeight);
            RaiseWeight(pos[0] - 1, pos[1] + 1, neighbourWeight);
            RaiseWeight(pos[0] + 0, pos[1] - 1, neighbourWeight);
            RaiseWeight(pos[0] + 0, pos[1] + 1, neighbourWeight);
            RaiseWeight(pos[0] + 1, pos[1] - 1, neighbourWeight);
            RaiseWeight(pos[0] + 1, pos[1] + 0, neighbourWeight);
            RaiseWeight(pos[0] + 1, pos[1] + 1, neighbourWeight);
        }

        // Replanning runs after all grids are filled, so routes see this pass's occupancy.
        for(int i = 0; i < cscr_ObjectCache.Instance.roc_aiUnits.Count; i++) {
            cscr_AIUnit b = cscr_ObjectCache.Instance.roc_aiUnits[i];
            if (b.GridObject.HasMover)
                b.GridObject.Mover.UpdatePath();
        }
        for (int i = 0; i < cscr_Armory.Instance.ChosenUnits.Length; i++)
        {
            cscr_PlayerUnit b = cscr_Armory.Instance.ChosenUnits[i];
            if (b.GridObject.HasMover)
                b.GridObject.Mover.UpdatePath();
        }
        for (int i = 0; i < cscr_ObjectCache.Instance.roc_civUnits.Count; i++)
        {
            cscr_CivilianUnit b = cscr_ObjectCache.Instance.roc_civUnits[i];
            if (b.GridObject.HasMover)
                b.GridObject.Mover.UpdatePath();
        }
        for (int i = 0; i < cscr_ObjectCache.Instance.roc_rubberboats.Count; i++)
        {
            cscr_Rubberboat b = cscr_ObjectCache.Instance.roc_rubberboats[i];
            if (b.GridObject.HasMover)
                b.GridObject.Mover.UpdatePath();
        }
    }
    
    void RaiseWeight(int x, int y, byte weight) {
        if (IsInsideGrid(new TwoDimensionalIndex(x, y)))
            grid_pirates[x, y] = (byte)Mathf.Max(grid_pirates[x, y], weight);
    }

    void PlaceOnGrid(cscr_GridObject agent) {
        int maximum = Mathf.CeilToInt(Mathf.Max(agent.flt_gridX, agent.flt_gridY));

        TwoDimensionalIndex gridPosition = WorldToGrid(agent.WorldPosition);
        
        // Odd sizes start one cell earlier so the scanned box still covers the footprint around
        // the centre cell.
        int inverse = (maximum & 1) == 1 ? -1 : 0;
        for (int x = inverse; x < maximum + 1; x++) {
            for (int y = inverse; y < maximum + 1; y++) {
                TwoDimensionalIndex cellPosition = gridPosition;

                cellPosition[0] += -Mathf.FloorToInt(maximum/2f) + x;
                cellPosition[1] += -Mathf.FloorToInt(maximum/2f) + y;

                if (!IsInsideGrid(cellPosition))
                    continue;

                // BOX!
                if (agent.IsInsideMe(GridToWorld(cellPosition))) {
                    // Each unit type blocks the grid other units plan on; obstacles block every
                    // grid except the helicopter one.
                    switch (agent.Type) {
                        case cscr_GridObject.GridType.Pirate:
                            break;

                        case cscr_GridObject.GridType.Marine:
                            grid_pirates[cellPosition[0], cellPosition[1]] = 255;
                            break;

                        case cscr_GridObject.GridType.Civilian:
                            grid_marines[cellPosition[0], cellPosition[1]] = 255;
                            break;

                        case cscr_GridObject.GridType.Helicopter:
                            break;

                        case cscr_GridObject.GridType.Rubberboat:
                            break;

                        case cscr_GridObject.GridType.SpawnBox:
                            break;

                        case cscr_GridObject.GridType.Obstacle:
                            grid_pirates[cellPosition[0], cellPosition[1]] = 255;
                            grid_marines[cellPosition[0], cellPosition[1]] = 255;
                            grid_civilians[cellPosition[0], cellPosition[1]] = 255;
                            grid_zodiacs[cellPosition[0], cellPosition[1]] = 255;
                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Converts <para>world</para> position to an array index based on <para>world position</para>
    /// </summary>
    /// <param name="worldPosition">The overall transform position</param>
    /// <returns>The array index</returns>
    public TwoDimensionalIndex WorldToGrid(Vector3 worldPosition) {
        worldPosition -= this.worldPosition;

        worldPosition += Offset;
        
        // Rounds halves away from zero to give the nearest cell centre, since cell centres sit on
        // multiples of 5 after the offset.
        return new TwoDimensionalIndex((int) Math.Round(worldPosition.x / flt_cellSize, MidpointRounding.AwayFromZero),
                                       (int) Math.Round(worldPosition.z / flt_cellSize, MidpointRounding.AwayFromZero));
    }

    /// <summary>
    /// Converts a 2D integer array to a world position
    /// </summary>
    /// <param name="gridPosition">The array</param>
    /// <returns>World position</returns>
    public Vector3 GridToWorld(TwoDimensionalIndex gridPosition) {
        return GridToWorld(gridPosition[0], gridPosition[1]);
    }

    /// <summary>
    /// Converts a 2D integer point to a world position
    /// </summary>
    /// <returns>World position</returns>
    public Vector3 GridToWorld(int x, int y) {
        return worldPosition - Offset + new Vector3(x*flt_cellSize, 0, y*flt_cellSize);
    }

    /// <summary>
    /// Clamps a grid position in the global Pirate grid.
    /// </summary>
    /// <param name="gridPosition">The grid position.</param>
    /// <returns>A clamped grid position.</returns>
    public TwoDimensionalIndex GetClosestGridPosition(TwoDimensionalIndex gridPosition) {
        gridPosition[0] = Mathf.Clamp(gridPosition[0], 0, grid_pirates.GetLength(0) - 1);
        gridPosition[1] = Mathf.Clamp(gridPosition[1], 0, grid_pirates.GetLength(1) - 1);
        return gridPosition;
    }
    /// <summary>
    /// The upper bound is x + width, one beyond the last cell.
    /// </summary>
    public TwoDimensionalIndex GetClosestGridPosition(TwoDimensionalIndex gridPosition, int x, int y, int width, int height) {
        gridPosition[0] = Mathf.Clamp(gridPosition[0], x, x + width);
        gridPosition[1] = Mathf.Clamp(gridPosition[1], y, y + height);
        return gridPosition;
    }

    /// <summary>
    /// Checks whether or not the 2D array contains a position based cell.
    /// </summary>
    /// <returns>True if the 2D array contains that point.</returns>
    public bool IsInsideGrid(TwoDimensionalIndex position) {
        return position[0] >= 0 && position[0] < grid_pirates.GetLength(0) && position[1] >= 0 && position[1] < grid_pirates.GetLength(1);
    }

    public void ClearGrid() {
        for (int x = 0; x < grid_pirates.GetLength(0); x++) {
            for (int y = 0; y < grid_pirates.GetLength(1); y++) {
                // Free cells hold 1 rather than 0; only the marine and pirate grids are reset
                // here.
                byte weight = 1;
                for (int i = 0; i < corners.Length; i++)
                    if (corners[i][0] == x || corners[i][1] == y)
                        weight = 255;

                grid_marines[x, y] = weight;
                grid_pirates[x, y] = weight;
            }
        }
    }

    [ContextMenu("Create Grid")]
    void CreateNewGrid() {
        if (GetComponent<Renderer>() != null) {
            Bounds b = GetComponent<Renderer>().bounds;
            // Maximum grid width
            int maximumGridWidth = Mathf.Max(
                Mathf.CeilToInt(b.size.x / flt_cellSize),
                Mathf.CeilToInt(b.size.z / flt_cellSize)
                );
            // Set grid dimensions based on minimum grid width
            int gridDimension = 1;
            
            // Rounds the side up to a power of two, e.g. a renderer 300 units wide is 60 cells and
            // becomes 64.
            for (; gridDimension < maximumGridWidth; gridDimension *= 2); 

            grid_pirates = new byte[gridDimension, gridDimension];
            grid_marines = new byte[gridDimension, gridDimension];

            grid_civilians = new byte[gridDimension, gridDimension];

            grid_zodiacs = new byte[gridDimension, gridDimension];
            grid_helis = new byte[gridDimension, gridDimension];

            // Set all pieces of the grid to Free
            for (int x = 0; x < grid_pirates.GetLength(0); x++)
                for (int y = 0; y < grid_pirates.GetLength(1); y++)
                    grid_helis[x, y] = grid_zodiacs[x, y] = grid_civilians[x, y] = grid_marines[x, y] = grid_pirates[x, y] = 1;
        }
        else
        {
            // Without a renderer every grid is empty, and any indexing into it throws.
            grid_pirates = new byte[0,0];
            
            grid_marines = new byte[0,0];
            
            grid_civilians = new byte[0,0];
            
            grid_zodiacs = new byte[0,0];
            
            grid_helis = new byte[0,0];

            Debug.LogError("You no renderer?");
        }
    }
}
