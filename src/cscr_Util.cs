/*
 * Static helpers shared across gameplay. They pause and resume through the time scale and a paused
 * flag, toggle camera blur and fading, search parents for a component, and compare distances using
 * squared magnitudes. MissionStarted caches the four corner buoys and the water bounds.
 * IsWithinLevel reads those cached buoys, so MissionStarted must run before it or the buoy
 * properties are null.
 */
using System;
using UnityEngine;

public static class cscr_Util
{
    private static GameObject buoySE;
    private static GameObject buoySW;
    private static GameObject buoyNE;
    private static GameObject buoyNW;

    static Func<bool> fn;

    public static GameObject BuoySE
    {
        get { return buoySE; }
    }

    public static GameObject BuoySW
    {
        get { return buoySW; }
    }

    public static GameObject BuoyNE
    {
        get { return buoyNE; }
    }

    public static GameObject BuoyNW
    {
        get { return buoyNW; }
    }

    /// <summary>
    /// Index 0 holds the water's maximum corner and index 1 its minimum, both filled by
    /// MissionStarted.
    /// </summary>
    public static readonly Vector3[] waterBorders = new Vector3[2];

    //serch parents recursively for the given T
    public static T GetComponentInParents<T>(Component comp) where T : Component
    {
        // The component itself is checked before its ancestors. The search returns null after the
        // root.
        T found = comp.GetComponent<T>();
        if (found != null) return found;

        Transform parent = comp.transform.parent;
        if (parent == null) return null;

        //recursive call
        return GetComponentInParents<T>(parent);
    }

    public static void Pause()
    {
        cscr_Flags.Paused = true;
        // A time scale of 0 freezes all scaled time until Resume sets it back to 1.
        Time.timeScale = 0;

        // Sound is paused only once a mission exists and has left the BRIEFING_OR_ARMORY state, so
        // pausing in menus leaves audio alone.
        if (cscr_Mission.CurrentMission && cscr_Mission.CurrentMission.MissionState != MissionState.BRIEFING_OR_ARMORY)
        {
            // A static class cannot run coroutines, so the GUI manager hosts it. It is passed a
            // delegate that reads the live pause flag.
            cscr_GUIManager.Instance.StartCoroutine(cscr_AudioManager.Instance.PauseAllInGameSound(() => cscr_Flags.Paused));
        }
    }

    public static void Resume()
    {
        cscr_Flags.Paused = false;
        Time.timeScale = 1;
    }

    public static void CameraBlur(bool state)
    {
        GameObject mainCam = Camera.main.gameObject;
        BlurEffect blurEffect = mainCam.GetComponent<BlurEffect>();

        // If the camera has no blur component, nothing happens.
        if (blurEffect != null)
        {
            blurEffect.enabled = state;
        }
    }

    /// <param name="killAfterFade">Disables the gameObject after fade-out process.</param>
    public static void Fade(this GameObject caller, bool fadeIn, float duration, bool includeChildren = true, bool killAfterFade = false)
    {
        Fader fader = caller.GetComponent<Fader>();

        // If the object has no Fader, the call does nothing.
        if (fader)
        {
            fader.StartFade(fadeIn, duration, includeChildren, killAfterFade);
        }
    }

    public static void MissionStarted()
    {
        #region Refill buoy variables

        buoyNE = GameObject.Find("Buoy NE");
        buoyNW = GameObject.Find("Buoy NW");
        buoySE = GameObject.Find("Buoy SE");
        buoySW = GameObject.Find("Buoy SW");

        GameObject water = GameObject.Find("Water");
        // Extents are half the bounds size, added to and subtracted from the transform position. A
        // position at the origin with extents (500, 0, 400) gives (500, 0, 400) and (-500, 0,
        // -400).
        waterBorders[0] = water.transform.position + water.GetComponent<Renderer>().bounds.extents;
        waterBorders[1] = water.transform.position - water.GetComponent<Renderer>().bounds.extents;

        #endregion
    }

    public static bool IsWithinLevel(this Vector3 position, float margin = 0f)
    {
        // The bounds are z between the SE and NW buoys and x between the SW and NE buoys. A
        // positive margin widens the area and a negative one shrinks it.
        return position.z >= BuoySE.transform.position.z - margin && position.z <= BuoyNW.transform.position.z + margin &&
               position.x >= BuoySW.transform.position.x - margin && position.x <= BuoyNE.transform.position.x + margin;
    }

    public static bool WithinRange(this Vector2 v1, Vector2 v2, float range)
    {
        // Comparing squared values avoids a square root: an offset of (3, 4) gives 25, which is
        // within a range of 5. The bound is inclusive.
        return (v1 - v2).sqrMagnitude <= range * range;
    }

    public static bool WithinRange(Vector2 v1, Vector2 v2, float minRange, float maxRange)
    {
        var magSq = (v1 - v2).sqrMagnitude;

        // Both ends are inclusive, so a distance equal to minRange or maxRange counts as within
        // range.
        return magSq >= minRange * minRange && magSq <= maxRange * maxRange;
    }

    public static bool WithinRange(Vector3 v1, Vector3 v2, float range)
    {
        return (v1 - v2).sqrMagnitude <= range * range;
    }

    public static bool WithinRange(Vector3 v1, Vector3 v2, float minRange, float maxRange)
    {
        var magSq = (v1 - v2).sqrMagnitude;

        return magSq >= minRange * minRange && magSq <= maxRange * maxRange;
    }
}
