/*
 * Shared base for units. It ties the required cscr_GridObject, whose mover does the pathing, to
 * selection, boarding, speed modifiers, lights and death. Awake caches the transform, finds the
 * grid object, sets a path to the current position, finds a child named "Handle", hides the
 * selection indicator and switches the yellow lights by day mode. Permission to move is shared
 * state: a rubberboat or helicopter assault holds the mover still, and SetPathTo and StartEngine
 * re-enable it only when neither is present. Instanced pirates are kept in a list that GetPirate
 * consumes from the end.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource)), RequireComponent(typeof(cscr_GridObject))]
public abstract class cscr_Unit : MonoBehaviour, IMover {
	protected const float flt_TickLength = 0.005f;	

	public GameObject gobj_selectionIndicator; 	
	List<cscr_Pirate> list_InstancedPirates = new List<cscr_Pirate>();
	public List<cscr_Pirate> InstancedPirates {
		get { return list_InstancedPirates; }
	}
	public string str_unitName = "Name";
	public float flt_stoppingDistance = 20f;

	public cscr_Pirate[] pir_pirates;
	public AudioClip ac_dieSound;

	public int fearAmount = 0;
	protected bool bool_isFadeOut;

	public Detonator[] dtn_killExplosion = new Detonator[0];
	protected bool bool_destroyed;
	public bool IsDestroyed { get { return bool_destroyed; } protected set { bool_destroyed = value; } }

	public bool RubberboatTargeting = false;
	cscr_Rubberboat rb_assaultedBy;
	/// <summary>
	/// Setting either boarder freezes the mover. It is released only when both boarders are null,
	/// so clearing one while the other remains keeps the unit still.
	/// </summary>
	public cscr_Rubberboat RB_AssaultedBy {
		get { return rb_assaultedBy; }
		set {
			rb_assaultedBy = value;
			if (!GridObject.HasMover) return;
			if (heli_assaultedBy != null || rb_assaultedBy != null) {
				GridObject.Mover.CanMove = false;
			} else GridObject.Mover.CanMove = true;
		}
	}
	public bool RubberboatBoarding {
		get { return rb_assaultedBy != null; }
	}
	public bool AssaultTargeting = false;
	cscr_Helicopter_Assault heli_assaultedBy;
	public cscr_Helicopter_Assault Heli_AssaultedBy {
		get { return heli_assaultedBy; }
		set {
			heli_assaultedBy = value;
			if (!GridObject.HasMover) return;
			if (heli_assaultedBy != null || rb_assaultedBy != null) {
				GridObject.Mover.CanMove = false;
			} else GridObject.Mover.CanMove = true;
		}
	}	
	public bool AssaultBoarding {
		get { return heli_assaultedBy != null; }
	}	

	protected float flt_normalSpeed;
	/// <summary>
	/// GetPirate compares this value with the list count. An override that reports more pirates
	/// than the list holds makes GetPirate return null instead of throwing.
	/// </summary>
	public virtual int RemainingPirates {
		get { return list_InstancedPirates.Count; }
	}

	Transform trf_handle;
	public Transform Handle { 
		get { return trf_handle; }
	}
	public Transform _transform { get; protected set; }

	protected ParticleSystem[] par_waveEmitters; 
	protected ParticleEmitter par_waveEmitter;
	[HideInInspector]
	public float flt_detectionRadius = 80f;
	protected float flt_minTimeCollision = 60f;
	protected virtual Color gizmoColor {
		get { return Color.yellow; }
	}
	public cscr_GridObject GridObject { get; private set; }

	protected virtual void Awake() {
		_transform = transform;



		GridObject = GetComponent<cscr_GridObject>();
		// SetPathTo reads GridObject, so this call has to follow the assignment above.
		SetPathTo(transform.position);
		foreach (Transform child in _transform) {
			if (child.name == "Handle") {
				trf_handle = child;
				break;
			}
		}
		DeSelect();
		SetLights();
	}

	protected virtual void Update() {

	}

	/// <summary>
	/// Walks Models/Lights/Lights Yellow and returns quietly at the first missing level. Dusk and
	/// night enable every light below that node, and any other mode disables them.
	/// </summary>
	void SetLights() {
		Transform models = _transform.FindChild("Models");
		if (!models) return;
		Transform lights = models.FindChild("Lights");
		if (!lights) return;
		Transform yellowLights = lights.FindChild("Lights Yellow");
		if (!yellowLights) return;
		Light[] yellowLightComponents = yellowLights.gameObject.GetComponentsInChildren<Light>();

		switch (cscr_Armory.Instance.dayMode) {
			case DayMode.DUSK:
			case DayMode.NIGHT:
				foreach (Light light in yellowLightComponents) {
					light.enabled = true;
				}
				break;
			default:
				foreach (Light light in yellowLightComponents) {
					light.enabled = false;
				}
				break;
		}
	}

	/// <summary>
	/// SetPathTo does nothing while the unit is feared (fearAmount above zero), which is why the
	/// status effect code zeroes the count around its own call.
	/// </summary>
	public void SetPathTo(params Vector3[] destinations) {
		if (!GridObject.HasMover) return;
		if (fearAmount > 0) return;
		if (!AssaultBoarding && !RubberboatBoarding)
			GridObject.Mover.CanMove = true;
		GridObject.Mover.SetPathTo(destinations);
	}

	public void StopEngine(float stoptime = 0f) {
		if (!GridObject.HasMover) return;
		GridObject.Mover.CanMove = false;
	}
	
	/// <summary>
	/// StartEngine will not override a boarding freeze, while StopEngine always freezes the mover.
	/// </summary>
	public void StartEngine(float starttime = 0f) {
		if (!GridObject.HasMover) return;
		if (RubberboatBoarding || AssaultBoarding) return;
		GridObject.Mover.CanMove = true;
	}

	/// <summary>
	/// Plays the death sound, spawns one randomly chosen explosion prefab, freezes the mover and
	/// starts a fade. The object is destroyed at once only when dieInstant is true; otherwise it
	/// stays for the fade.
	/// </summary>
	protected virtual void Die (bool dieInstant = true) {
		bool_destroyed = true;
		if (ac_dieSound)
			cscr_AudioManager.Instance.PlayClipAtPoint(ac_dieSound, _transform.position, 0.25f, 390f);

		if (dtn_killExplosion.Length > 0) {
			Detonator explosion = Instantiate(dtn_killExplosion[Random.Range(0, dtn_killExplosion.Length)], _transform.position, _transform.rotation) as Detonator;
			explosion.name = name + "_Explosion(Instantiated)";
		}

		StopEngine();
		cscr_Util.Fade(gameObject, false, 1f, true, false);
		if (dieInstant) {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Tints every renderer under the selection indicator green, including inactive ones. Reading
	/// the material property gives each renderer its own material instance.
	/// </summary>
	protected void NightMode() {
		if (gobj_selectionIndicator) {
			Renderer[] renderers = gobj_selectionIndicator.GetComponentsInChildren<Renderer>(true);
			renderers.For((r, i) => {
				r.material.color = new Color(0.4f, 0.8f, 0.4f, 1f);
			});
		}
	}
	
	public virtual void KillPirates() {
		list_InstancedPirates.Clear();
	}

	static System.Action<Renderer, int> fw;

	//Get pirate, remove it from the instanced pirates and fade it if requested
	public virtual cscr_Pirate GetPirate(bool fade, bool destroy = false) {
		if (list_InstancedPirates.Count == 0 && RemainingPirates > 0) return null;
		if (RemainingPirates == 0) throw new System.IndexOutOfRangeException();

		cscr_Pirate pirate = list_InstancedPirates[list_InstancedPirates.Count - 1];
		if (fade) {
			pirate.gameObject.SetActive(true);
			cscr_Util.Fade(pirate.gameObject, false, 0f, true, destroy);
		}
		list_InstancedPirates.Remove(pirate);
		return pirate;
	}
	

	public virtual void Select () {
		if (gobj_selectionIndicator) {
			gobj_selectionIndicator.SetActive(true);
		}
	}
	
	public virtual void DeSelect () {
		if (gobj_selectionIndicator) {
			gobj_selectionIndicator.SetActive(false);
		}
	}

	/// <summary>
	/// Adds the same amount to both the speed and turn modifiers. Callers pass a negative value to
	/// slow the unit and the matching positive value to undo it.
	/// </summary>
	public void IncreaseSpeedModifier(float modifier) {
		if (!GridObject.HasMover) return;
		GridObject.Mover.MaxSpeedModifier += modifier;
		GridObject.Mover.MaxTurnModifier += modifier;
	}

	void MoveToLayer(Transform root, int layer) {
		root.gameObject.layer = layer;
		foreach (Transform child in root) {
			MoveToLayer(child, layer);
		}
	}

}
