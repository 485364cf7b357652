// SKELETON: compile shell, to be replaced by the real implementation.
using UnityEngine;
public class cscr_GridObject : MonoBehaviour {
    public enum GridType { Pirate, Marine, Civilian, Helicopter, Rubberboat, SpawnBox, Obstacle }
    public GridType Type;
    public float flt_gridX = 1, flt_gridY = 1;
    public Vector3 WorldPosition { get { throw new System.NotImplementedException(); } }
    public cscr_MovingGridObject Mover { get { throw new System.NotImplementedException(); } }
    public bool HasMover { get { throw new System.NotImplementedException(); } }
    public bool IsInsideMe(Vector3 worldPoint) { throw new System.NotImplementedException(); }
    public Vector3 GetClosestPointToThis(Vector3 from, cscr_GridObjectRadius margin, byte[,] grid, int x = 0) { throw new System.NotImplementedException(); }
    public Rect GetRect() { throw new System.NotImplementedException(); }
}
