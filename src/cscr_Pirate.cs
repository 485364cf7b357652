/*
 * Controls a pirate character built on cscr_Human. Each frame it compares its distance to the
 * cached camera transform against two thresholds: one hides the whole model when far away, the
 * other shows the drowning icon only when the camera is farther than its threshold. A leader
 * pirate hides its drowning icon and gets a floating leader icon at start. Surrender() runs a
 * coroutine that removes the drowning icon, fades the weapon and switches to surrender animations.
 */
using UnityEngine;
using System.Collections;
using System;

[RequireComponent(typeof(Fader))]
public class cscr_Pirate : cscr_Human {

	//Objects
	public Transform trf_body;
	public Transform trf_weapon;
	public Transform trf_pickupHandle;
	
	//Animations
	public AnimationClip ac_surrenderAnimation;
	public AnimationClip ac_surrenderIdleAnimation;
	
	//Pirate Specific AI Variables
	public int int_value = 10;
	public bool bool_pirateLeader;
	public float flt_drowningIconHideDistance = 35;
	public float flt_pirateHideDistance = 60;
	
	//Values
	[SerializeField]
	GameObject gobj_modelContainer;
	[SerializeField]
	GameObject gobj_drowningIcon;
	
	//Private
	Transform trf_camTransform;
	bool bool_isPirateVisible;
	bool bool_isIconVisible;
	
	//Getter and Setter New
	public Material OrginalMaterial { get; set; }
	
	//This function is called when the script instance is being loaded
	protected override void Awake () 
	{
		base.Awake();
		OrginalMaterial = trf_body.GetComponent<Renderer>().material;
		// Assumes a cscr_CameraContainer exists in the scene; its camera transform is cached here
		// for every distance check in Update.
		trf_camTransform = (FindObjectOfType(typeof(cscr_CameraContainer)) as cscr_CameraContainer).camera.transform;
		if(ac_surrenderAnimation != null)
		{
			// The clip is registered under its own name so the CrossFade by name in DoSurrender
			// can find it.
			_animation.AddClip(ac_surrenderAnimation,ac_surrenderAnimation.name);
		}
		// Both flags start true, so the first Update only calls SetActive when a state actually
		// has to change.
		bool_isPirateVisible = true;
		bool_isIconVisible = true;
	}
	
	//This function is called just after the object is enabled
	protected void Start()
	{
		// Only leaders continue past this point.
		if(!bool_pirateLeader)	return;
		if(gobj_drowningIcon)	gobj_drowningIcon.gameObject.SetActive(false);
		cscr_IngameInterface.Instance.PirateLeaderInWaterToolTip();
		Transform _leaderIcon = ((GameObject)Instantiate(Resources.Load("Pirate/Pirates/PirateLeaderIcon"))).transform;
		_leaderIcon.position = _transform.position + Vector3.up * 5;
		// Parenting keeps the icon 5 units above the pirate as it moves.
		_leaderIcon.parent = _transform;
	}

	//This function is called every frame, if the MonoBehaviour is enabled
	protected override void Update () 
	{
		base.Update();
		if(cscr_Util.WithinRange(_transform.position, trf_camTransform.position, flt_pirateHideDistance))
		{
			if(!bool_isPirateVisible)
			{
				gobj_modelContainer.SetActive(true);
				bool_isPirateVisible = true;
			}
		}
		else if(bool_isPirateVisible)
		{
			gobj_modelContainer.SetActive(false);
			bool_isPirateVisible = false;
		}
		
		if(gobj_drowningIcon)
		{
			
			// The icon is hidden near the camera, not far from it: at 40 units the model and icon
			// both show, and at 70 only the icon shows.
			if(cscr_Util.WithinRange(_transform.position, trf_camTransform.position, flt_drowningIconHideDistance))
			{
				if(bool_isIconVisible)
				{
					gobj_drowningIcon.SetActive(false);
					bool_isIconVisible = false;
				}
			}
			else if(!bool_isIconVisible)
			{
				gobj_drowningIcon.SetActive(true);
				bool_isIconVisible = true;
			}
		}
		
	}
	
	//Helper Methods 
	public void Surrender(bool instant = false)
	{
		// StartCoroutine needs an active, enabled behaviour, so the call is skipped otherwise.
		if(gameObject.activeInHierarchy && enabled)
			StartCoroutine(DoSurrender(instant));
	}
	
	IEnumerator DoSurrender(bool instant)
	{
		Transform drown = _transform.FindChild("DrowningIcon");
		if(drown)
			Destroy(drown.gameObject);
		
		if(trf_weapon != null)
		{
			 cscr_Util.Fade(trf_weapon.gameObject, false, 1, true);
		}
		if(instant)
		{
			// The instant path skips the surrender clip and loops the surrender idle at once.
			bool_loopIdle = false;
			_animation.wrapMode = WrapMode.Loop;
			_animation.Play(ac_surrenderIdleAnimation.name);
		}
		else if(ac_surrenderAnimation)
		{
			bool_loopIdle = false;
		    _animation.CrossFade(ac_surrenderAnimation.name);
	        _animation.wrapMode = WrapMode.Once;

			//Speed up 
			if(ac_defaultAnimation.name.ToLower().Contains("crouched"))
				_animation[ac_surrenderAnimation.name].time = 1.5f;
			
			// Waits for the clip length minus 1.5 seconds before blending to the idle clip, so a 4
			// second clip waits 2.5 seconds.
			yield return new WaitForSeconds(ac_surrenderAnimation.length - 1.5f);
			_animation.CrossFade(ac_surrenderIdleAnimation.name);
		}
	}
}
