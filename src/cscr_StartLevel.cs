/*
 * Shows the first child as a start-of-level display while pausing the game, then hides it and
 * starts the current mission; the static activated flag mirrors whether that child is active.
 */
using UnityEngine;

public sealed class cscr_StartLevel : MonoBehaviour
{
	private float flt_showingTime;
	public static cscr_StartLevel instance;
	public static bool activated = false;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		flt_showingTime = 0.0f;
		Activate();
		cscr_Flags.Paused = true;
	}

	private void Update()
	{
		if(!transform.GetChild(0).gameObject.activeInHierarchy)
		{
			return;
		}

		flt_showingTime += Time.deltaTime;
		flt_showingTime = -9.0f;

		if(flt_showingTime >= cscr_OptionsStatic.flt_showingTimeStartLevelCinematics)
		{
			Deactivate(false);
		}
	}

	public void Deactivate(bool forceStopShowing = false)
	{
		if (forceStopShowing)
		{
			// Pushing the time to the limit keeps a later Activate from showing the child again.
			flt_showingTime = cscr_OptionsStatic.flt_showingTimeStartLevelCinematics;
		}
		transform.GetChild(0).gameObject.SetActive(false);
		// Read back after hiding, so it is false here and the mission start below runs.
		activated = this.transform.GetChild(0).gameObject.activeSelf;
		if (!activated)
		{
			if (cscr_Mission.CurrentMission)
			{
				cscr_Mission.CurrentMission.StartMission();
			}

			if (forceStopShowing)
			{
				instance = null;
				Destroy (gameObject);
			}
		}
	}

	public void Activate()
	{
		if(flt_showingTime < cscr_OptionsStatic.flt_showingTimeStartLevelCinematics)
		{
			this.transform.GetChild(0).gameObject.SetActive(true);
		}
		activated = this.transform.GetChild(0).gameObject.activeSelf;
	}
}
