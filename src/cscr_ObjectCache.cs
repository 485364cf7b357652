/*
 * Keeps one list for each kind of game object: civilian units, AI units, wrecks, buoys, mines,
 * helicopters, rubber boats, radars and obstacles. Each list is exposed only as a read-only view.
 * The objects add and remove themselves through the Register and Unregister methods. Each call
 * raises that kind's change event, so listeners can read the views again. OnEnable creates the
 * lists, so registration is valid only after the cache has been enabled.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public sealed class cscr_ObjectCache : MonoBehaviour
{
    #region Public Fields
    /// <summary>
    /// The first cache to be enabled claims this and is kept across scene loads; a later cache does
    /// not replace it.
    /// </summary>
    public static cscr_ObjectCache Instance { get; private set; }
    #endregion

    #region Properties
    /// <summary>
    /// ReadOnlyCollection wraps the live list instead of copying it, so readers see later adds and
    /// removes without the view being rebuilt.
    /// </summary>
    public ReadOnlyCollection<cscr_CivilianUnit> roc_civUnits { get; private set; }
    List<cscr_CivilianUnit> lst_civUnits;

    public ReadOnlyCollection<cscr_AIUnit> roc_aiUnits { get; private set; }
    List<cscr_AIUnit> lst_aiUnits;

    public ReadOnlyCollection<cscr_Wreck> roc_wrecks { get; private set; }
    List<cscr_Wreck> lst_wrecks;

    public ReadOnlyCollection<cscr_Buoy> roc_buoys { get; private set; }
    List<cscr_Buoy> lst_buoys;

    public ReadOnlyCollection<cscr_Mine> roc_mines { get; private set; }
    List<cscr_Mine> lst_mines;

    public ReadOnlyCollection<cscr_Helicopter> roc_helis { get; private set; }
    List<cscr_Helicopter> lst_helis;

    public ReadOnlyCollection<cscr_Rubberboat> roc_rubberboats { get; private set; }
    List<cscr_Rubberboat> lst_rubberboats;

    public ReadOnlyCollection<cscr_Addon_Radar> roc_radars { get; private set; }
    List<cscr_Addon_Radar> lst_radars;

    public ReadOnlyCollection<cscr_Obstacle> roc_obstacles { get; private set; }
    List<cscr_Obstacle> lst_obstacles;
    #endregion

    #region Events
    /// <summary>
    /// Each event fires after every register or unregister call, even when the call changed
    /// nothing.
    /// </summary>
    public event Action CivChanged;
    public event Action AIChanged;
    public event Action WreckChanged;
    public event Action BuoyChanged;
    public event Action MineChanged;
    public event Action HeliChanged;
    public event Action RubberboatChanged;
    public event Action RadarChanged;
    public event Action ObstacleChanged;
    #endregion

    #region Initialization Methods
    /// <summary>
    /// On a later enable the existing lists are kept and only the views are rebuilt, so
    /// registrations survive disable and enable.
    /// </summary>
    void OnEnable()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        UpdateCivUnitList();
        UpdateAIUnitList();
        UpdateWreckList();
        UpdateBuoyList();
        UpdateMineList();
        UpdateHeliList();
        UpdateRubberboatList();
        UpdateRadarList();
        UpdateObstacleList();
    }
    #endregion

    #region Debug Methods
    /// <summary>
    /// Editor command that sets health to 0 on every AI unit whose object is active.
    /// </summary>
    [ContextMenu("Kill All Pirates")]
    void KillAllPirates()
    {
        foreach (cscr_AIUnit pirate in lst_aiUnits)
            if (pirate.gameObject.activeSelf)
                pirate.CurrentHealth = 0;
    }
    #endregion

    #region Update Methods
    void UpdateCivUnitList()
    {
        // The list is created only when it is null; the capacity is just an initial size, and the
        // list grows past it.
        this.roc_civUnits = new ReadOnlyCollection<cscr_CivilianUnit>(lst_civUnits ?? (lst_civUnits = new List<cscr_CivilianUnit>(4)));
    }
    void UpdateAIUnitList()
    {
        this.roc_aiUnits = new ReadOnlyCollection<cscr_AIUnit>(lst_aiUnits ?? (lst_aiUnits = new List<cscr_AIUnit>(150)));
    }
    void UpdateWreckList()
    {
        this.roc_wrecks = new ReadOnlyCollection<cscr_Wreck>(lst_wrecks ?? (lst_wrecks = new List<cscr_Wreck>(150)));
    }
    void UpdateBuoyList()
    {
        this.roc_buoys = new ReadOnlyCollection<cscr_Buoy>(lst_buoys ?? (lst_buoys = new List<cscr_Buoy>(20)));
    }
    void UpdateMineList()
    {
        this.roc_mines = new ReadOnlyCollection<cscr_Mine>(lst_mines ?? (lst_mines = new List<cscr_Mine>(20)));
    }
    void UpdateHeliList()
    {
        this.roc_helis = new ReadOnlyCollection<cscr_Helicopter>(lst_helis ?? (lst_helis = new List<cscr_Helicopter>(10)));
    }
    void UpdateRubberboatList()
    {
        this.roc_rubberboats = new ReadOnlyCollection<cscr_Rubberboat>(lst_rubberboats ?? (lst_rubberboats = new List<cscr_Rubberboat>(10)));
    }
    void UpdateRadarList()
    {
        this.roc_radars = new ReadOnlyCollection<cscr_Addon_Radar>(lst_radars ?? (lst_radars = new List<cscr_Addon_Radar>(10)));
    }
    void UpdateObstacleList()
    {
        this.roc_obstacles = new ReadOnlyCollection<cscr_Obstacle>(lst_obstacles ?? (lst_obstacles = new List<cscr_Obstacle>(10)));
    }
    #endregion

    #region Registration Methods
    /// <summary>
    /// The Unity bool check skips null or destroyed objects. There is no duplicate check, so
    /// registering the same unit twice lists it twice.
    /// </summary>
    public void RegisterCivilianUnit(cscr_CivilianUnit civUnit)
    {
        if (civUnit)
            this.lst_civUnits.Add(civUnit);
        if (this.CivChanged != null)
            this.CivChanged();
    }
    /// <summary>
    /// List.Remove takes out only the first occurrence and does nothing when the unit is absent;
    /// the event is raised in both cases.
    /// </summary>
    public void UnregisterCivilianUnit(cscr_CivilianUnit civUnit)
    {
        this.lst_civUnits.Remove(civUnit);
        if (this.CivChanged != null)
            this.CivChanged();
    }

    /// <summary>
    /// Works the same way as the civilian methods, for AI units.
    /// </summary>
    public void RegisterAIUnit(cscr_AIUnit aiUnit)
    {
        if (aiUnit)
            this.lst_aiUnits.Add(aiUnit);
        if (this.AIChanged != null)
            this.AIChanged();
    }
    public void UnregisterAIUnit(cscr_AIUnit aiUnit)
    {
        this.lst_aiUnits.Remove(aiUnit);
        if (this.AIChanged != null)
            this.AIChanged();
    }

    public void RegisterWreck(cscr_Wreck wreck)
    {
        if (wreck)
            this.lst_wrecks.Add(wreck);
        if (this.WreckChanged != null)
            this.WreckChanged();
    }
    public void UnregisterWreck(cscr_Wreck wreck)
    {
        this.lst_wrecks.Remove(wreck);
        if (this.WreckChanged != null)
            this.WreckChanged();
    }

    public void RegisterBuoy(cscr_Buoy buoy)
    {
        if (buoy)
            this.lst_buoys.Add(buoy);
        if (this.BuoyChanged != null)
            this.BuoyChanged();
    }
    public void UnregisterBuoy(cscr_Buoy buoy)
    {
        this.lst_buoys.Remove(buoy);
        if (this.BuoyChanged != null)
            this.BuoyChanged();
    }

    public void RegisterMine(cscr_Mine mine)
    {
        if (mine)
            this.lst_mines.Add(mine);
        if (this.MineChanged != null)
            MineChanged();
    }
    public void UnregisterMine(cscr_Mine mine)
    {
        this.lst_mines.Remove(mine);
        if (this.MineChanged != null)
            MineChanged();
    }

    public void RegisterHeli(cscr_Helicopter heli)
    {
        if (heli)
            this.lst_helis.Add(heli);
        if (this.HeliChanged != null)
            HeliChanged();
    }
    public void UnregisterHeli(cscr_Helicopter heli)
    {
        this.lst_helis.Remove(heli);
        if (this.HeliChanged != null)
            HeliChanged();
    }

    public void RegisterRubberboat(cscr_Rubberboat rubberboat)
    {
        if (rubberboat)
            this.lst_rubberboats.Add(rubberboat);
        if (this.RubberboatChanged != null)
            this.RubberboatChanged();
    }
    public void UnregisterRubberboat(cscr_Rubberboat rubberboat)
    {
        this.lst_rubberboats.Remove(rubberboat);
        if (this.RubberboatChanged != null)
            this.RubberboatChanged();
    }

    /// <summary>
    /// cscr_MinimapCamSync.UpdateRadar reads roc_radars, so a radar added here is visible to it as
    /// soon as it is called again.
    /// </summary>
    public void RegisterRadar(cscr_Addon_Radar radar)
    {
        if (radar)
            this.lst_radars.Add(radar);
        if (this.RadarChanged != null)
            this.RadarChanged();
    }
    public void UnregisterRadar(cscr_Addon_Radar radar)
    {
        this.lst_radars.Remove(radar);
        if (this.RadarChanged != null)
            this.RadarChanged();
    }

    public void RegisterObstacle(cscr_Obstacle obstacle)
    {
        if (obstacle)
            this.lst_obstacles.Add(obstacle);
        if (this.ObstacleChanged != null)
            this.ObstacleChanged();
    }
    public void UnregisterObstacle(cscr_Obstacle obstacle)
    {
        this.lst_obstacles.Remove(obstacle);
        if (this.ObstacleChanged != null)
            this.ObstacleChanged();
    }
    #endregion
}
