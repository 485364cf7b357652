using System.Reflection;
using UnityEngine;
using Xunit;

public class GridTests
{
    // A path manager 160 units wide at the origin has 32 cells of 5 units; cell 0 is centred at -77.5.
    static Vector3 Cell(int x, int y)
    {
        return new Vector3(-77.5f + 5 * x, 0, -77.5f + 5 * y);
    }

    static cscr_PathManager PathManager()
    {
        var go = new GameObject("PathManager");
        go.AddComponent<MeshRenderer>();
        go.transform.localScale = new Vector3(160, 1, 160);
        return go.AddComponent<cscr_PathManager>();
    }

    static cscr_GridObject Footprint(string name, Vector3 position, float yaw, float x, float y)
    {
        var gridObject = new GameObject(name).AddComponent<cscr_GridObject>();
        gridObject.transform.position = position;
        gridObject.transform.rotation = Quaternion.Euler(0, yaw, 0);
        gridObject.flt_gridX = x;
        gridObject.flt_gridY = y;
        return gridObject;
    }

    [Fact]
    public void ShipSteersAroundObstacleAndStopsWhenGoalIsUnreachable()
    {
        Engine.Reset();
        cscr_Flags.Paused = false;
        cscr_PathManager pm = null;
        cscr_MovingGridObject ship = null;
        cscr_GridObject wall = null;
        Engine.Build(() =>
        {
            pm = PathManager();
            new GameObject("ObjectCache").AddComponent<cscr_ObjectCache>();
            // A wall 2 x 10 cells across the straight line from the ship to its goal.
            wall = new GameObject("Wall").AddComponent<cscr_Obstacle>().GetComponent<cscr_GridObject>();
            wall.transform.position = Cell(16, 16);
            wall.Type = cscr_GridObject.GridType.Obstacle;
            wall.flt_gridX = 2;
            wall.flt_gridY = 10;
            ship = new GameObject("Ship").AddComponent<cscr_MovingGridObject>();
            ship.transform.position = Cell(8, 16);
            ship.maxMoveSpeed = 10;
            ship.maxTurnSpeed = 90;
            // The path pass reads the armory's fleet and the mover flags the HUD; both are set without
            // waking them, as their Awake needs a whole level.
            var inactive = new GameObject("Inactive");
            inactive.SetActive(false);
            typeof(cscr_Armory).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, inactive.AddComponent<cscr_Armory>());
            typeof(cscr_IngameInterface).GetProperty("Instance").SetValue(null, inactive.AddComponent<cscr_IngameInterface>());
        });
        ship.grid = pm.grid_marines;
        Engine.Step(0.02f);
        // One pass of the path thread puts the wall on the grids.
        pm.canRun = true;
        typeof(cscr_PathManager).GetMethod("RunOnce", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pm, null);

        ship.SetPathTo(Cell(24, 16));
        bool hitWall = false;
        for (int i = 0; i < 1000 && !ship.hasArrived; i++)
        {
            // The path thread replans every half second.
            if (i % 25 == 24) ship.UpdatePath();
            Engine.Step(0.02f);
            hitWall |= wall.IsInsideMe(ship.transform.position);
        }
        Assert.True(ship.hasArrived);
        Assert.True(Vector3.Distance(ship.transform.position, Cell(24, 16)) < 15f);
        Assert.False(hitWall);

        Vector3 stopped = ship.transform.position;
        ship.SetPathTo(Cell(16, 16));
        for (int i = 0; i < 5; i++) Engine.Step(0.02f);
        Assert.True(ship.hasArrived);
        Assert.Equal(stopped, ship.transform.position);
    }

    [Theory]
    [InlineData(0f, 5f, 15f, true)]     // a corner: edges count
    [InlineData(0f, 6f, 0f, false)]
    [InlineData(90f, 15f, 0f, true)]    // turned, the length lies along x
    [InlineData(90f, 0f, 15f, false)]
    public void FootprintTurnsWithTheObject(float yaw, float x, float z, bool inside)
    {
        Engine.Reset();
        cscr_GridObject footprint = null;
        Engine.Build(() => footprint = Footprint("Ship", new Vector3(100, 0, 100), yaw, 2, 6));
        Assert.Equal(inside, footprint.IsInsideMe(new Vector3(100 + x, 3, 100 + z)));
    }

    [Theory]
    [InlineData(false, 0f, 0f, 2, 16, false, 15, 16)]  // the footprint's own edge cell
    [InlineData(false, 0f, 2f, 2, 30, false, 13, 17)]  // grown by 2 cells in x only
    [InlineData(true, 4f, 0f, 30, 16, false, 20, 16)]  // on a circle of 4 cells around the centre
    [InlineData(false, 0f, 0f, 2, 16, true, 14, 16)]   // that cell blocked: the free one towards the caller
    public void ClosestPointLiesOnFootprintWithMargin(bool circular, float radius, float xWidth, int fromX, int fromY, bool blocked, int x, int y)
    {
        Engine.Reset();
        cscr_PathManager pm = null;
        cscr_GridObject footprint = null;
        Engine.Build(() =>
        {
            pm = PathManager();
            footprint = Footprint("Ship", Cell(16, 16), 0, 2, 2);
        });
        if (blocked) pm.grid_pirates[15, 16] = 255;
        var margin = new cscr_GridObjectRadius { circular = circular, radius = radius, xWidth = xWidth };

        Vector3 point = footprint.GetClosestPointToThis(Cell(fromX, fromY), margin, pm.grid_pirates);

        Assert.True(new TwoDimensionalIndex(x, y) == pm.WorldToGrid(point));
    }
}
