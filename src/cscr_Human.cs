// SKELETON: compile shell, to be replaced by the real implementation.
using UnityEngine;
public class cscr_Human : MonoBehaviour {
    public Transform _transform { get; protected set; }
    protected Animation _animation; protected bool bool_loopIdle = true; protected AnimationClip ac_defaultAnimation;
    protected virtual void Awake() { throw new System.NotImplementedException(); }
    protected virtual void Update() { throw new System.NotImplementedException(); }
}
