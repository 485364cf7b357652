using UnityEngine;
using System.Collections;

/// <summary>
/// Use propaganda to make enemy crappy drones to retreat
/// </summary>
public class cscr_Addon_Propaganda : cscr_Addon {
    /// <summary>
    /// Where the propaganda spreads out from
    /// </summary>
    public GameObject muzzle;
    /// <summary>
    /// The speaker flapup effect
    /// </summary>
    public Detonator dtn_muzzleFlash;
    /// <summary>
    /// The propaganda announcement
    /// </summary>
    public AudioClip ac_speakerAnnounce;

    /// <summary>
    /// Delay between each propaganda release
    /// </summary>
    public float flt_waitTime = 3f;

    /// <summary>
    /// The chance that a propaganda effect will affect a crappy drone, in percentage
    /// </summary>
    public int int_chance = 50;

	void Start () {
        StartCoroutine(Idle());
	}

    IEnumerator Idle()
    {
        // Starts one wait period in the past, so the first pass counts as if the last scare was
        // flt_waitTime seconds ago.
        float lastScareTime = Time.time - flt_waitTime;
        while (true)
        {
            foreach (cscr_AIUnit aiUnit in cscr_ObjectCache.Instance.roc_aiUnits)
            {
                //if the enemy is null, not active, destroyed, about to die, a mothership, docked or retreating, don't bother checking
                if (aiUnit == null ||
                    !aiUnit.gameObject.activeSelf ||
                    aiUnit.IsDestroyed ||
                    aiUnit.IsAboutToDie ||
                    aiUnit.bool_isMotherShip ||
                    aiUnit.es_state == EnemyState.Docked ||
                    aiUnit.es_state == EnemyState.Retreating ||
                    Random.Range (0, 100) >= int_chance ||
                    !cscr_Util.WithinRange(_transform.position.ToFlat2D(), aiUnit._transform.position.ToFlat2D(), flt_minRange, flt_maxRange))
                    continue;

                aiUnit.Retreat();
                // Runs once for every drone sent back, so several drones in one pass give several
                // flashes.
                SpreadSound();
                lastScareTime = Time.time;
            }

            // Worked numbers: right after a scare scareChance is 1.5; after 20 s with no scare it
            // is 0.5. With flt_waitTime 3 this waits 3*1.5+1 = 5.5 s, down to 1.5 s. The extra
            // second applies only within 2 s of a scare.
            float scareChance = 1.5f - Mathf.Clamp01((Time.time - lastScareTime) * 0.05f);
            float waitTime = flt_waitTime * scareChance + (scareChance > 1.4f ? 1 : 0);

            float startTime = Time.time + waitTime;
            while(Time.time - startTime < 0)
            {
                // Moving the deadline forward by each paused frame keeps paused time out of the
                // wait.
                if (cscr_Flags.Paused)
                    startTime += Time.deltaTime;
                yield return null;
            }
        }
    }

    private void OnValidate()
    {
        int_chance = Mathf.Clamp(int_chance, 0, 100);
    }

    protected override void DoUpgrade(cscr_Equipment upgradeTo)
    {
        base.DoUpgrade(upgradeTo);
        cscr_Addon_Propaganda addon = upgradeTo as cscr_Addon_Propaganda;
        if (!addon)
            return;

        flt_waitTime = addon.flt_waitTime;
        int_chance = addon.int_chance;
        muzzle = addon.muzzle;
        dtn_muzzleFlash = addon.dtn_muzzleFlash;
        ac_speakerAnnounce = addon.ac_speakerAnnounce;
    }

    /// <summary>
    /// Spread the propaganda around
    /// </summary>
    public void SpreadSound()
    {
        // When dtn_muzzleFlash is set, muzzle must be set too, because muzzle is used without a
        // check.
        if (!dtn_muzzleFlash)
            return;
        Detonator muzzleFlash = (Detonator)Instantiate(dtn_muzzleFlash, muzzle.transform.position, muzzle.transform.rotation);
        muzzleFlash.name += "_MuzzleFlash(Instantiated)";
        muzzleFlash.Explode();

        if (ac_speakerAnnounce != null && !(cscr_AudioManager.Instance.IsPlaying(_transform)))
            cscr_AudioManager.Instance.Play(ac_speakerAnnounce, _transform, true, 0.2f, true);    //play the propaganda spread sound, but only if it’s not already playing to prevent “your mom” style radio stations with a yapper machine
    }
}
