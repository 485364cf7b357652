/*
 * Runs a mission briefing screen. On start it builds one label per objective of the current
 * mission, rebuilds them whenever the mission raises UpdateReferences, plays the briefing theme,
 * and calls cscr_Util.Pause one frame later. The Enter button hides the screen and then either
 * loads "Map" (in the EndBriefing scene) or opens the armory GUI. The postpone and continue
 * buttons play the click sound and then load a scene through the loading bar. bool_buttonClicked
 * is set while that sound plays, so repeated presses are ignored.
 */
using UnityEngine;
using XGUI;
using System;
using System.Collections;

public class cscr_BriefingGUI : MonoBehaviour{
	public XBox xbox_guiContainer;
	
	private cscr_Armory armory;
	
	/// <summary>
	/// True only while PlayButtonSound waits out the clip; DoPostponeMission and DoContinue exit
	/// early when it is set.
	/// </summary>
	private bool bool_buttonClicked = false;
	
	public XScrollBar xsb_scrollArea;
	
	public XLabel xlbl_missionInfoPrefab;
	public AudioClip briefingSound;
	
	public string str_levelSelect = "Level Select";
	public string str_continueScene = "End Scene";
	
	public Vector3 vct3_objectivePos = new Vector3(50, 400, -1);
	
	// Use this for initialization
	void Start () {	
		transform.position = new Vector3(transform.position.x, transform.position.y, -1);
		
		if(cscr_Mission.CurrentMission)
		{
			cscr_Mission.CurrentMission.UpdateReferences += UpdateObjectives;
			
			UpdateObjectives();
		}
		
		cscr_AudioManager.ThemeSound(cscr_AudioManager.ThemeSounds.BRIEFING);
		armory = cscr_Armory.Instance;
		
		if(gameObject.activeInHierarchy && enabled)
			StartCoroutine(Init());
	}
	
	[ContextMenu("Update Objectives")]
	void UpdateObjectives()
	{
		Transform container = xbox_guiContainer.transform;

		// Only children whose names start with "Objective" are removed, so other container content
		// survives a rebuild.
		foreach(Transform child in container)
		{
			if(child.name.StartsWith("Objective", StringComparison.Ordinal))
				Destroy(child.gameObject);
		}

		string[] objectives = cscr_Mission.CurrentMission.strarr_objectives;
		for(int i = 0; i < objectives.Length; i++)
		{
			XLabel xlabel = Instantiate(xlbl_missionInfoPrefab);
			xlabel.name = "Objective " + i;
			xlabel.Text = objectives[i];
			xlabel._transform.parent = container;
			// Each label is offset by the prefab height times its index; with height 30, objective
			// 2 sits at y 460.
			xlabel._transform.localPosition = vct3_objectivePos + new Vector3(0, xlbl_missionInfoPrefab.height * i, 0);
			xlabel.UpdateRescale();
		}
	}

	void OnDestroy()
	{
		if(cscr_Mission.CurrentMission)
			cscr_Mission.CurrentMission.UpdateReferences -= UpdateObjectives;
	}
	
	IEnumerator Init()
	{
		// Pause is called one frame after Start rather than within it.
		yield return null;
		cscr_Util.Pause();
	}
	
	public void EnterButton()
	{
		StartCoroutine(PlayButtonSound());
		
		Disable();
		
		if(Application.loadedLevelName.Equals("EndBriefing"))
		{
			Application.LoadLevel("Map");
		}
		else
			armory.EnableGUI();
	}
	
	public void PostponeButton()
	{
		if (gameObject.activeInHierarchy && enabled)
			StartCoroutine(DoPostponeMission());
	}
	
	IEnumerator DoPostponeMission()
	{
		if (bool_buttonClicked) yield break;
		if (gameObject.activeInHierarchy && enabled)
			yield return StartCoroutine(PlayButtonSound());
		
		cscr_LoadingBar.LoadScene(str_levelSelect);
	}
	
	public void ContinueButton()
	{
		if (gameObject.activeInHierarchy && enabled)
			StartCoroutine(DoContinue());
	}
	
	IEnumerator DoContinue()
	{
		if (bool_buttonClicked) yield break;
		if (gameObject.activeInHierarchy && enabled)
		yield return StartCoroutine(PlayButtonSound());
		cscr_LoadingBar.LoadScene(str_continueScene);
	}
	
	public void Enable()
	{
		gameObject.SetActive(true);
	}
	
	public void Disable()
	{
		// Deactivating stops a running click sound coroutine before it clears its flag.
		bool_buttonClicked = false;
		gameObject.SetActive(false);
	}
	
	IEnumerator PlayButtonSound() 
	{
		if (cscr_OptionsStatic.ac_button_menu == null) yield break;
		bool_buttonClicked = true;
		cscr_AudioManager.Instance.Play(cscr_OptionsStatic.ac_button_menu, Camera.main.transform, false, cscr_OptionsStatic.flt_buttonClickVolume, false, 1f, 450f, 0f, true);
		float startTime = Time.realtimeSinceStartup;
		while ((Time.realtimeSinceStartup - startTime) < cscr_OptionsStatic.ac_button_menu.length) yield return null;
			bool_buttonClicked = false;
	}
	
}
