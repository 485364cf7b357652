/*
 * Gives renderers in a hierarchy an alpha-fade component and fades them together. The Add Children
 * context action walks the hierarchy beforehand and records the fades in a serialized list. Start
 * gives this object its own fade when its renderer qualifies. StartFade then drives its own fade,
 * the listed fades and child particle emission in one call.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class Fader : MonoBehaviour
{
	private cscr_AlphaFade ownFade;
	[SerializeField]
	private List<cscr_AlphaFade> fades = new List<cscr_AlphaFade>();

	[ContextMenu("Add Children")]
	private void AddChildren()
	{
		foreach(Transform t in transform)
		{
			AddChildren(t);
		}
	}

	private void AddChildren(Transform transform)
	{
		// A false result stops the walk, so nothing under a rejected renderer is visited; objects
		// without a renderer are passed through to their children.
		if (!AddAlphaFade(transform.gameObject))
		{
			return;
		}
		foreach (Transform t in transform)
		{
			AddChildren(t);
		}
	}

	private bool AddAlphaFade(GameObject gobj)
	{
		Renderer ren = gobj.GetComponent<Renderer>();
		if (!ren)
		{
			return true;
		}

		if (!IsRendererValid(ren))
		{
			return false;
		}
		cscr_AlphaFade alphaFade = ren.GetComponent<cscr_AlphaFade>();
		if (!alphaFade)
		{
			alphaFade = ren.gameObject.AddComponent<cscr_AlphaFade>();
		}
		
		// The list is not checked for entries already present, so each run of Add Children appends
		// them again.
		fades.Add(alphaFade);
		return true;
	}

	private static bool IsRendererValid(Renderer ren)
	{
		return ren
			&& (ren.GetComponent<MeshFilter>() || ren is SkinnedMeshRenderer)
				&& ren.name != "Healthbar"
				&& !ren.GetComponent<cscr_Helicopter>()
				&& !ren.GetComponent<cscr_Rubberboat>()
				&& !ren.GetComponent<cscr_PlayerUnit>();
	}

	public void StartFade(bool fadeIn, float duration, bool includeChildren, bool killAfterFade)
	{
		if (ownFade)
		{
			ownFade.StartFade(fadeIn, duration, killAfterFade);
		}
		if (killAfterFade)
		{
			Destroy(gameObject, duration);
		}
		if (!includeChildren)
		{
			return;
		}

		foreach (cscr_AlphaFade af in fades)
		{
			af.StartFade(fadeIn, duration, killAfterFade);
		}

		ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();

		foreach (ParticleSystem particleSystem in particleSystems)
		{
			particleSystem.enableEmission = fadeIn;
		}
	}

	private void Start()
	{
		if (!IsRendererValid(GetComponent<Renderer>()))
		{
			return;
		}
		cscr_AlphaFade alphaFade = GetComponent<cscr_AlphaFade>();
		if (!alphaFade)
		{
			alphaFade = gameObject.AddComponent<cscr_AlphaFade>();
		}
		ownFade = alphaFade;
	}
}
