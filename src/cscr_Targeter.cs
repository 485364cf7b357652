// SKELETON: compile shell, to be replaced by the real implementation.
using UnityEngine;
public class cscr_Targeter : MonoBehaviour {
    public cscr_AIUnit CurrentTarget { get; set; }
    public bool lockedTarget; public float angleOfSight; public TargetPriority priority;
    public void UpdatePreferredTarget(bool b = false) { throw new System.NotImplementedException(); }
    public void UpgradeTo(cscr_Targeter upgrade) { throw new System.NotImplementedException(); }
    public static bool IsValidTarget(cscr_AIUnit ai, cscr_Equipment eq) { throw new System.NotImplementedException(); }
}
