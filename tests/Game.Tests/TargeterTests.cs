/*
 * Checks that each target priority rule picks its own boat from a staged mission and skips boats
 * that are out of the arc or docked. The scene is built inside MissionStage.Load. Health and state
 * are set after loading, every boat is registered with the object cache, and only then does
 * UpdatePreferredTarget run three times.
 */
using UnityEngine;
using Xunit;

public class TargeterTests
{
    // The equipment sits at the origin facing +z with range 5..50 and a 120 degree arc. Each rule
    // has its own winner among the valid boats, while the two invalid ones would beat them all:
    // "behind" (out of the arc, closest, weakest) and "docked" (next to the objective, weakest).
    [Theory]
    [InlineData(TargetPriority.ClosestToMe, "near", "near")]
    [InlineData(TargetPriority.LowestHP, "weak", "weak")]
    [InlineData(TargetPriority.LowestHPPercent, "big", "big")]
    [InlineData(TargetPriority.ClosestToTarget, "raider", "raider")]
    [InlineData(TargetPriority.LoopTargets, "near", "weak")]
    public void PriorityPicksItsBoatAndSkipsInvalidOnes(TargetPriority priority, string first, string second)
    {
        Engine.Reset();
        cscr_Targeter targeter = null;
        var boats = new cscr_AIUnit[6];
        MissionStage.Load(() =>
        {
            GameObject equipment = MissionStage.Go("Gun", typeof(cscr_Targeter), typeof(cscr_Addon));
            equipment.GetComponent<cscr_Addon>().flt_maxRange = 50;
            targeter = equipment.GetComponent<cscr_Targeter>();
            targeter.angleOfSight = 120;
            targeter.priority = priority;

            GameObject objective = MissionStage.Go("Objective", typeof(cscr_CivilianUnit));
            objective.transform.position = new Vector3(30, 0, 40);
            objective.GetComponent<cscr_CivilianUnit>().gobj_dockPoints = new GameObject[0];
            var mission = MissionStage.Go("Mission", typeof(cscr_Mission)).GetComponent<cscr_Mission>();
            mission.arr_objectives = new[] { objective.GetComponent<cscr_CivilianUnit>() };

            // Angles are measured from +z. behind is 6 away at 180 degrees, outside the 60 degree
            // half arc. near is 10 away. weak and big sit at 45 degrees, about 28.3 away. raider
            // is about 43 away and about 7.1 from the objective. docked is about 48.4 away and 2
            // from the objective.
            boats[0] = MissionStage.Boat("behind", new Vector3(0, 0, -6));
            boats[1] = MissionStage.Boat("near", new Vector3(0, 0, 10));
            boats[2] = MissionStage.Boat("weak", new Vector3(-20, 0, 20));
            boats[3] = MissionStage.Boat("big", new Vector3(20, 0, 20));
            boats[4] = MissionStage.Boat("raider", new Vector3(25, 0, 35));
            boats[5] = MissionStage.Boat("docked", new Vector3(30, 0, 38));
            boats[0].flt_health = boats[3].flt_health = boats[5].flt_health = 1000;
            boats[2].flt_health = 30;
        });
        boats[0].CurrentHealth = boats[5].CurrentHealth = 1;
        // big is left at 100 of 1000, which is 10 percent. behind and docked, at 1 of 1000, are
        // lower on both measures, so only their invalidity stops them from winning LowestHP and
        // LowestHPPercent.
        boats[3].CurrentHealth = 100;
        boats[5].es_state = EnemyState.Docked;
        foreach (cscr_AIUnit boat in boats) cscr_ObjectCache.Instance.RegisterAIUnit(boat);

        targeter.UpdatePreferredTarget();
        Assert.Equal(first, targeter.CurrentTarget.name);
        // Passing true keeps the current target. Passing false moves on only under LoopTargets,
        // from near to weak; every other rule picks the same winner again.
        targeter.UpdatePreferredTarget(true);
        Assert.Equal(first, targeter.CurrentTarget.name);
        targeter.UpdatePreferredTarget(false);
        Assert.Equal(second, targeter.CurrentTarget.name);
    }
}
