using UnityEngine;

/// <summary>
/// An animated crew member. Its idle clip, the Animation's default clip, plays on in a loop while
/// bool_loopIdle is set.
/// </summary>
public class cscr_Human : MonoBehaviour {

	public Transform _transform { get; protected set; }

	protected Animation _animation;
	protected bool bool_loopIdle = true;
	protected AnimationClip ac_defaultAnimation;

	protected virtual void Awake() {
		_transform = transform;
		_animation = GetComponentInChildren<Animation>();
		if (_animation)
			ac_defaultAnimation = _animation.clip;
	}

	protected virtual void Update() {
		// Subclasses clear bool_loopIdle before playing other clips, so the idle does not cut them off.
		if (bool_loopIdle && ac_defaultAnimation && !_animation.isPlaying)
			_animation.CrossFade(ac_defaultAnimation.name);
	}
}
