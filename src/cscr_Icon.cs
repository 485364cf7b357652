/*
 * Sets the particle icon's start size and restarts it, hiding its renderer while the cinematic
 * camera is active.
 */
using UnityEngine;

public class cscr_Icon : MonoBehaviour
{

	public float flt_iconSize = 6.0f;

	void Awake()
	{
		GetComponent<ParticleSystem>().Clear();
		GetComponent<ParticleSystem>().startSize = flt_iconSize;
		GetComponent<ParticleSystem>().Play();
		GetComponent<ParticleSystem>().GetComponent<Renderer>().enabled = !CinematicCameraMovement.cinameticCamera;
	}

	void OnValidate()
	{
		// Keeps the size in sync when the field is edited in the inspector.
		GetComponent<ParticleSystem>().startSize = flt_iconSize;
	}
}
