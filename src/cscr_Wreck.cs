using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Left where a pirate boat sank (instantiated by cscr_AIUnit.Die). The boat's crew drifts around it
/// as castaways until rescuers pick them up; once none are left the wreck goes away.
/// </summary>
[RequireComponent(typeof(Fader))]
public class cscr_Wreck : MonoBehaviour {

	/// <summary>Skins for the pirates; at least six, since cscr_AIUnit.FillPirates picks one of the first six</summary>
	public Material[] pir_skins;

	/// <summary>The drowning pirate copied for each castaway</summary>
	public cscr_Pirate pir_castaway;

	/// <summary>Castaways drift at most this far from the wreck on x and z</summary>
	public float flt_castawaySpread = 6f;

	/// <summary>Seconds the empty wreck fades before it is destroyed</summary>
	public float flt_fadeTime = 2f;

	private List<cscr_Pirate> lst_castaways = new List<cscr_Pirate>();

	/// <summary>The rescuer that claimed this wreck; others leave it alone</summary>
	public IRescuer TargetedBy { get; set; }

	public bool BeingTargeted {
		// Every rescuer is a MonoBehaviour, so one destroyed without freeing the wreck holds it no
		// longer.
		get { return (TargetedBy as Object) != null; }
	}

	public int RemainingCastaways {
		get { return lst_castaways.Count; }
	}

	public Transform Handle { get; private set; }
	public Transform _transform { get; private set; }

	/// <summary>Kept from Awake (a wreck does not move), since cscr_PathManager reads it on its thread</summary>
	public Vector3 WorldPosition { get; private set; }

	void Awake() {
		_transform = transform;
		WorldPosition = _transform.position;
		foreach (Transform child in _transform) {
			if (child.name == "Handle") {
				Handle = child;
				break;
			}
		}

		cscr_ObjectCache.Instance.RegisterWreck(this);
	}

	void Update() {
		// Castaways destroyed elsewhere no longer count.
		lst_castaways.RemoveAll(castaway => !castaway);
		if (lst_castaways.Count > 0)
			return;

		// Empty: out of the cache at once, so the RescueAllDrownlings check sees it gone.
		cscr_ObjectCache.Instance.UnregisterWreck(this);
		cscr_Util.Fade(gameObject, false, flt_fadeTime, true, true);
		enabled = false;
	}

	void OnDestroy() {
		// The cache outlives the mission, so a wreck removed with its scene leaves it too.
		cscr_ObjectCache.Instance.UnregisterWreck(this);
	}

	/// <summary>
	/// Puts a drowning pirate in the water near the wreck, with the sunk pirate's skin or, without
	/// one, a random skin.
	/// </summary>
	public void DeployCastaway(Material skin, bool isLeader) {
		Vector3 position = _transform.position + new Vector3(Random.Range(-flt_castawaySpread, flt_castawaySpread), 0f, Random.Range(-flt_castawaySpread, flt_castawaySpread));
		cscr_Pirate castaway = Instantiate(pir_castaway, position, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f)) as cscr_Pirate;
		castaway.trf_body.GetComponent<Renderer>().material = skin ? skin : pir_skins[Random.Range(0, pir_skins.Length)];
		castaway.bool_pirateLeader = isLeader;
		castaway._transform.parent = _transform;
		lst_castaways.Add(castaway);
	}

	/// <summary>
	/// The next castaway, or null when none is left. It may be one destroyed this frame, which
	/// compares equal to null until Update drops it. take hands it over: it leaves the wreck.
	/// </summary>
	public cscr_Pirate GetCastaway(bool take) {
		if (lst_castaways.Count == 0)
			return null;

		cscr_Pirate castaway = lst_castaways[0];
		if (take) {
			lst_castaways.RemoveAt(0);
			if (castaway)
				castaway._transform.parent = null;
		}
		return castaway;
	}
}
