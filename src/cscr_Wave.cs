// SKELETON: compile shell, to be replaced by the real implementation.
using System; using System.Collections.Generic; using UnityEngine;
public class cscr_Wave : MonoBehaviour {
    public WaveType waveType; public cscr_AIUnit[] units; public cscr_SpawnBox[] spawnBoxes; public bool bool_goToRandomPos;
    public int timeToComplete; public int startTimeInSec;
    public List<cscr_AIUnit> ActiveUnits { get { throw new NotImplementedException(); } }
    public int RemainingUnitCount { get { throw new NotImplementedException(); } }
    public event Action RemainingChanged;
    public void StartWave() { throw new NotImplementedException(); }
    public void UnitKilled(cscr_AIUnit unit) { throw new NotImplementedException(); }
    public void AddActiveUnit(cscr_AIUnit unit, bool spawned) { throw new NotImplementedException(); }
    public static void ClearActiveUnits() { throw new NotImplementedException(); }
}
