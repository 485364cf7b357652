using UnityEngine;

/// <summary>
/// A spotting searchlight
/// </summary>
public class cscr_Addon_Searchlight : cscr_Addon {

    /// <summary>
    /// Where the beam is anchored, the base.
    /// </summary>
    public Transform trf_base;
    /// <summary>
    /// Where the beam comes from
    /// </summary>
    public Transform trf_beam;

    //m_searchlight-param
    public float flt_FocusrotateSpeed = 5f;
    public float flt_IdlerotateSpeed = 1f;

    public float bonusTurretRotationSpeed = 2;		//effectiveness against seeker rockets, increase turning speed
    public float bonusTurretFireSpeed = 2;			//effectiveness against seeker rockets, decrease time between fire in seconds
    public cscr_StatusEffect bonusSAMultiplier = new cscr_StatusEffect();


    protected override void Awake()
    {
        base.Awake();
        // Both transforms are needed. If either one is missing, the light disables itself.
        if (trf_base && trf_beam)
            return;
        Debug.LogError("base not defined for: " + name, gameObject);
        enabled = false;
    }

    public override void CleanAndDestroy()
    {
        base.CleanAndDestroy();
    }

    protected override void Update () {
        if(cscr_Flags.Paused)
            return;

        base.Update();
	 	targeter.UpdatePreferredTarget(false);
		
		if (targeter.CurrentTarget)
		{
			Quaternion targetRotationBeam = Quaternion.LookRotation (targeter.CurrentTarget._transform.position - trf_base.position);	//finding target locking angle
            //targeter.CurrentTarget._transform.position (position of air units (origin))- trf_base.position (position of searchlight base)
			
			Quaternion premoveRotation = Quaternion.RotateTowards(trf_base.rotation, targetRotationBeam, (flt_FocusrotateSpeed * Time.deltaTime)); //current rotation to new angle with a set rotationspeed
			// Only the yaw from the limited turn is kept, at up to flt_FocusrotateSpeed degrees
			// per second. The base's pitch and roll stay as they were.
			trf_base.rotation = Quaternion.Euler (trf_base.rotation.eulerAngles.x, premoveRotation.eulerAngles.y, trf_base.rotation.eulerAngles.z); //since we only want to rotate around y-axis set the axis accordingly ()
			
			targetRotationBeam = Quaternion.LookRotation (targeter.CurrentTarget._transform.position - trf_beam.position); //finding target locking angle with respect to the search light's beam as origin
			// The beam's pitch snaps straight to the target with no rate limit, unlike the base's
			// yaw. Its yaw and roll are left as they were.
			trf_beam.rotation = Quaternion.Euler (-targetRotationBeam.eulerAngles.x, trf_beam.rotation.eulerAngles.y, trf_beam.rotation.eulerAngles.z); //since we only want to rotate around x-axis set the axis accordingly
		}
		else 
		{
			// Idle sweep of flt_IdlerotateSpeed degrees per second about the base's local Y.
			trf_base.Rotate (0, flt_IdlerotateSpeed * Time.deltaTime, 0); //if there is no target, just rotate it on y axis a bit
		}


        
	}

    protected override void DoUpgrade(cscr_Equipment upgradeTo)
    {
        base.DoUpgrade(upgradeTo);
        cscr_Addon_Searchlight addon = upgradeTo as cscr_Addon_Searchlight;
        if (!addon)
            return;

        trf_base = addon.trf_base;
        trf_beam = addon.trf_beam;
    }

    protected override void ApplyData(cscr_Equipment newEquipment)
    {
        cscr_Addon_Searchlight addon = newEquipment as cscr_Addon_Searchlight;
        if (!addon)
            return;

        // Carries the current aim over to the replacement, so the light does not jump when the
        // equipment changes.
        if(trf_base && addon.trf_base)
            addon.trf_base.rotation = trf_base.rotation;
        if (trf_beam && addon.trf_beam)
            addon.trf_beam.rotation = trf_beam.rotation;
    }
}
