/*
 * Sets up a mission scene and runs its two currencies: turret points buy units, and Merit buys
 * equipment. Awake reads the level number from the scene name, finds the GUI, loads the buoy and
 * seamine prefabs, measures the map from the NW buoy, deactivates the object and applies day, dusk
 * or night lighting. Units bought with PurchaseUnit spawn inactive at spawn points, and equipment
 * is charged or previewed against Merit; ReturnUnit and ReturnEquipment refund these. When
 * re-enabled with pre-chosen units, OnEnable spawns and equips them and calls Deploy, which
 * activates the units, starts the mission or tutorial and raises MeritChanged.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class cscr_Armory : MonoBehaviour
{
    #region Static Properties

    public static cscr_Armory Instance
    {
        get { return instance; }
    }

    public int Merit
    {
        get { return _merit; }

        set
        {
            // Merit is capped at 9999 but has no lower bound, so 9995 plus 10 stores 9999. Every
            // set raises MeritChanged, even if the value is unchanged.
            _merit = Mathf.Min (value, 9999);
            OnMeritChanged ();
        }
    }

    public cscr_PlayerUnit[] ChosenUnits
    {
        get { return arr_chosenunits; }
    }

    // Merit has changed!
    public event Action MeritChanged;

    #endregion

    #region Component Setting

    public Light[] lights;
    public int int_turretPoints;
    public cscr_PlayerUnit[] arr_preChosenUnits;
    public cscr_Equipment[] arr_preChosenEquipment;
    public cscr_Equipment[] arr_equipment;
    public GameObject[] arr_specials;
    [HideInInspector]
    public cscr_Mine mine;
    [HideInInspector]
    public cscr_Buoy buoy;
    public bool bool_addons = false;
    public DayMode dayMode;
    public Material mat_nightSkybox;
    public Material mat_duskSkybox;
    public Material mat_nightLightWater;
    public Vector2 mapsize;
    #endregion

    #region Internal Props

    private Transform trf_spawnPoints;
    private static cscr_Armory instance;
    public bool bool_mineEnabled = true;
    public bool bool_buoyEnabled = true;
    private int _merit;
    #endregion

    #region GUI

    private cscr_ArmoryGUI gui_armoryGUI;
    #endregion

    #region DayMode Skybox/Light
    /// <summary>
    /// Components are written as hundredths, giving (0.09, 0.11, 0.16, 1). This is the horizon
    /// colour for the DUSK water.
    /// </summary>
    Color col_zoomedInColorNightWater = new Color(9f / 100, 11f / 100, 16f / 100, 100f / 100);
    #endregion

    //Player Units that are currently in the field
    public cscr_PlayerUnit[] arr_playerUnits = new cscr_PlayerUnit[4];
    /// <summary>
    /// Starts empty and is replaced as a whole by Deploy.
    /// </summary>
    cscr_PlayerUnit[] arr_chosenunits = new cscr_PlayerUnit[0];

    //which mission this is
    private int int_currentLevel;

    void Awake()
    {
        arr_chosenunits = new cscr_PlayerUnit[0];
        cscr_HelpDialog.rect = new Rect();

        // The part after the first underscore is parsed and made zero-based, so a scene named
        // "Mission_3" gives 2. A name with no underscore or a non-numeric part throws here.
        int_currentLevel = Convert.ToInt32(Application.loadedLevelName.Split('_')[1]) - 1;
        
        // The GUI must be on the first child of this object's first child.
        gui_armoryGUI = transform.GetChild(0).GetChild(0).GetComponent<cscr_ArmoryGUI>();

        // Legacy System, used to be the enabled placeholders for Buoys, now based on Markers.
        foreach (GameObject buoyMarker in new List<GameObject> {
			GameObject.Find("Buoy NE"), GameObject.Find("Buoy NW"),
			GameObject.Find("Buoy SE"), GameObject.Find("Buoy SW")
		}) {
			// If any of the four names is not found, buoyMarker is null and this throws.
			buoyMarker.SetActive(true);
		}

        // Merit starts at ten per turret point, so 25 points gives 250. It goes through the
        // property, so the cap and the event apply.
        Merit = int_turretPoints * 10;
        // Only the first armory to wake becomes Instance; later ones never replace it.
        if (instance == null)
        {
            instance = this;
        }

        // Spawn points are the children of the object tagged "Player". OnEnable and PurchaseUnit
        // pick them by child index.
        trf_spawnPoints = GameObject.FindGameObjectWithTag("Player").transform;

        //snippet to get the seamine and buoys available for purchase
        buoy = (Resources.Load("Marine/Obstacles/Buoy") as GameObject).GetComponent<cscr_Buoy>();
        mine = (Resources.Load("Marine/Obstacles/Seamine") as GameObject).GetComponent<cscr_Mine>();

        GameObject buoyNW = GameObject.Find("Buoy NW");
        // The NW buoy's |z| becomes mapsize.x and its |x| becomes mapsize.y, so a buoy at x =
        // -300, z = 400 gives (400, 300).
        mapsize.x = Mathf.Abs(buoyNW.transform.position.z);
        mapsize.y = Mathf.Abs(buoyNW.transform.position.x);
        // Awake keeps running after this, so the lighting setup below still happens.
        gameObject.SetActive(false);

        // Day-Light Setup
        Camera main = Camera.main;
        // NIGHT turns on the camera light and linear black-grey fog from 0 to 800, switches off
        // every directional light and enables the listed lights. LIGHT and DUSK only set ambient
        // colour, with DUSK also swapping the water material. Any other mode changes nothing.
        switch (dayMode)
        {
            case DayMode.NIGHT:
                main.GetComponent<Light>().enabled = true;
                RenderSettings.ambientLight = Color.black;
                RenderSettings.fog = true;
                RenderSettings.fogColor = new Color32(8, 8, 8, 255);
                RenderSettings.fogDensity = 0.001f;
                RenderSettings.fogMode = FogMode.Linear;
                RenderSettings.fogStartDistance = 0f;
                RenderSettings.fogEndDistance = 800f;
                foreach (Light light in FindObjectsOfType(typeof(Light)))
                {
                    if (light.type == LightType.Directional)
                    {
                        light.enabled = false;
                    }
                }
                foreach (Light l in lights)
                {
                    l.enabled = true;
                }
                break;
            case DayMode.LIGHT:
                RenderSettings.ambientLight = cscr_OptionsStatic.col_day;
                break;
            case DayMode.DUSK:
                GameObject water = GameObject.Find("Water");
                MeshRenderer waterMr = water.GetComponent<MeshRenderer>();
                waterMr.material = mat_nightLightWater;
                waterMr.material.SetColor("_HorizonColor", col_zoomedInColorNightWater);
                RenderSettings.ambientLight = cscr_OptionsStatic.col_dusk;
                break;
        }
    }

    void OnEnable()
    {
        // With no pre-chosen units, enabling only shows the armory and nothing is spawned.
        if (arr_preChosenUnits.Length == 0)
            return;

        /*update the player team properly*/
        int int_equipmentIndex = 0;
        // The equipment index is shared across units, so the list fills slots in order across all
        // units. With two units of three slots and four items, unit 0 gets items 0 to 2 and unit 1
        // gets item 3.
        cscr_PlayerUnit[] arr_spawnedUnits = new cscr_PlayerUnit[arr_preChosenUnits.Length];

        for (int unitIndex = 0; unitIndex < arr_preChosenUnits.Length; unitIndex++)
        {
            // Unit i goes to spawn child i, so there must be at least as many spawn children as
            // pre-chosen units.
            Transform trf_spawnPoint = trf_spawnPoints.GetChild(unitIndex);

            //spawns the playervehicles at ready points
            arr_spawnedUnits[unitIndex] = (cscr_PlayerUnit)Instantiate(
                arr_preChosenUnits[unitIndex], // Player Unit 1, 2 or 3, to be deployed
                trf_spawnPoint.position,
                trf_spawnPoint.rotation);

            foreach (cscr_EquipmentSlot slot in arr_spawnedUnits[unitIndex].es_equipmentslots)
            {
                if (arr_preChosenEquipment.Length > int_equipmentIndex)
                {
                    slot.SetEquipment(arr_preChosenEquipment[int_equipmentIndex], arr_spawnedUnits[unitIndex], false);
                    slot.DeSelect();
                    int_equipmentIndex++;
                }
                else
                {
                    // Once the equipment list runs out, the remaining slots stay empty.
                    break;
                }
            }
        }

        // Deploying, hiding the GUI, showing the in-game interface and then restoring the time
        // scale moves play from the armory into the mission.
        Deploy(arr_spawnedUnits);
        gui_armoryGUI.Disable();

        cscr_IngameInterface.Instance.Enable();
        cscr_Util.Resume();
    }

    private void OnMeritChanged()
    {
        if (MeritChanged != null)
            MeritChanged();
    }

    public int CurrentLevel
    {
        get { return int_currentLevel; }
    }

    public cscr_PlayerUnit PurchaseUnit(int index, int spawnPointIndex)
    {
        // The points are deducted only if the balance stays at or above zero: 10 points and a cost
        // of 4 leaves 6, while a cost of 12 returns null and changes nothing.
        cscr_PlayerUnit unitPrefab = arr_playerUnits[index];
        int remTurretPoints = int_turretPoints - unitPrefab.int_turretPointsCost;

        if (remTurretPoints >= 0)
        {
            int_turretPoints = remTurretPoints;
            Transform trf_spawnPoint = trf_spawnPoints.GetChild(spawnPointIndex);

            cscr_PlayerUnit unit = (cscr_PlayerUnit)Instantiate(unitPrefab, trf_spawnPoint.position, trf_spawnPoint.rotation);
            // Renaming to the prefab's name drops the "(Clone)" suffix Unity adds.
            unit.name = unitPrefab.name;
            // The unit stays inactive until Deploy activates it.
            unit.gameObject.SetActive(false);
            return unit;
        }
        else
            return null;
    }

    public void ReturnUnit(cscr_PlayerUnit unit)
    {
        // Gives back the full turret-point cost, unlike equipment, which is only partly refunded.
        int_turretPoints += unit.int_turretPointsCost;
        Destroy(unit.gameObject);
    }

    public cscr_Equipment PurchaseEquipment(cscr_Equipment equipment)
    {
        // Returns the same equipment reference it was given, not a new instance. It returns null
        // when Merit would go negative.
        int remMerits = Merit - equipment.int_price;
        if (remMerits >= 0)
        {
            Merit = remMerits;

            return equipment;
        }
        else
            return null;
    }

    public cscr_Equipment PurchaseEquipment(int index)
    {
        return PurchaseEquipment(arr_equipment[index]);
    }

    public cscr_Equipment PreviewEquipment(int index)
    {
        return PreviewEquipment(arr_equipment[index]);
    }

    public cscr_Equipment PreviewEquipment(cscr_Equipment equipment)
    {
        // Does the same affordability check as PurchaseEquipment but leaves Merit unchanged.
        int remMerits = Merit - equipment.int_price;
        if (remMerits >= 0)
        {
            return equipment;
        }
        else
            return null;
    }

    public void EnableGUI()
    {
        gui_armoryGUI.gameObject.SetActive(true);
        // Activating the armory object triggers OnEnable.
        this.gameObject.SetActive(true);
    }

    public void DisableGUI()
    {
        gui_armoryGUI.gameObject.SetActive(false);
    }

    public void ReturnEquipment(cscr_Equipment equipment)
    {
        //exit this method if there is no equipment
        if (!equipment)
            return;

        //refund part of what the equipment cost as Merit
        Merit += (int)(equipment.TotalPrice * cscr_OptionsStatic.flt_refund);
        Destroy(equipment.gameObject);
    }

    public void KillAiUnit()
    {
        // Each AI kill adds one Merit, up to the cap.
        ++Merit;
    }

    public void Deploy(cscr_PlayerUnit[] units)
    {
        // The array is sized before the spawn-point check, so if that check fails all entries stay
        // null.
        arr_chosenunits = new cscr_PlayerUnit[units.Length];

        if (trf_spawnPoints.childCount >= units.Length)
        {
            for (int i = 0; i < units.Length; i++)
            {
                arr_chosenunits[i] = units[i];
                cscr_PlayerUnit pu = units[i];
                pu.gameObject.SetActive(true);
                pu.gobj_selectionIndicator.SetActive(false);
            }
        }
        else
        {
            Debug.LogError("Not Enough playerSpawnPoints!");
        }

        // start the mission now
        if (cscr_Mission.CurrentMission)
        {
            // A help dialog in the scene or an activated StartLevel starts the tutorial; otherwise
            // the mission starts.
            if (FindObjectOfType(typeof(cscr_HelpDialog)))
            {
                cscr_Mission.CurrentMission.StartTutorial();
            }
            else if (cscr_StartLevel.activated)
            {
                cscr_Mission.CurrentMission.StartTutorial();
            }
            else
            {
                cscr_Mission.CurrentMission.StartMission();
            }
        }

        // Raises the event so listeners refresh after deployment.
        OnMeritChanged();
    }

}
