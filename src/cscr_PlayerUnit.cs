/*
 * A player-controlled unit built on cscr_Unit. It numbers its equipment slots in Awake, moves its
 * mover onto the marines grid once cscr_PathManager exists, and keeps the selection indicator
 * level each frame. Selecting or deselecting passes through to the waypoint, any radar addon,
 * every slot and every addon. LockTarget gives one AI target to the slots' targeters and keeps the
 * last one, which Update uses to draw a spinning highlight over that target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class cscr_PlayerUnit : cscr_Unit {
	const float flt_margin = 10f;
	public Texture tex_icon;
	public Texture tex_blueprint;
	public int int_turretPointsCost;
	public cscr_EquipmentSlot[] es_equipmentslots;
	public cscr_Addon[] ad_addons;
	public GameObject[] gobj_addonPositions;
	public GameObject gobj_addonAnchor;
	
	[HideInInspector]
	public cscr_Addon enabledAddon;

	
	Quaternion quat_rotationRangeIndicator;

	cscr_Buoy _speedBoostBuoy;
	cscr_Targeter lockTarget;
	/// <summary>
	/// A new buoy replaces the current one only when its boost is strictly higher. Assigning null
	/// clears the buoy and resets the mover's speed modifier to 1.
	/// </summary>
	public cscr_Buoy SpeedBoostBuoy {
		get { return _speedBoostBuoy; }
		set {
			if (_speedBoostBuoy != value) {
				if (_speedBoostBuoy != null) {
					if (value != null && value.flt_SpeedBoost <= _speedBoostBuoy.flt_SpeedBoost) return;
					GridObject.Mover.MaxSpeedModifier = _speedBoostBuoy.flt_SpeedBoost;
				}
				_speedBoostBuoy = value;
				if (_speedBoostBuoy == null) {
					GridObject.Mover.MaxSpeedModifier = 1f;
				} else {
					GridObject.Mover.MaxSpeedModifier = _speedBoostBuoy.flt_SpeedBoost;
				}
			}
		}
	}
	
	/// <summary>
	/// Counts addon positions, not the boats actually attached to them.
	/// </summary>
	public int RubberboatCount {
		get {
			return gobj_addonPositions.Length;
		}
	}
	
	protected override Color gizmoColor {
		get { return Color.green; }
	}

	protected override void Awake()	{
		base.Awake();

		quat_rotationRangeIndicator = Quaternion.identity;
		gobj_selectionIndicator.SetActive(false);

		for (int i = 0; i < es_equipmentslots.Length; i++) {
			es_equipmentslots[i].slotID = i;
		}

		if (cscr_Armory.Instance.dayMode == DayMode.NIGHT) {
			NightMode();
		}
	}

	/// <summary>
	/// Start runs as a coroutine and waits one frame at a time until the path manager singleton
	/// exists, so the grid assignment does not depend on which object initialises first.
	/// </summary>
	IEnumerator Start() {
		// Setting PlayerUnit's Agent to always start at located on the marines grid!
		while (cscr_PathManager.Instance == null)
			yield return null;

		GridObject.Mover.grid = cscr_PathManager.Instance.grid_marines;
	}

	protected override void Update() {
		if (cscr_Flags.Paused) return;
		base.Update();

		// Zeroing the x and z parts of the copied rotation keeps only the turn about the vertical
		// axis, so the indicator stays level as the unit turns.
		quat_rotationRangeIndicator = _transform.rotation;
		quat_rotationRangeIndicator.x = 0f;
		quat_rotationRangeIndicator.z = 0f;
		gobj_selectionIndicator.transform.rotation = quat_rotationRangeIndicator;
		if (!GetComponent<Collider>().enabled)
			print("collider disabled!");

		// The highlight appears only while a locked targeter still has a target and the interface
		// supplies a mesh. Graphics.DrawMesh draws for a single frame, so it has to be issued
		// every Update.
		if (lockTarget != null && lockTarget.lockedTarget && lockTarget.CurrentTarget != null && cscr_IngameInterface.Instance.targetSlotHilightMesh) {
			Graphics.DrawMesh(cscr_IngameInterface.Instance.targetSlotHilightMesh, GetTargetMatrix(),
				cscr_IngameInterface.Instance.targetSlotHilightMaterial, 0);
		}
	}

	/// <summary>
	/// Places the highlight above the target by the target's collider height plus 4. It spins 20
	/// degrees per unit of t and pulses in scale between 0.9 and 1.1. Adding this unit's height to
	/// t offsets the phase for units at different heights. Callers must ensure lockTarget has a
	/// current target.
	/// </summary>
	public Matrix4x4 GetTargetMatrix() { 
		float baseY = transform.position.y;
		float t = Time.timeSinceLevelLoad * 2f + baseY;
		float amplitude = 1f + 0.1f * Mathf.Sin(t);
		
		Vector3 position = lockTarget.CurrentTarget.transform.position + new Vector3(0, lockTarget.CurrentTarget.ShipCollider.bounds.size.y + 4, 0);
		Quaternion rotation = lockTarget.CurrentTarget.transform.rotation * Quaternion.Euler(-90f, t * 20f, 0f);
		Vector3 scale = new Vector3(amplitude, amplitude, amplitude);
		return Matrix4x4.TRS(position, rotation, scale);
	}

	protected override void Die (bool dieInstant = true) {

	}

	/// <summary>
	/// Selects the unit and it's equipment
	/// </summary>
	public override void Select () {
		base.Select();
		// The waypoint is shown only if code has not hidden it, whereas DeSelect hides it
		// unconditionally.
		if(GridObject.Mover != null && !GridObject.Mover.wp_waypoint.disabledByCode)
			GridObject.Mover.wp_waypoint.gameObject.SetActive(true);

		if (GetComponentInChildren<cscr_Addon_Radar>() != null) {
			GetComponentInChildren<cscr_Addon_Radar>().drawLine = true;
		}

		foreach (cscr_EquipmentSlot slot in es_equipmentslots) {
			if (slot != null) {
				slot.Select();
			}
		}
		foreach (cscr_Addon add in ad_addons) {
			if (add != null) {
				add.Select();
			}
		}
	}
	
	
	/// <summary>
	/// Deselects the unit and it's equipment
	/// </summary>
	public override void DeSelect () {
		base.DeSelect();
		if (GridObject.Mover != null)
			GridObject.Mover.wp_waypoint.gameObject.SetActive(false);
		
		if (GetComponentInChildren<cscr_Addon_Radar>() != null) {
			GetComponentInChildren<cscr_Addon_Radar>().drawLine = false;
		}

		foreach (cscr_EquipmentSlot slot in es_equipmentslots) {
			if (slot)
				slot.DeSelect();
		}
		foreach (cscr_Addon add in ad_addons) {
			if (add != null) {
				add.DeSelect();
			}
		}
	}

	/// <summary>
	/// Returns the zero-based number-th addon named "RubberBoat", counting matching addons only.
	/// Returns null when there are fewer matches than that.
	/// </summary>
	public cscr_Addon_Boats GetRubberBoat(int number) {
		int i = 0;
		foreach (cscr_Addon addon in ad_addons) {
			if (addon && addon.str_equipmentName == "RubberBoat") {
				if (i == number) {
					return (cscr_Addon_Boats)addon;
				}
				i++;
			}
		}
		return null;
	}

	/// <summary>
	/// Here number indexes addon positions: a position without boats still advances the count.
	/// </summary>
	public GameObject GetGobjBoat(int number) {
		int i = 0;
		foreach (GameObject gobj in gobj_addonPositions) {
			cscr_Addon_Boats boats = gobj.GetComponentInChildren<cscr_Addon_Boats>();
			if (boats != null)
				if (i == number) {
					return boats.gameObject;
				}
			i++;		
		}
		return null;
	}
	

	/// <summary>
	/// The script argument is a component type name looked up by string, and the first addon that
	/// carries it is returned.
	/// </summary>
	public GameObject GetGobjByScript(string script) {
		foreach (cscr_Addon addon in ad_addons) {
			if (addon && addon.gameObject.GetComponent(script) != null) {
				return addon.gameObject;
			}	
		}
		return null;
	}

	public void Stop() {
		GridObject.Mover.Stop(true);
	}
	
	/// <summary>
	/// Every slot whose equipment has a targeter gets the target and locks on. lockTarget ends up
	/// as the last such targeter, or null if no slot had one.
	/// </summary>
	public void LockTarget(cscr_AIUnit aiTarget) {
		bool isTargeted = false;
		es_equipmentslots.ForEach(eq => {
			if (eq && eq.Equipment && eq.Equipment.targeter) {
				eq.Equipment.targeter.CurrentTarget = aiTarget;
				eq.Equipment.targeter.lockedTarget = true;
				lockTarget = eq.Equipment.targeter;
				isTargeted = true;
			}
		});

		if (!isTargeted)
			lockTarget = null;
	}
}
