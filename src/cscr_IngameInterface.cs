using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The mission HUD, XGUI children it makes itself: merit, waves to come, the target capture meter
/// and tooltips; calling the next wave early; buying equipment and placing it on a ship slot or on
/// the water; upgrading and selling the equipment of the one selected ship.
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

    private XBox xbox_panel, xbox_toolTip;
    private XLabel xlbl_merit, xlbl_waves, xlbl_freeTarget;
    private XButton xbtn_nextWave;
    private int int_wavesToCome;

    // What the buy buttons sell, in button order: the armory's equipment, then mine and buoy.
    private List<cscr_Equipment> lst_shop = new List<cscr_Equipment>();

    // One row per slot of the selected ship: the equipment's name, Upgrade and Sell.
    private List<XGUIComponent[]> lst_slotRows = new List<XGUIComponent[]>();
    private cscr_SelectionManager selman_selectionManager;

    // The equipment that floats with the mouse until it is placed or cancelled.
    private cscr_Equipment eqt_floating;
    private bool bool_canBePlaced = true;

    public bool Placemode
    {
        get { return eqt_floating != null; }
    }

    /// <summary>While equipment floats with the mouse, left clicks place it, not select ships.</summary>
    public bool Dragging
    {
        get { return eqt_floating != null; }
    }

    /// <summary>Outside place mode true, else whether the last check found a place to pay for.</summary>
    public bool CanBePlaced
    {
        get { return bool_canBePlaced; }
    }

    /// <summary>
    /// The meter sits at the top left of the screen, the tooltip at the top centre and the panel at
    /// the bottom centre, its widgets placed from its top left. Like every widget, the panel counts
    /// as GUI while under the mouse, so clicks on it neither select ships nor place equipment.
    /// </summary>
    void Awake()
    {
        Instance = this;
        targetMeter = Widget<XProgressBar>(null, "TargetMeter", 0, 0, 200, 25, "Target");
        xbox_toolTip = Widget<XBox>(null, "ToolTip", -300, 10, 600, 30);
        xbox_toolTip.hAnchor = HAnchor.Middle;
        xbox_panel = Widget<XBox>(null, "HUD Panel", -512, -145, 1024, 145);
        xbox_panel.hAnchor = HAnchor.Middle;
        xbox_panel.vAnchor = VAnchor.Bottom;
        xbox_panel.scaleMode = 2;
        xlbl_merit = Widget<XLabel>(xbox_panel, "Merit", 10, 10, 150, 25);
        xlbl_waves = Widget<XLabel>(xbox_panel, "Waves", 10, 40, 150, 25);
        xbtn_nextWave = Button("NextWave", "", 10, 75, 150, 30, "Next wave");
        xlbl_freeTarget = Widget<XLabel>(xbox_panel, "FreeTarget", 10, 110, 150, 25, "Free the target!");
        xlbl_freeTarget.enabled = false;
    }

    void Start()
    {
        cscr_Armory armory = cscr_Armory.Instance;
        lst_shop.AddRange(armory.arr_equipment);
        if (armory.bool_mineEnabled)
            lst_shop.Add(armory.mine);
        if (armory.bool_buoyEnabled)
            lst_shop.Add(armory.buoy);
        for (int i = 0; i < lst_shop.Count; i++)
            Button("Buy", i.ToString(), 170 + 105 * (i % 8), 10 + 35 * (i / 8), 100, 30,
                lst_shop[i].str_equipmentName + " (" + lst_shop[i].int_price + ")");

        armory.MeritChanged += OnMeritChanged;
        OnMeritChanged();
        cscr_Mission.CurrentMission.WaveSpawned += OnWaveSpawned;
        // The minimap shows only while a radar exists, so it is checked again whenever one is
        // bought or destroyed.
        cscr_ObjectCache.Instance.RadarChanged += UpdateRadar;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
        if (cscr_ObjectCache.Instance)
            cscr_ObjectCache.Instance.RadarChanged -= UpdateRadar;
    }

    /// <summary>Shows the HUD; called once the fleet is deployed.</summary>
    public void Enable()
    {
        xbox_panel.gameObject.SetActive(true);
        targetMeter.gameObject.SetActive(true);
    }

    // Widgets are switched here: one switched while the GUI manager draws breaks off its drawing.
    void Update()
    {
        cscr_Mission mission = cscr_Mission.CurrentMission;
        targetMeter.progress = mission.TargetCaptureValue;
        xlbl_waves.Text = "Waves: " + int_wavesToCome + "  Pirates: " + mission.Remaining;
        // A wave can be called early only while the wave clock runs and a wave is still to come.
        xbtn_nextWave.enabled = (mission.MissionState == MissionState.BEFORE_FIRST_WAVE
            || mission.MissionState == MissionState.PLAYING) && mission.int_currentWave < mission.wave_waves.Count;

        cscr_PlayerUnit unit = SelectedUnit();
        int int_slots = unit ? unit.es_equipmentslots.Length : 0;
        for (int i = lst_slotRows.Count; i < int_slots; i++)
            lst_slotRows.Add(new XGUIComponent[] {
                Widget<XLabel>(xbox_panel, "Slot " + i, 170 + 140 * i, 85, 135, 25),
                Button("Upgrade", i.ToString(), 170 + 140 * i, 110, 65, 25, "Upgrade"),
                Button("Sell", i.ToString(), 240 + 140 * i, 110, 65, 25, "Sell") });
        for (int i = 0; i < lst_slotRows.Count; i++)
        {
            cscr_EquipmentSlot slot = i < int_slots ? unit.es_equipmentslots[i] : null;
            cscr_Equipment eqt = slot ? slot.Equipment : null;
            XGUIComponent[] row = lst_slotRows[i];
            row[0].enabled = slot != null;
            row[0].Text = eqt ? eqt.str_equipmentName : slot ? "Empty (" + slot.wc_weightClass + ")" : "";
            row[1].enabled = eqt && eqt.eqt_upgradesTo;
            row[2].enabled = eqt != null;
        }
    }

    private void OnMeritChanged()
    {
        xlbl_merit.Text = "Merit: " + cscr_Armory.Instance.Merit;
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

    // A widget in parent with its scale mode; right under the HUD (no parent) it stays hidden.
    private T Widget<T>(XGUIComponent parent, string name, float x, float y, float width, float height, string text = "") where T : XGUIComponent
    {
        GameObject gobj = new GameObject(name);
        gobj.SetActive(false);
        gobj.transform.parent = parent ? parent.transform : transform;
        gobj.transform.localPosition = new Vector3(x, y, 0f);
        T widget = gobj.AddComponent<T>();
        widget.width = width;
        widget.height = height;
        widget.style = style;
        widget.Text = text;
        widget.scaleMode = parent ? parent.scaleMode : 0;
        gobj.SetActive(parent != null);
        return widget;
    }

    // A panel button named after its message and argument ("Buy 0"), calling that method here.
    private XButton Button(string message, string argument, float x, float y, float width, float height, string text)
    {
        XButton button = Widget<XButton>(xbox_panel, (message + " " + argument).Trim(), x, y, width, height, text);
        button.str_message = message;
        button.str_argument = argument;
        return button;
    }

    private void NextWave()
    {
        cscr_Mission mission = cscr_Mission.CurrentMission;
        // Runs the wave clock fast up to the next wave's start, which earns the early-call merit;
        // the last wave may have come since Update.
        if (mission.int_currentWave < mission.wave_waves.Count)
            mission.NextWave(mission.wave_waves[mission.int_currentWave].startTimeInSec);
    }

    private void Buy(string index)
    {
        eqt_floating = lst_shop[int.Parse(index)];
    }

    private void Upgrade(string index)
    {
        cscr_Equipment eqt = SelectedUnit().es_equipmentslots[int.Parse(index)].Equipment;
        // Upgrades are paid with merit at the next level's price.
        if (cscr_Armory.Instance.PurchaseEquipment(eqt.eqt_upgradesTo))
            eqt.Upgrade();
    }

    private void Sell(string index)
    {
        cscr_Equipment eqt = SelectedUnit().es_equipmentslots[int.Parse(index)].RemoveEquipment(false);
        // RemoveEquipment cleans up turrets only; add-ons are cleaned up here.
        cscr_Addon addon = eqt as cscr_Addon;
        if (addon)
            addon.CleanAndDestroy();
        cscr_Armory.Instance.ReturnEquipment(eqt);
    }

    /// <summary>The ship whose slots the HUD lists: the selection when it is exactly one ship.</summary>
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
        xlbl_freeTarget.enabled = true;
    }

    public void PirateLeaderInWaterToolTip()
    {
        ShowToolTip("The pirate leader is in the water! Capture him.");
    }

    public void DeactivateFreeTargetIndicator()
    {
        xlbl_freeTarget.enabled = false;
    }

    private void ShowToolTip(string text)
    {
        xbox_toolTip.Text = text;
        xbox_toolTip.gameObject.SetActive(true);
        CancelInvoke("HideToolTip");
        Invoke("HideToolTip", flt_toolTipTime);
    }

    private void HideToolTip()
    {
        xbox_toolTip.gameObject.SetActive(false);
    }

    #endregion
}
