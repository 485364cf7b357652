/*
 * Each unpaused frame, the buoy turns a light beam toward its targeter's current target, or spins
 * it slowly when there is none, and marks every chosen player ship within its range as boosted by
 * this buoy. It registers with the object cache on Awake and unregisters in OnDestroy. On upgrade
 * it copies its tuning values from the upgrade prefab, and ApplyData passes the beam's current
 * rotation on to the new instance.
 */
using UnityEngine;

public sealed class cscr_Buoy : cscr_Addon
{
    public AudioClip ac_placeSound;
    private Transform trf_beam;

    public float flt_FocusrotateSpeed = 5f;
    public float flt_IdlerotateSpeed = 1f;
    public float flt_SpeedBoost = 1.5f;

    protected override void Awake()
    {
        base.Awake();

        // The beam is the transform of the first Light found on this object or its children, so
        // the prefab needs a Light somewhere under it.
        trf_beam = _transform.GetComponentInChildren<Light>().transform;

        //cache it to save speed
        cscr_ObjectCache.Instance.RegisterBuoy(this);
    }

    private void OnDestroy()
    {
        cscr_ObjectCache.Instance.UnregisterBuoy(this);
    }

    protected override void Update()
    {
        // Returning before base.Update and the targeter update freezes the beam and leaves every
        // ship's boost as it was while paused.
        if (cscr_Flags.Paused)
        {
            return;
        }
        
        base.Update();

        targeter.UpdatePreferredTarget(false);

        if (targeter.CurrentTarget)
        {
            var lookRot = Quaternion.LookRotation(targeter.CurrentTarget._transform.position - _transform.position);
            // RotateTowards turns at most flt_FocusrotateSpeed degrees per second; with 5 at 60
            // fps, that is about 0.083 degrees a frame.
            trf_beam.rotation = Quaternion.RotateTowards(trf_beam.rotation, lookRot, flt_FocusrotateSpeed * Time.deltaTime);
        }
        else
        {
            trf_beam.Rotate(0, flt_IdlerotateSpeed * Time.deltaTime, 0);
        }

        //set the speed boost
        foreach (var ship in cscr_Armory.Instance.ChosenUnits)
        {
            if (cscr_Util.WithinRange(_transform.position.ToFlat2D(), ship._transform.position.ToFlat2D(), flt_minRange, flt_maxRange))
            {
                ship.SpeedBoostBuoy = this;
            }
            else if (ship.SpeedBoostBuoy == this)
            {
                ship.SpeedBoostBuoy = null;
            }
        }
    }

    #region Upgrade

    protected override void DoUpgrade(cscr_Equipment upgradeTo)
    {
        base.DoUpgrade(upgradeTo);

        var buoyUp = upgradeTo as cscr_Buoy;
        if (!buoyUp)
        {
            return;
        }

        flt_FocusrotateSpeed = buoyUp.flt_FocusrotateSpeed;
        flt_IdlerotateSpeed = buoyUp.flt_IdlerotateSpeed;
        ac_placeSound = buoyUp.ac_placeSound;
        flt_SpeedBoost = buoyUp.flt_SpeedBoost;
    }

    protected override void ApplyData(cscr_Equipment newEquipment)
    {
        var buoyUp = newEquipment as cscr_Buoy;
        if (!buoyUp)
        {
            return;
        }

        if (trf_beam && buoyUp.trf_beam)
        {
            // The rotation goes from this buoy to the new equipment, so the upgraded beam keeps
            // aiming where the old one did.
            buoyUp.trf_beam.rotation = trf_beam.rotation;
        }
    }

    #endregion
}
