/*
 * A serializable bundle of effect values (damage, slow amount and duration, fear duration, area
 * radius) that combine field by field through arithmetic operators and can be applied to AI units.
 * Applying affects the given unit and, when the radius is positive, every unit found in layer 14
 * within that radius. Each active unit loses health, is slowed for a time and wanders in fear for
 * a time. Coroutines started on each affected unit undo the timed parts, so they do not complete
 * if that unit's object is deactivated or destroyed first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class cscr_StatusEffect {
	[SerializeField] float flt_AOE_Range;
	[SerializeField] float flt_damage = 10f;
	[SerializeField] float flt_speedModifier = 0.25f;
	[SerializeField] float flt_speedModifierDuration = 2f;
	[SerializeField] float flt_fearDuration = 1f;

	/// <summary>
	/// This constructor zeroes every field and overrides the initializers above, so a freshly
	/// constructed effect does nothing when applied.
	/// </summary>
	public cscr_StatusEffect() {
		flt_damage = 0f;
		flt_speedModifier = 0f;
		flt_speedModifierDuration = 0f;
		flt_fearDuration = 0f;
		flt_AOE_Range = 0f;
	}

	public cscr_StatusEffect(float damage, float slow_modifier, float slow_duration, float fear_duration, float aoe_range) {
		flt_damage = damage;
		flt_speedModifier = slow_modifier;
		flt_speedModifierDuration = slow_duration;
		flt_fearDuration = fear_duration;
		flt_AOE_Range = aoe_range;
	}

	/// <summary>
	/// One holds 1 in every field, which makes it the identity for * and /.
	/// </summary>
	public static readonly cscr_StatusEffect One = new cscr_StatusEffect(1,1,1,1,1);

	public float Slow_Duration {
		get { return flt_speedModifierDuration; }
	}

	public float AOE_Range {
		get { return flt_AOE_Range; }
	}

	/// <summary>
	/// Returns true when at least one unit was collected, even if every one was then skipped as
	/// inactive.
	/// </summary>
	public bool ApplyStatusEffect(cscr_AIUnit unit, Vector3 position) {
		List<cscr_AIUnit> unitsToEffect = new List<cscr_AIUnit>();
		if (unit) 
			unitsToEffect.Add(unit);
		
		if (flt_AOE_Range > 0f) {
			// The mask 1<<14 limits the overlap to layer 14. The Contains check stops the directly
			// hit unit from being affected twice.
			foreach (Collider col in Physics.OverlapSphere(position, flt_AOE_Range, 1<<14)) {
				cscr_AIUnit colUnit = col.GetComponent<cscr_AIUnit>();
				if (unitsToEffect.Contains(colUnit)) continue;
				unitsToEffect.Add(colUnit);
			}
		}

		foreach (cscr_AIUnit affectedUnit in unitsToEffect) {
			if (!affectedUnit.gameObject.activeSelf) {
				Debug.Log("unit was not spawned yet?!?", affectedUnit);
				continue;
			}
			
			if (flt_damage > 0f) {
				affectedUnit.CurrentHealth -= flt_damage;
			}
			// The slow is a negative addition to the mover's modifiers, undone later by adding the
			// same amount back. For example, with 0.25 a modifier of 1 drops to 0.75 for the slow
			// duration.
			if (flt_speedModifier > 0f) {
				affectedUnit.IncreaseSpeedModifier(-flt_speedModifier);
				affectedUnit.StartCoroutine(StopSlow(affectedUnit));
			}
			if (flt_fearDuration > 0f) {
				// SetPathTo refuses while fearAmount is above zero, so the count is zeroed for
				// this call and then restored one higher; StopFear decrements it later. The wander
				// target lies between -100 and 99 units away on x and z.
				int fear = affectedUnit.fearAmount; 
				affectedUnit.fearAmount = 0;
				affectedUnit.SetPathTo(affectedUnit._transform.position + new Vector3(Random.Range(-100, 100), 0 ,Random.Range(-100, 100)));
				affectedUnit.fearAmount = fear + 1;
				affectedUnit.StartCoroutine(StopFear(affectedUnit));
			}
		}
		
		return unitsToEffect.Count > 0;
	}

	/// <summary>
	/// Applies the same per-unit effects as above to an explicit set of units, with no area search
	/// and no null filtering.
	/// </summary>
	void ApplyStatusEffect(params cscr_AIUnit[] units) {
		foreach (cscr_AIUnit unit in units) {
			if (!unit.gameObject.activeSelf) {
				Debug.Log("unit was not spawned yet?!?", unit);
				continue;
			}
			
			if (flt_damage > 0f) {
				unit.CurrentHealth -= flt_damage;
			}
			if (flt_speedModifier > 0f) {
				unit.IncreaseSpeedModifier(-flt_speedModifier);
				unit.StartCoroutine(StopSlow(unit));
			}
			if (flt_fearDuration > 0f) {
				int fear = unit.fearAmount; 
				unit.fearAmount = 0;
				unit.SetPathTo(unit._transform.position + new Vector3(Random.Range(-100, 100), 0 ,Random.Range(-100, 100)));
				unit.fearAmount = fear + 1;
				unit.StartCoroutine(StopFear(unit));
			}
		}
	}

    /// <summary>
    /// flt_speedModifier is read again when the wait ends, so changing this effect during the wait
    /// changes how much speed is given back.
    /// </summary>
    IEnumerator StopSlow(cscr_AIUnit unit) {
		yield return new WaitForSeconds(flt_speedModifierDuration);
		unit.IncreaseSpeedModifier(flt_speedModifier);
	}

	IEnumerator StopFear(cscr_AIUnit unit) {
		yield return new WaitForSeconds(flt_fearDuration);
		unit.fearAmount--;
	}

	#region Math Operators
	/// <summary>
	/// The operators combine the two effects field by field into a new effect. For example, damage
	/// 10 times damage 2 gives 20. Dividing by a zero field follows float rules and yields infinity
	/// or NaN.
	/// </summary>
	public static cscr_StatusEffect operator +(cscr_StatusEffect stat1, cscr_StatusEffect stat2) {
		return new cscr_StatusEffect(
			stat1.flt_damage + stat2.flt_damage,
			stat1.flt_speedModifier + stat2.flt_speedModifier,
			stat1.flt_speedModifierDuration + stat2.flt_speedModifierDuration,
			stat1.flt_fearDuration + stat2.flt_fearDuration,
			stat1.flt_AOE_Range + stat2.flt_AOE_Range);
	} 

	public static cscr_StatusEffect operator -(cscr_StatusEffect stat1, cscr_StatusEffect stat2) {
		return new cscr_StatusEffect(
			stat1.flt_damage - stat2.flt_damage,
			stat1.flt_speedModifier - stat2.flt_speedModifier,
			stat1.flt_speedModifierDuration - stat2.flt_speedModifierDuration,
			stat1.flt_fearDuration - stat2.flt_fearDuration,
			stat1.flt_AOE_Range - stat2.flt_AOE_Range);
	} 

	public static cscr_StatusEffect operator *(cscr_StatusEffect stat1, cscr_StatusEffect stat2) {
		return new cscr_StatusEffect(
			stat1.flt_damage * stat2.flt_damage,
			stat1.flt_speedModifier * stat2.flt_speedModifier,
			stat1.flt_speedModifierDuration * stat2.flt_speedModifierDuration,
			stat1.flt_fearDuration * stat2.flt_fearDuration,
			stat1.flt_AOE_Range * stat2.flt_AOE_Range);
	} 

	public static cscr_StatusEffect operator /(cscr_StatusEffect stat1, cscr_StatusEffect stat2) {
		return new cscr_StatusEffect(
			stat1.flt_damage / stat2.flt_damage,
			stat1.flt_speedModifier / stat2.flt_speedModifier,
			stat1.flt_speedModifierDuration / stat2.flt_speedModifierDuration,
			stat1.flt_fearDuration / stat2.flt_fearDuration,
			stat1.flt_AOE_Range / stat2.flt_AOE_Range);
	}
	#endregion
}
