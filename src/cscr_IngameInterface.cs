using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The mission HUD: merit, waves to come, the target capture meter and tooltips; calling the next
/// wave early; buying equipment and placing it on a ship slot or on the water; upgrading and selling
/// the equipment of the one selected ship. It draws itself in one DrawGUI through cscr_GUIManager;
/// only the capture meter is an XGUI child.
/// </summary>
public sealed class cscr_IngameInterface : MonoBehaviour
{
    /// <summary>Set while a mission scene is loaded, so null means a menu scene.</summary>
    public static cscr_IngameInterface Instance { get; private set; }

    public XProgressBar targetMeter;
    public Mesh targetSlotHilightMesh;
    public Material targetSlotHilightMaterial;
    public GUIStyle style = new GUIStyle();
    public float flt_toolTipTime = 5f;

    /// <summary>Set by every mover whose path changed this frame.</summary>
    [System.NonSerialized]
    public bool boatMoved;

    private bool bool_enabled;
    private string str_merit;
    private int int_wavesToCome;
    private string str_toolTip;
    private bool bool_freeTarget;

    // What the buy buttons sell, in button order: the armory's equipment, then mine and buoy.
    private List<cscr_Equipment> lst_shop = new List<cscr_Equipment>();

    private cscr_SelectionManager selman_selectionManager;

    // The equipment that floats with the mouse until it is placed or cancelled.
    private cscr_Equipment eqt_floating;
    private bool bool_canBePlaced = true;

    public bool Placemode
    {
        get { return eqt_floating != null; }
    }

    /// <summary>
    /// While equipment floats with the mouse, left clicks place it and do not select ships.
    /// </summary>
    public bool Dragging
    {
        get { return eqt_floating != null; }
    }

    /// <summary>
    /// True outside place mode, else whether the last check found a place the player can pay for.
    /// </summary>
    public bool CanBePlaced
    {
        get { return bool_canBePlaced; }
    }

    void Awake()
    {
        Instance = this;

        // The meter draws itself once Enable shows it; the child stays inactive until then.
        GameObject gobj_meter = new GameObject("TargetMeter");
        gobj_meter.transform.parent = transform;
        gobj_meter.SetActive(false);
        targetMeter = gobj_meter.AddComponent<XProgressBar>();
        targetMeter.width = 200;
        targetMeter.height = 25;
        targetMeter.Text = "Target";
    }

    void Start()
    {
        cscr_Armory armory = cscr_Armory.Instance;
        lst_shop.AddRange(armory.arr_equipment);
        if (armory.bool_mineEnabled)
            lst_shop.Add(armory.mine);
        if (armory.bool_buoyEnabled)
            lst_shop.Add(armory.buoy);

        armory.MeritChanged += OnMeritChanged;
        OnMeritChanged();
        cscr_Mission.CurrentMission.WaveSpawned += OnWaveSpawned;
        // The minimap shows only while a radar exists, so it is checked again whenever one is
        // bought or destroyed.
        cscr_ObjectCache.Instance.RadarChanged += UpdateRadar;

        // Drawn after the input manager (100000), so it can add its panel to MouseOverGUI.
        cscr_GUIManager.Instance.AddGUIEvent(DrawGUI, 100001f, 0);
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
        if (cscr_ObjectCache.Instance)
            cscr_ObjectCache.Instance.RadarChanged -= UpdateRadar;
        if (cscr_GUIManager.Instance)
            cscr_GUIManager.Instance.RemoveGUIEvent(DrawGUI);
    }

    /// <summary>
    /// Shows the HUD; called once the fleet is deployed.
    /// </summary>
    public void Enable()
    {
        bool_enabled = true;
        targetMeter.gameObject.SetActive(true);
    }

    void Update()
    {
        targetMeter.progress = cscr_Mission.CurrentMission.TargetCaptureValue;
    }

    private void OnMeritChanged()
    {
        str_merit = "Merit: " + cscr_Armory.Instance.Merit;
    }

    private void OnWaveSpawned(int wavesToCome)
    {
        int_wavesToCome = wavesToCome;
    }

    private void UpdateRadar()
    {
        if (cscr_MinimapCamSync.instance)
            cscr_MinimapCamSync.instance.UpdateRadar();
    }

    #region GUI

    /// <summary>
    /// The panel is 1024x145 at the bottom centre of the screen; the rects below are relative to
    /// it. Buy buttons: 100x30 at (170 + 105 * (i % 8), 10 + 35 * (i / 8)), text
    /// "name (price)". Slot rows of the selected ship at x = 170 + 140 * i: the equipment name at
    /// y 85, "Upgrade" (65x25) at y 110 and "Sell" (65x25) 70 to its right.
    /// </summary>
    void DrawGUI()
    {
        if (!this || !enabled || !gameObject.activeInHierarchy)
            return;

        if (str_toolTip != null)
            GUI.Box(new Rect(Screen.width / 2 - 300, 10, 600, 30), str_toolTip, style);
        if (!bool_enabled)
            return;

        Rect panel = new Rect((Screen.width - 1024) / 2, Screen.height - 145, 1024, 145);
        // The input manager sets MouseOverGUI on Layout from its bottom box; the HUD panel counts
        // as GUI too, so clicks on it neither select ships nor place equipment.
        if (Event.current.type == EventType.Layout && panel.Contains(Event.current.mousePosition))
            cscr_Flags.MouseOverGUI = true;

        cscr_Mission mission = cscr_Mission.CurrentMission;
        GUI.Box(panel, "", style);
        GUI.Label(Place(panel, 10, 10, 150, 25), str_merit, style);
        string str_waves = "Waves: " + int_wavesToCome + "  Pirates: " + mission.Remaining;
        GUI.Label(Place(panel, 10, 40, 150, 25), str_waves, style);
        // A wave can be called early only while the wave clock runs and a wave is still to come.
        if ((mission.MissionState == MissionState.BEFORE_FIRST_WAVE || mission.MissionState == MissionState.PLAYING)
            && mission.int_currentWave < mission.wave_waves.Count
            && GUI.Button(Place(panel, 10, 75, 150, 30), "Next wave", style))
        {
            // Runs the wave clock fast up to the next wave's start, which earns the early-call merit.
            mission.NextWave(mission.wave_waves[mission.int_currentWave].startTimeInSec);
        }
        if (bool_freeTarget)
            GUI.Label(Place(panel, 10, 110, 150, 25), "Free the target!", style);

        for (int i = 0; i < lst_shop.Count; i++)
        {
            cscr_Equipment eqt = lst_shop[i];
            Rect rect = Place(panel, 170 + 105 * (i % 8), 10 + 35 * (i / 8), 100, 30);
            if (GUI.Button(rect, eqt.str_equipmentName + " (" + eqt.int_price + ")", style))
                eqt_floating = eqt;
        }

        cscr_PlayerUnit unit = SelectedUnit();
        if (!unit)
            return;
        for (int i = 0; i < unit.es_equipmentslots.Length; i++)
        {
            cscr_EquipmentSlot slot = unit.es_equipmentslots[i];
            cscr_Equipment eqt = slot.Equipment;
            float x = 170 + 140 * i;
            string str_slot = eqt ? eqt.str_equipmentName : "Empty (" + slot.wc_weightClass + ")";
            GUI.Label(Place(panel, x, 85, 135, 25), str_slot, style);
            if (!eqt)
                continue;
            // Upgrades are paid with merit at the next level's price.
            if (eqt.eqt_upgradesTo && GUI.Button(Place(panel, x, 110, 65, 25), "Upgrade", style)
                && cscr_Armory.Instance.PurchaseEquipment(eqt.eqt_upgradesTo))
            {
                eqt.Upgrade();
            }
            if (GUI.Button(Place(panel, x + 70, 110, 65, 25), "Sell", style))
            {
                slot.RemoveEquipment(false);
                // RemoveEquipment cleans up turrets only; add-ons are cleaned up here.
                cscr_Addon addon = eqt as cscr_Addon;
                if (addon)
                    addon.CleanAndDestroy();
                cscr_Armory.Instance.ReturnEquipment(eqt);
            }
        }
    }

    private static Rect Place(Rect panel, float x, float y, float width, float height)
    {
        return new Rect(panel.x + x, panel.y + y, width, height);
    }

    /// <summary>
    /// The ship whose equipment the HUD lists: the selection when exactly one ship is selected.
    /// </summary>
    private cscr_PlayerUnit SelectedUnit()
    {
        if (!selman_selectionManager)
            selman_selectionManager = FindObjectOfType(typeof(cscr_SelectionManager)) as cscr_SelectionManager;
        if (!selman_selectionManager || selman_selectionManager.arr_selection.Count != 1)
            return null;
        return selman_selectionManager.arr_selection[0];
    }

    #endregion

    #region Placing

    /// <summary>
    /// With preview, shows the floating equipment on the slot under the mouse (each repaint);
    /// without, buys it and puts it there. Mines and buoys go on the water under the mouse instead.
    /// </summary>
    public void PlaceFloatingEquipment(bool preview)
    {
        bool_canBePlaced = true;
        if (!eqt_floating)
            return;

        cscr_PlayerUnit unit;
        cscr_EquipmentSlot slot;
        Vector3 point;
        bool_canBePlaced = FindPlace(out unit, out slot, out point)
            && cscr_Armory.Instance.PreviewEquipment(eqt_floating);

        if (preview)
        {
            if (bool_canBePlaced && slot && Event.current.type == EventType.Repaint)
                slot.PreviewEquipment(eqt_floating, unit, false);
            return;
        }
        // A click on the HUD itself places nothing.
        if (!bool_canBePlaced || cscr_Flags.MouseOverGUI)
            return;

        cscr_Equipment bought = cscr_Armory.Instance.PurchaseEquipment(eqt_floating);
        if (slot)
        {
            slot.SetEquipment(bought, unit, false);
        }
        else
        {
            cscr_Equipment placed = Instantiate(bought, point, Quaternion.identity) as cscr_Equipment;
            placed.FirstBuy();
            cscr_Mine mine = placed as cscr_Mine;
            cscr_Buoy buoy = placed as cscr_Buoy;
            AudioClip ac_place = mine ? mine.ac_placeSound : buoy ? buoy.ac_placeSound : null;
            if (ac_place)
                cscr_AudioManager.Instance.Play(ac_place, placed.transform, true);
        }
        CancelFloatingEquipment();
    }

    public void CancelFloatingEquipment()
    {
        eqt_floating = null;
        bool_canBePlaced = true;
    }

    /// <summary>
    /// Mines and buoys need a point on the water (layer 4) within the level; other equipment needs
    /// a player ship (layer 8) with a free slot that is heavy enough, the closest one to the hit.
    /// </summary>
    private bool FindPlace(out cscr_PlayerUnit unit, out cscr_EquipmentSlot slot, out Vector3 point)
    {
        unit = null;
        slot = null;
        point = Vector3.zero;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        if (eqt_floating is cscr_Mine || eqt_floating is cscr_Buoy)
        {
            if (!Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << 4))
                return false;
            point = hit.point;
            return point.IsWithinLevel();
        }

        if (!Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << 8))
            return false;
        unit = hit.collider.GetComponent<cscr_PlayerUnit>();
        if (!unit)
            return false;

        float flt_closest = Mathf.Infinity;
        foreach (cscr_EquipmentSlot s in unit.es_equipmentslots)
        {
            // WeightClass is ordered lightest first.
            if (!s || s.Equipment || eqt_floating.wc_weightClass > s.wc_weightClass)
                continue;
            float flt_distance = (s.transform.position - hit.point).sqrMagnitude;
            if (flt_distance < flt_closest)
            {
                flt_closest = flt_distance;
                slot = s;
            }
        }
        return slot != null;
    }

    #endregion

    #region Tooltips

    public void PiratesCapturedTargetToolTip()
    {
        ShowToolTip("Pirates are capturing the target! Capture them to free it.");
        bool_freeTarget = true;
    }

    public void PirateLeaderInWaterToolTip()
    {
        ShowToolTip("The pirate leader is in the water! Capture him.");
    }

    public void DeactivateFreeTargetIndicator()
    {
        bool_freeTarget = false;
    }

    private void ShowToolTip(string text)
    {
        str_toolTip = text;
        CancelInvoke("HideToolTip");
        Invoke("HideToolTip", flt_toolTipTime);
    }

    private void HideToolTip()
    {
        str_toolTip = null;
    }

    #endregion
}
