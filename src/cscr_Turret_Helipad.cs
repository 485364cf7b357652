/*
 * A helipad that owns one helicopter, which sits under a child transform named "AnchorPoint".
 * Awake must find that anchor, or the component disables itself. FirstBuy creates the helicopter,
 * links it back to this pad and snaps it to the anchor, so FirstBuy must run before DoUpgrade or
 * the Helicopter property, which both use heli_heli. An upgrade forwards Upgrade to the
 * helicopter. Removal that is not from an upgrade first releases the ship an assault helicopter
 * was attacking.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class cscr_Turret_Helipad : cscr_Turret
{
	public cscr_Helicopter heli_helicopter;

	private GameObject gobj_anchorPosition;
	private cscr_Helicopter heli_heli;

	private Transform trf_heliParent;

	public Transform Helicopter { get { return heli_heli._transform; } }
	public Transform AnchorPosition { get { return gobj_anchorPosition.transform; } }

	protected override void Awake()
	{
		base.Awake();
		
		// If several children share the name, the last one found becomes the anchor.
		foreach(Transform child in _transform)
			if(child.name == "AnchorPoint")
				gobj_anchorPosition = child.gameObject;
		if(gobj_anchorPosition == null)
		{
			Debug.LogError("anchorPosition not defined for: " + name, gameObject);
			enabled = false;
			return;
		}
		// A missing prefab only warns; the pad stays enabled.
		if(heli_helicopter == null)
		{
			Debug.LogWarning("helicopter not defined for: " + name, gameObject);
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		if(heli_heli)
			Destroy(heli_heli.gameObject);
	}

	public override void FirstBuy()
	{
		heli_heli = Instantiate(heli_helicopter) as cscr_Helicopter;
		heli_heli.thp_helipad = this;
		// Zero local position and rotation place the helicopter exactly on the anchor.
		heli_heli._transform.parent = AnchorPosition;
		heli_heli._transform.localPosition = Vector3.zero;
		heli_heli._transform.localRotation = Quaternion.identity;
	}
	
	protected override void DoUpgrade(cscr_Equipment upgradeTo)
	{
		base.DoUpgrade(upgradeTo);
		
		heli_heli.Upgrade();
	}

	public override void CleanAndDestroy(bool fromUpgrade)
	{
		// When fromUpgrade is true, the release and destroy steps are skipped and only the base
		// cleanup runs.
		if(!fromUpgrade)
		{
			var assault = heli_heli as cscr_Helicopter_Assault;
			//Send chopper back
			if(assault)
			{
				var target = assault.ascom_assault.CurrentTarget;
				if(target != null)
				{
					// Assault flags are cleared only if this pad's helicopter is the one
					// assaulting the target.
					if(target && target.Heli_AssaultedBy == heli_heli)
					{
						target.Heli_AssaultedBy = null;
						target.AssaultTargeting = false;
						target.RubberboatTargeting = false;
					}
					// The target's engine restarts whether or not this helicopter was its
					// assaulter.
					target.StartEngine(0);
				}
			}


			Destroy(heli_heli.gameObject);
		}

		// The base detaches the container's children, destroys the container and then destroys
		// this object.
		base.CleanAndDestroy(fromUpgrade);
	}
}
