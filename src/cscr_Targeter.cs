using System.Collections.ObjectModel;
using UnityEngine;

/// <summary>
/// Chooses the pirate boat that its equipment (turret, helipad, searchlight, buoy) aims at: a valid
/// boat within the equipment's range and arc, picked by the priority rule. A target the player
/// locked is kept while it stays valid.
/// </summary>
public class cscr_Targeter : MonoBehaviour {

	/// <summary>Degrees of the arc around the equipment's forward direction; 0 is the full circle</summary>
	public float angleOfSight;

	public TargetPriority priority;

	/// <summary>Set with CurrentTarget when the player picked the target</summary>
	[System.NonSerialized]
	public bool lockedTarget;

	public cscr_AIUnit CurrentTarget { get; set; }

	private cscr_Equipment equipment;
	private Transform _transform;

	void Awake() {
		_transform = transform;
		equipment = GetComponent<cscr_Equipment>();
	}

	/// <summary>
	/// With keepCurrent a current target that is still valid stays (asked every frame). Without it
	/// the target is chosen again by the priority, and LoopTargets moves on to the next boat.
	/// </summary>
	public void UpdatePreferredTarget(bool keepCurrent = false) {
		if (lockedTarget && !IsInSight(CurrentTarget))
			lockedTarget = false;

		if (!lockedTarget && (!keepCurrent || !IsInSight(CurrentTarget)))
			CurrentTarget = ChooseTarget();

		if (equipment.rangeIndicator)
			equipment.rangeIndicator.SetInRange(CurrentTarget != null);
	}

	private cscr_AIUnit ChooseTarget() {
		ReadOnlyCollection<cscr_AIUnit> units = cscr_ObjectCache.Instance.roc_aiUnits;
		// LoopTargets takes the first valid boat after the current one, wrapping round.
		int start = priority == TargetPriority.LoopTargets ? units.IndexOf(CurrentTarget) + 1 : 0;

		cscr_AIUnit best = null;
		float flt_bestValue = 0f;
		for (int i = 0; i < units.Count; i++) {
			cscr_AIUnit unit = units[(start + i) % units.Count];
			if (!IsInSight(unit))
				continue;
			if (priority == TargetPriority.LoopTargets)
				return unit;

			float value = Rate(unit);
			if (best == null || value < flt_bestValue) {
				best = unit;
				flt_bestValue = value;
			}
		}
		return best;
	}

	/// <summary>Lower is better</summary>
	private float Rate(cscr_AIUnit unit) {
		switch (priority) {
			case TargetPriority.LowestHP:
				return unit.CurrentHealth;
			case TargetPriority.LowestHPPercent:
				return unit.CurrentHealth / unit.flt_health;
			case TargetPriority.ClosestToMe:
				return (unit._transform.position - _transform.position).ToFlat2D().sqrMagnitude;
			default:
				// ClosestToTarget: the boat nearest to any objective the player protects.
				float closest = float.MaxValue;
				foreach (cscr_CivilianUnit objective in cscr_Mission.CurrentMission.arr_objectives) {
					if (objective)
						closest = Mathf.Min(closest, (unit._transform.position - objective._transform.position).ToFlat2D().sqrMagnitude);
				}
				return closest;
		}
	}

	/// <summary>A valid target inside the arc of sight</summary>
	private bool IsInSight(cscr_AIUnit ai) {
		if (!IsValidTarget(ai, equipment))
			return false;
		if (angleOfSight <= 0f)
			return true;

		Vector3 forward = _transform.forward;
		Vector3 direction = ai._transform.position - _transform.position;
		forward.y = direction.y = 0f;
		return Vector3.Angle(forward, direction) <= angleOfSight / 2f;
	}

	/// <summary>Copies the settings of the upgrade's targeter; the current target stays.</summary>
	public void UpgradeTo(cscr_Targeter upgrade) {
		angleOfSight = upgrade.angleOfSight;
		priority = upgrade.priority;
	}

	/// <summary>A live boat, neither docking nor docked, within the equipment's range (on the flat plane)</summary>
	public static bool IsValidTarget(cscr_AIUnit ai, cscr_Equipment eq) {
		return ai && ai.gameObject.activeInHierarchy && !ai.IsDestroyed
			&& ai.es_state != EnemyState.Docking && ai.es_state != EnemyState.Docked
			&& cscr_Util.WithinRange(ai._transform.position.ToFlat2D(), eq._transform.position.ToFlat2D(), eq.flt_minRange, eq.flt_maxRange);
	}
}
