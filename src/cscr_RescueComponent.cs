using System;
using System.Collections;
using UnityEngine;

//this component is used for rescuing castaways from wrecks,
//the rescue twin of cscr_AssaultComponent. Stage 0 is the
//pick-up animation, played for every pick-up.
public class cscr_RescueComponent : cscr_EquipmentComponent
{
    /// <summary>
    /// Set by the owner in its Awake; it takes the castaways over and unloads them at home.
    /// </summary>
    public IRescuer ire_rescuer;

    /// <summary>
    /// Wrecks are searched within flt_range of this point (dock or helipad), both set by the owner.
    /// </summary>
    public Transform trf_rangeStart;
    public float flt_range;

    /// <summary>
    /// Castaways taken in one go; with 1 they are picked up one after the other.
    /// </summary>
    public int int_simultaneousCastaways = 1;

    public float flt_pirateFadeTime = 1f;

    /// <summary>
    /// Rescued castaways aboard; a rescuer that destroys them leaves destroyed entries.
    /// </summary>
    public cscr_Pirate[] arr_pirates { get; private set; } = new cscr_Pirate[0];
    int int_piratesAboard;

    public bool IsFull
    {
        get { return int_piratesAboard >= ire_rescuer.MaxPirates; }
    }

    #region Rescuing

    /// <summary>
    /// The nearest wreck in range (on the flat plane) with castaways left that no other rescuer
    /// has claimed, or null.
    /// </summary>
    public cscr_Wreck FindTarget()
    {
        // The owner sets the range in its Start, after its search may have begun.
        if (!trf_rangeStart)
        {
            return null;
        }

        Vector2 origin = trf_rangeStart.position.ToFlat2D();
        cscr_Wreck closest = null;
        float flt_closest = flt_range * flt_range;
        foreach (var wreck in cscr_ObjectCache.Instance.roc_wrecks)
        {
            if (!wreck || wreck.RemainingCastaways <= 0)
            {
                continue;
            }

            if (wreck.BeingTargeted && !ReferenceEquals(wreck.TargetedBy, ire_rescuer))
            {
                continue;
            }

            float sqrDistance = (wreck._transform.position.ToFlat2D() - origin).sqrMagnitude;
            if (sqrDistance <= flt_closest)
            {
                closest = wreck;
                flt_closest = sqrDistance;
            }
        }

        return closest;
    }

    //rescue castaways until full or the wreck is empty
    public IEnumerator Rescue(cscr_Wreck wreck)
    {
        // Grows the array after an upgrade, keeping whoever is aboard.
        if (arr_pirates == null || arr_pirates.Length < ire_rescuer.MaxPirates)
        {
            var pirates = new cscr_Pirate[ire_rescuer.MaxPirates];
            if (arr_pirates != null)
            {
                arr_pirates.CopyTo(pirates, 0);
            }
            arr_pirates = pirates;
        }

        while (wreck && !IsFull && wreck.RemainingCastaways > 0)
        {
            while (cscr_Flags.Paused)
            {
                yield return null;
            }

            if (int_simultaneousCastaways > 1)
            {
                // Entries stay null where the wreck runs out first.
                var castaways = new cscr_Pirate[Mathf.Min(int_simultaneousCastaways, ire_rescuer.MaxPirates - int_piratesAboard)];
                for (int a = 0; a < castaways.Length; a++)
                {
                    castaways[a] = wreck.GetCastaway(true);
                }

                yield return StartCoroutine(PlayPickUp());

                bool destroy = false;
                yield return StartCoroutine(ire_rescuer.TakePirates(castaways, d => destroy = d));

                foreach (var castaway in castaways)
                {
                    TakeAboard(castaway, destroy);
                }
            }
            else
            {
                yield return StartCoroutine(ire_rescuer.MoveToNextCastaway(wreck));

                if (!wreck)
                {
                    break;
                }

                // A castaway destroyed meanwhile is only dropped; the loop takes the next one.
                var castaway = wreck.GetCastaway(true);
                if (!castaway)
                {
                    continue;
                }

                yield return StartCoroutine(PlayPickUp());

                yield return StartCoroutine(ire_rescuer.TakePirate(castaway, flt_pirateFadeTime, (destroy, pirate) => TakeAboard(pirate, destroy)));
            }
        }

        // Full or empty: the wreck is left to others.
        ire_rescuer.FreeWreck();
    }

    private void TakeAboard(cscr_Pirate pirate, bool destroy)
    {
        if (!pirate)
        {
            return;
        }

        arr_pirates[int_piratesAboard++] = pirate;

        //Rescuing the leader captures him, as boarding does
        if (pirate.bool_pirateLeader)
        {
            cscr_Mission.CurrentMission.HasCapturedPirateLeader = true;
        }

        if (destroy)
        {
            Destroy(pirate.gameObject);
        }
    }

    private IEnumerator PlayPickUp()
    {
        PlayAnimation(0, false);

        //wait until we are unpaused and played
        while (cscr_Flags.Paused || isPlaying(0))
        {
            yield return null;
        }
    }

    #endregion

    public void ClearPirates()
    {
        int_piratesAboard = 0;
        if (arr_pirates != null)
        {
            Array.Clear(arr_pirates, 0, arr_pirates.Length);
        }
    }

    #region UnLoading

    //release all the castaways this rescuer has taken home
    public IEnumerator Unload()
    {
        yield return StartCoroutine(ire_rescuer.Unload());

        ClearPirates();
    }

    #endregion
}
