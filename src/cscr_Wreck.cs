// SKELETON: compile shell, to be replaced by the real implementation.
using UnityEngine;
public class cscr_Wreck : MonoBehaviour {
    public Material[] pir_skins;
    public void DeployCastaway(Material skin, bool isLeader) { throw new System.NotImplementedException(); }
    public int RemainingCastaways { get { throw new System.NotImplementedException(); } }
    public cscr_Pirate GetCastaway(bool b) { throw new System.NotImplementedException(); }
    public IRescuer TargetedBy { get; set; }
    public bool BeingTargeted { get { throw new System.NotImplementedException(); } }
    public Transform Handle { get { throw new System.NotImplementedException(); } }
    public Transform _transform { get { throw new System.NotImplementedException(); } }
    public Vector3 WorldPosition { get { throw new System.NotImplementedException(); } }
}
