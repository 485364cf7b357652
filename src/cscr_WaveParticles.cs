/*
 * Toggles emission on a unit's wake particles. Emission is on while the parent unit's mover has
 * non-zero velocity and may move, and off otherwise. AllowParticles can suppress emission, and
 * turning off OnlyEmitWhenMoving ignores movement. Without a cscr_Unit parent the particles always
 * emit. At night, Awake changes the start colour and the tint.
 */
using UnityEngine;

/// <summary>
/// This script detects the speed of a unit and plays it's particles only when moving
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class cscr_WaveParticles : MonoBehaviour {
	public bool OnlyEmitWhenMoving = true;
	cscr_Unit unit;
	public bool AllowParticles {
		get; set;
	}

	void Awake() {
		AllowParticles = true;
		if (cscr_Armory.Instance != null && cscr_Armory.Instance.dayMode == DayMode.NIGHT) {
			GetComponent<ParticleSystem>().startColor = new Color(0.25f, 1f, 0.3f, 1f); 
			GetComponent<Renderer>().material.SetColor("_TintColor", new Color(0.18f, 0.18f, 0.18f, 0.21f));
		}
	}

	bool resortToDefault;
	void Start () {
		 unit = cscr_Util.GetComponentInParents<cscr_Unit>(this);

		if (!unit) {
			Debug.LogWarning("This waveParticle should be a child of a unit!!! Will default to always playing the particles");
			resortToDefault = true;
		}
	}

	void Update () {
		// Stopping only disables emission rather than calling Stop, so particles already emitted
		// live out their lifetimes.
		if (resortToDefault || (AllowParticles && (!OnlyEmitWhenMoving || (unit.GridObject.HasMover && unit.GridObject.Mover.Velocity != Vector3.zero && unit.GridObject.Mover.CanMove)))) {
			if (!GetComponent<ParticleSystem>().isPlaying) {
				GetComponent<ParticleSystem>().Play();
			}
			if (!GetComponent<ParticleSystem>().enableEmission) {
				GetComponent<ParticleSystem>().enableEmission = true;
			}
		} else {
			if (GetComponent<ParticleSystem>().enableEmission) {
				GetComponent<ParticleSystem>().enableEmission = false;
			}
		}
	}
}
