using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// A wave of pirate boats, placed as a child of the cscr_Mission object, which starts it on its clock.
/// Its units are boats placed in the scene; they wait, inactive, until StartWave releases them at the
/// spawn boxes. The wave then counts its boats until every one is killed, docked or gone.
/// </summary>
public class cscr_Wave : MonoBehaviour {

	public WaveType waveType;

	/// <summary>The boats of this wave (scene objects), parked until the wave starts</summary>
	public cscr_AIUnit[] units = new cscr_AIUnit[0];

	/// <summary>The boats are shared out over these in turn. The retreat wave's boxes are where fleeing boats leave the map.</summary>
	public cscr_SpawnBox[] spawnBoxes = new cscr_SpawnBox[0];

	public bool bool_goToRandomPos;

	/// <summary>Seconds from the start of this wave to the start of the next</summary>
	public int timeToComplete = 30;

	/// <summary>Mission time of the start in seconds, set by cscr_Mission.SetupMission</summary>
	[HideInInspector]
	public int startTimeInSec;

	/// <summary>Seconds between two boats setting off from the same spawn box</summary>
	public float flt_spawnDelay = 2f;

	/// <summary>
	/// Every boat that some wave is counting; a boat counts for its own Wave. It is static so that
	/// one list holds them all, and a new mission clears it.
	/// </summary>
	static readonly List<cscr_AIUnit> lst_activeUnits = new List<cscr_AIUnit>(150);

	public event Action RemainingChanged;

	public List<cscr_AIUnit> ActiveUnits {
		get { return lst_activeUnits.FindAll(unit => unit.Wave == this); }
	}

	public int RemainingUnitCount {
		get {
			int count = 0;
			foreach (cscr_AIUnit unit in lst_activeUnits) {
				if (unit.Wave == this)
					count++;
			}
			return count;
		}
	}

	void Awake() {
		// The mission (the parent) has woken first. Parking the boats inactive keeps them from
		// starting before their wave.
		foreach (cscr_AIUnit unit in units) {
			unit.gameObject.SetActive(false);
			unit.transform.parent = cscr_Mission.CurrentMission.UninstantiatedPiratesContainer;
		}
	}

	/// <summary>
	/// Releases the boats at the spawn boxes, taken in turn. Boats sharing a box set off
	/// flt_spawnDelay apart.
	/// </summary>
	public void StartWave() {
		int[] arr_boatsPerBox = new int[spawnBoxes.Length];
		for (int i = 0; i < units.Length; i++) {
			cscr_AIUnit unit = units[i];
			int box = i % spawnBoxes.Length;

			Transform trf_unit = unit.transform;
			trf_unit.parent = null;
			trf_unit.position = SpawnPosition(spawnBoxes[box], trf_unit.position.y);
			trf_unit.rotation = spawnBoxes[box].transform.rotation;

			// Start reads the wave and the origin, so both are set before the boat wakes.
			unit.Wave = this;
			unit.SetOrigin(spawnBoxes[box]);
			unit.bool_moveToRandomPos = bool_goToRandomPos;
			unit.DelayStartMovement = arr_boatsPerBox[box]++ * flt_spawnDelay;

			unit.gameObject.SetActive(true);
			// Awake stopped the engine; a released boat may sail (Start holds it until the first wave).
			unit.StartEngine(0f);
			cscr_ObjectCache.Instance.RegisterAIUnit(unit);
			lst_activeUnits.Add(unit);
		}

		OnRemainingChanged();
	}

	/// <summary>A random point of the box's area (flt_gridX cells along its right, flt_gridY along its forward), at the boat's own height</summary>
	static Vector3 SpawnPosition(cscr_SpawnBox box, float y) {
		Transform trf_box = box.transform;
		float halfX = box.GridObject.flt_gridX * cscr_PathManager.flt_cellSize / 2f;
		float halfY = box.GridObject.flt_gridY * cscr_PathManager.flt_cellSize / 2f;
		Vector3 position = trf_box.position + trf_box.right * Random.Range(-halfX, halfX) + trf_box.forward * Random.Range(-halfY, halfY);
		position.y = y;
		return position;
	}

	/// <summary>
	/// Takes a boat out of the count. A boat is reported by several paths (docking, dying, fleeing,
	/// fading, OnDestroy); only the first counts. The last boat completes the wave.
	/// </summary>
	public void UnitKilled(cscr_AIUnit unit) {
		// Found by reference, since destroyed boats all compare equal.
		int index = lst_activeUnits.FindIndex(active => ReferenceEquals(active, unit));
		if (index < 0)
			return;

		lst_activeUnits.RemoveAt(index);
		OnRemainingChanged();

		if (RemainingUnitCount == 0)
			cscr_Mission.CurrentMission.WaveComplete(this);
	}

	/// <param name="spawned">True for a boat just spawned by a mother ship, which is registered
	/// here; false for a boat that comes over from another wave.</param>
	public void AddActiveUnit(cscr_AIUnit unit, bool spawned) {
		if (spawned)
			cscr_ObjectCache.Instance.RegisterAIUnit(unit);

		lst_activeUnits.Add(unit);
		OnRemainingChanged();
	}

	public static void ClearActiveUnits() {
		lst_activeUnits.Clear();
	}

	void OnRemainingChanged() {
		if (RemainingChanged != null)
			RemainingChanged();
	}
}
