/*
 * Global settings: audio volumes that can change at run time, and clips plus the loading-screen
 * prefab that Init loads from Resources. It also holds fixed gameplay, input and layer-mask
 * constants.
 */
using UnityEngine;

public static class cscr_OptionsStatic
{
    public static float flt_SFXVolume = 0.5f;
    public static float flt_BackgroundVolume = 0.5f;

    public static AudioClip ac_button_menu
    {
        get;
        private set;
    }
    public static AudioClip ac_button_ingameEnabled
    {
        get;
        private set;
    }
    public static AudioClip ac_button_ingameDisabled
    {
        get;
        private set;
    }
    public static GameObject gobj_loadingbar
    {
        get;
        private set;
    }

    /// <summary>
    /// Must run before the clip and prefab properties are read; until then they are null. A missing
    /// path or a wrong asset type also leaves the property null.
    /// </summary>
    public static void Init()
    {
        ac_button_menu = Resources.Load("Sounds/menuping") as AudioClip;
        ac_button_ingameEnabled = Resources.Load("Sounds/Button ingame") as AudioClip;
        ac_button_ingameDisabled = Resources.Load("Sounds/kanniet") as AudioClip;
        gobj_loadingbar = Resources.Load("Interface/LoadingScreen", typeof(GameObject)) as GameObject;
    }

    public static Color col_day = new Color(0.2F, 0.2F, 0.2F, 1.0F);
    public static Color col_dusk = new Color(0.1F, 0.1F, 0.1F, 1.0F);

    public const float flt_refund = 0.6f;
    public const int int_moneyForKill = 1;
    public const float flt_civUnitExplosionTime = 5.0f;
    /// <summary>
    /// The shortest gap between the two clicks of a double click.
    /// </summary>
    public const float flt_timeBetweenClicks = 0.05f;
    /// <summary>
    /// Constants used by code in other parts of the program.
    /// </summary>
    public const float flt_distanceToTarget = 15f;
    public const float flt_meritPerSecEarly = 0.15f;

    public const float flt_placeRadius = 5f;

    public const float flt_showingTimeStartLevelCinematics = -1f;

    public const float flt_mouseover_interface_time = 1f;

    public const float flt_buttonClickVolume = 0.3f;
    public const float flt_buttonInGameClickVolume = 0.6f;
    public const float flt_CheatMultiplier = 1f;

    public const string id_savedUnits = "ASDFGHJKL";
    public const string key_savedUnits = "QWERTYUIOP";

    public const int lym_units = 278784;

    /// <summary>
    /// Passed as the layer mask to Physics.Raycast by the double-click focus in cscr_InputManager.
    /// </summary>
    public const int lym_ZoomAble = 2900224;
}
