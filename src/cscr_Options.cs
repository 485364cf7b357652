/*
 * Keeps player settings in static fields backed by PlayerPrefs. The static constructor runs
 * LoadOptions on first use; it seeds defaults through CreateOptions when keys are missing, then
 * copies every key into the fields. SaveOptions writes the fields back. Resolution is an index
 * into Screen.resolutions, held between MinimumResolution and the last index.
 */
using System;
using UnityEngine;

public class cscr_Options
{
    #region Fields
        public static float flt_mouse_sensitivity;
        public static int qualitySettings;
        public static float flt_volume_background;
        public static float flt_volume_sfx;
    
        public static bool bool_mute;
        public static bool bool_fullscreen;

        private static int int_resolution;
    #endregion

    #region Properties
        public static int Resolution
        {
            get
            {
                // Each read clamps the stored index and keeps the clamped value, so a shorter
                // resolution list is absorbed on read.
                int_resolution = Mathf.Clamp(int_resolution, MinimumResolution, Screen.resolutions.Length - 1);
                return int_resolution;
            }

            // Out-of-range values wrap instead of clamping, so stepping past either end cycles
            // through the list.
            set
            {
                // use this scenario instead of Mathf.Clamp if value uses the "rest-behavior"
                if (value >= Screen.resolutions.Length)
                {
                    int_resolution = MinimumResolution; // restart
                }
                else if (value < MinimumResolution)
                {
                    int_resolution = Screen.resolutions.Length - 1; // dive to the bottom
                }
                else
                {
                    int_resolution = value;
                }
            }
        }

        public static int MinimumResolution
        {
            get
            {
                // define minimum resolution dependent on desktopresolution
                for (int i = Screen.resolutions.Length - 1; i >= 0; i--)
                {
                    // Scanning from the top, this returns the index just above the highest entry
                    // that is smaller than 1024 wide and 768 high. For example, with 640x480,
                    // 800x600, 1024x768 and 1280x1024, the scan stops at 800x600 and returns 2. If
                    // no entry qualifies, it returns the last index.
                    if ((Screen.resolutions[i].height < 768) && (Screen.resolutions[i].width < 1024) && ((i + 1) < Screen.resolutions.Length)) { return i + 1; }
                }
                return Screen.resolutions.Length - 1;
            }
        }
    #endregion
    
    #region Methods
        /// <summary>
        /// Calling this static method forces the static constructor, and with it LoadOptions, to
        /// run.
        /// </summary>
        public static void Init()
        {
        }

        // loads the options from registry and assigns local values with new values
        // if no key for a resolution is found, then the default resolution gets written
        private static void LoadOptions()
        {
            // Runs first so each Get below finds a stored key. The Resolution key is written by
            // ResetResolutionToDefault.
            CreateOptions();
            
            flt_mouse_sensitivity   = PlayerPrefs.GetFloat("MouseSensitivity");
            int_resolution          = PlayerPrefs.GetInt("Resolution");

            flt_volume_background   = PlayerPrefs.GetFloat("VolumeBackground");
            flt_volume_sfx          = PlayerPrefs.GetFloat("VolumeSFX");
            // Booleans are stored as the ints 0 and 1.
            bool_mute               = Convert.ToBoolean(PlayerPrefs.GetInt("Mute"));

            qualitySettings         = PlayerPrefs.GetInt("Qualitylevel");
            bool_fullscreen         = Convert.ToBoolean(PlayerPrefs.GetInt("Fullscreen"));

            // A saved index beyond the current resolution list falls back to the 1024x768 default.
            if (int_resolution >= Screen.resolutions.Length)
            {
                ResetResolutionToDefault();
            }
        }

        static cscr_Options()
        {
            LoadOptions();
        }

        /// <summary>
        /// creates basic options in registry
        /// (if no keys are found)
        /// </summary>
        public static void CreateOptions()
        {
            if (!PlayerPrefs.HasKey("MouseSensitivity"))
            {
                // Only a missing MouseSensitivity key triggers the defaults, so a store that has
                // that key but lacks others is not filled in.
                ResetResolutionToDefault();
                PlayerPrefs.SetFloat("MouseSensitivity", 1.1f);
                PlayerPrefs.SetFloat("VolumeBackground", 0.5f);
                PlayerPrefs.SetFloat("VolumeSFX", 0.5f);
                PlayerPrefs.SetInt("Mute", Convert.ToInt32(false));

                PlayerPrefs.SetInt("Qualitylevel", 6);
                PlayerPrefs.SetInt("Fullscreen", Convert.ToInt32(true));
            }
        }

        /// <summary>
        /// saves the local options into playerprefs
        /// </summary>
        public static void SaveOptions()
        {
            PlayerPrefs.SetFloat("MouseSensitivity", flt_mouse_sensitivity);
            PlayerPrefs.SetInt("Resolution", int_resolution);

            PlayerPrefs.SetFloat("VolumeBackground", flt_volume_background);
            PlayerPrefs.SetFloat("VolumeSFX", flt_volume_sfx);
            PlayerPrefs.SetInt("Mute", Convert.ToInt32(bool_mute));

            PlayerPrefs.SetInt("Qualitylevel", qualitySettings);
            PlayerPrefs.SetInt("Fullscreen", Convert.ToInt32(bool_fullscreen));
        }
        
        /// <summary>
        /// searches the default resolution 1024:768
        /// sets && saves it to the local variable
        /// and the registry afterwards
        /// </summary>
        private static void ResetResolutionToDefault()
        {
            int_resolution = 0;
            // The loop keeps the last 1024x768 match, or index 0 when none exists, and the result
            // is saved to PlayerPrefs at once.
            for (int i = 0; i < Screen.resolutions.Length; i++)
            {
                if (Screen.resolutions[i].height == 768 && Screen.resolutions[i].width == 1024)
                {
                    int_resolution = i;
                }
            }
            PlayerPrefs.SetInt("Resolution", int_resolution);
        }
    #endregion
}
