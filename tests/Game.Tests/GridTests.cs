/*
 * Exercises the path grid and grid footprints: footprint containment under rotation, the closest
 * free point on a footprint with a margin, wreck weights written into the pirate grid and lifted
 * again, and the proximity slowdown of a nav agent. Each test starts from Engine.Reset. It builds
 * its objects inside Engine.Build or loads a level through the host, then advances time in fixed
 * steps before asserting.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GridTests
{
    // A path manager 160 units wide at the origin has 32 cells of 5 units; cell 0 is centred at -77.5.
    static Vector3 Cell(int x, int y)
    {
        // Example: Cell(16, 16) is (2.5, 0, 2.5), the centre of the cell just past the origin on
        // both axes.
        return new Vector3(-77.5f + 5 * x, 0, -77.5f + 5 * y);
    }

    static cscr_PathManager PathManager()
    {
        var go = new GameObject("PathManager");
        go.AddComponent<MeshRenderer>();
        // The renderer and the 160 scale are in place before the path manager is added, which
        // gives the 160-unit width that Cell assumes.
        go.transform.localScale = new Vector3(160, 1, 160);
        return go.AddComponent<cscr_PathManager>();
    }

    static cscr_GridObject Footprint(string name, Vector3 position, float yaw, float x, float y)
    {
        var gridObject = new GameObject(name).AddComponent<cscr_GridObject>();
        gridObject.transform.position = position;
        gridObject.transform.rotation = Quaternion.Euler(0, yaw, 0);
        // Sizes count 5-unit cells, so 2 by 6 cells is 10 by 30 units, with half extents of 5 and
        // 15.
        gridObject.flt_gridX = x;
        gridObject.flt_gridY = y;
        return gridObject;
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
        // The point sits 3 units up, so only x and z decide containment. At yaw 0 the half extents
        // 5 and 15 make (5, 15) a corner, and x 6 falls outside.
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
        // 255 marks a blocked cell, the same value the wreck test expects a blocked ship centre to
        // keep.
        if (blocked) pm.grid_pirates[15, 16] = 255;
        // A circular margin counts cells from the centre, so 16 + 4 gives column 20. xWidth widens
        // x only: 2 more cells move the near edge from column 15 to 13.
        var margin = new cscr_GridObjectRadius { circular = circular, radius = radius, xWidth = xWidth };

        Vector3 point = footprint.GetClosestPointToThis(Cell(fromX, fromY), margin, pm.grid_pirates);

        Assert.True(new TwoDimensionalIndex(x, y) == pm.WorldToGrid(point));
    }

    [Fact]
    public void WrecksWeighFreeCellsKeepBlockedOnesAndOneOnTheEdgeStopsNoPass()
    {
        Engine.Reset();
        // A fresh data folder and no Steam folder keep earlier saves out of the level.
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Environment.SetEnvironmentVariable("GAME_STEAM_DIR", null);
        Host.Program.Setup();
        Engine.LoadLevel("Level_" + Host.MissionScenes.PresetFleetLevel);
        Host.Program.Frames(0.1f);
        // The preset fleet level skips the armory, so Enter on the briefing alone deploys the
        // ships.
        Host.Program.Execute("click EnterButton");
        Host.Program.Frames(1f);
        cscr_PathManager pm = cscr_PathManager.Instance;
        // The first free cell beside a ship's blocked centre, and the last column of the grid.
        TwoDimensionalIndex free = pm.WorldToGrid(cscr_Armory.Instance.ChosenUnits[0].transform.position);
        while (pm.grid_pirates[free[0], free[1]] == 255) free[0]++;
        cscr_Wreck prefab = ((cscr_Wave)Object.FindObjectOfType(typeof(cscr_Wave))).units[0].wrk_wreck;
        // One wreck lies in the grid's last column at row 64, the other on the free cell.
        cscr_Wreck[] wrecks = new[] { pm.GridToWorld(pm.grid_pirates.GetLength(0) - 1, 64), pm.GridToWorld(free) }
            .Select(p => (cscr_Wreck)Object.Instantiate(prefab, p, Quaternion.identity)).ToArray();
        foreach (cscr_Wreck wreck in wrecks) wreck.DeployCastaway(null, false);
        Host.Program.Frames(1f);
        // The blocked centre beside the wreck keeps 255, and the free cell's neighbour is weighed
        // 5 even though the other wreck sits on the edge.
        Assert.Equal(255, pm.grid_pirates[free[0] - 1, free[1]]);
        Assert.Equal(5, pm.grid_pirates[free[0] + 1, free[1]]);

        // Gone, the wrecks leave no weight after the next pass.
        foreach (cscr_Wreck wreck in wrecks) Object.Destroy(wreck.gameObject);
        Host.Program.Frames(1f);
        // 1 is the unweighed value that the neighbour returns to.
        Assert.Equal(1, pm.grid_pirates[free[0] + 1, free[1]]);
    }

    [Fact]
    public void AnAgentStaysAtItsSlowestInsideTheInnerRadius()
    {
        Engine.Reset();
        NavMeshAgent agent = null;
        Engine.Build(() => agent = new GameObject("Boat").AddComponent<cscr_NavMeshAgentProximitySlowdown>().GetComponent<NavMeshAgent>());
        agent.destination = new Vector3(10, 0, 0);
        Engine.Step(0.02f);
        // With the destination 10 units away, one 0.02 s step sets the speed to 3.5 × 0.6 = 2.1.
        // The comparison is to 3 decimals.
        Assert.Equal(3.5f * 0.6f, agent.speed, 3);
    }
}
