// SKELETON: compile shell, to be replaced by the real implementation.
using System.Collections; using UnityEngine;
public class cscr_RescueComponent : cscr_EquipmentComponent {
    public IRescuer ire_rescuer; public Transform trf_rangeStart; public float flt_range; public int int_simultaneousCastaways;
    public cscr_Pirate[] arr_pirates { get { throw new System.NotImplementedException(); } }
    public bool IsFull { get { throw new System.NotImplementedException(); } }
    public cscr_Wreck FindTarget() { throw new System.NotImplementedException(); }
    public IEnumerator Rescue(cscr_Wreck wreck) { throw new System.NotImplementedException(); }
    public IEnumerator Unload() { throw new System.NotImplementedException(); }
    public void ClearPirates() { throw new System.NotImplementedException(); }
}
