/*
 * A projectile turret that fires as soon as the base frame logic has cleared the reload, a target
 * exists and the turret has stopped turning.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public sealed class cscr_Turret_Conventional : cscr_Turret_Fire
{
	#region Editor Variables

	#endregion

	#region Private Variables

	#endregion

	#region Methods

	protected override void Awake()
	{
		base.Awake();

		// Disabling the component here keeps Update from running without muzzles or a projectile
		// prefab.
		if(trf_muzzles == null)
		{
			Debug.LogError("muzzles not defined for: " + name, gameObject);
			enabled = false;
			return;
		}

		if(pt_projectile == null)
		{
			Debug.LogError("projectile not defined for: " + name, gameObject);
			enabled = false;
			return;
		}
	}
	
	protected override void Update()
	{
		if(!this)  //Null check to pretend bullets to access an instance that has already been destroyed
			return;

		if(cscr_Flags.Paused)
			return;
	
		base.Update();

		// base.Update runs first because it sets IsTurning and clears bool_recharging for this
		// frame.
		if(!bool_recharging && target && !IsTurning)
		{
			FireProjectile();
		}
	}

	/// <summary>
	/// After the delay, this places a cube at pos and pauses the editor.
	/// </summary>
	IEnumerator BreakAfterTime(float time, Vector3 pos)
	{
		yield return new WaitForSeconds(time);

		GameObject g = GameObject.CreatePrimitive(PrimitiveType.Cube);
		g.transform.position = pos;

		Debug.Break();
	}

	#endregion
}
