using UnityEngine;

/// <summary>
/// An area at the edge of the map where the boats of its waves appear, and where fleeing or
/// retreating boats leave the map. Its grid object is the area.
/// </summary>
[RequireComponent(typeof(cscr_GridObject))]
public class cscr_SpawnBox : MonoBehaviour {

	public cscr_GridObject GridObject { get; private set; }

	private cscr_RadarObject ro_radarObject;

	void Awake() {
		GridObject = GetComponent<cscr_GridObject>();
		ro_radarObject = GetComponent<cscr_RadarObject>();
	}

	void Update() {
		if (!ro_radarObject)
			return;

		// With bool_holdMovementUntilFirstWave the danger zone shows on the radar only while a
		// wave that spawns here is active; otherwise it shows from the start.
		cscr_Mission mission = cscr_Mission.CurrentMission;
		ro_radarObject.enabled = !mission.bool_holdMovementUntilFirstWave || mission.ActiveWavesContainSpawnbox(this);
	}
}
