// SKELETON: compile shell, to be replaced by the real implementation.
using UnityEngine;
public class cscr_SpawnBox : MonoBehaviour {
    public cscr_GridObject GridObject { get { throw new System.NotImplementedException(); } }
}
