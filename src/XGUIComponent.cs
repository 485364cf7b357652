// SKELETON: compile shell, to be replaced by the real implementation.
using UnityEngine;
public class XGUIComponent : MonoBehaviour {
    public GUIStyle style = new GUIStyle(); public float width, height;
    public virtual string Text { get; set; }
    public virtual void DrawGUI() { }
    public Rect GetPosition() { throw new System.NotImplementedException(); }
    public Transform _transform { get { throw new System.NotImplementedException(); } }
    public void UpdateRescale() { throw new System.NotImplementedException(); }
    public void UpdateZOrder() { throw new System.NotImplementedException(); }
}
