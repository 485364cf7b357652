/*
 * Drives a fire effect from two child particle systems: the child named "DarkSmoke" is smoke, and
 * any other child is taken as fire (the last such child wins). Awake records their authored
 * emission rates as maxima, then starts the effect at zero intensity.
 */
using UnityEngine;

public class cscr_Conflagration : MonoBehaviour {  
    ParticleSystem ps_smoke;
    ParticleSystem ps_fire;
    public float maxFire;
    public float maxSmoke;

	void Awake() {
		foreach (Transform child in transform) {
			if (child.name == "DarkSmoke")
				ps_smoke = child.GetComponent<ParticleSystem>();
			else 
				ps_fire = child.GetComponent<ParticleSystem>();
		}
		if (ps_fire == null) {
			Debug.LogError(transform.parent.name + ", Fire is null");
		}
		if (ps_smoke == null) {
			Debug.LogError(transform.parent.name + ", Smoke is null");
		}

		// These authored rates become the 1.0 point of FireIntensity, so they must be read before
		// the setter below zeroes both rates.
		maxFire = ps_fire.emissionRate;
		maxSmoke = ps_smoke.emissionRate;
		FireIntensity = 0f;
	}

	public void Enable() {
		ps_smoke.Play(true);
		ps_fire.Play(true);
	}

	public void Disable() {
        ps_smoke.Stop();
        ps_fire.Stop();
    }

	
	/// <summary>
	/// Intensity is a fraction of the recorded maxima. Setting 0.5 with maxSmoke 20 and maxFire 40
	/// gives rates of 10 and 20. The getter reads back only the smoke ratio, which is 0.5 again.
	/// </summary>
	public float FireIntensity {
		get {
			return ps_smoke.emissionRate / maxSmoke;
		}
		set {
			ps_smoke.emissionRate = value * maxSmoke;
			ps_fire.emissionRate = value * maxFire;
		}
	}
}
