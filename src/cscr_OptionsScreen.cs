/*
 * Edits the game options through sliders, checkboxes and a resolution button that mirror the
 * values in cscr_Options. Cancel loads the widgets from cscr_Options, and Btn_Apply converts them
 * back, saves them, applies them and then closes. Start loads the widgets and applies the stored
 * settings. Update snaps the quality slider and sends both volume sliders to the audio manager
 * every frame, so volume edits are heard before Apply. ActivateOptions shows the panel and pauses;
 * Close hides it and either returns to the in-game menu or resumes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class cscr_OptionsScreen : MonoBehaviour {
	public XSlider xsl_quality;
	public XSlider xsl_mouse_sensitivity;
	public XSlider xsl_background_volume;
	public XSlider xsl_sfx_volume;
	public XTexture cbox_mute_volume;
	public XTexture cbox_fullscreen;
	public XButton xbtn_resolution;
	private XSlider atStart_xsl_background_volume;
	private XSlider atStart_xsl_sfx_volume;
	private XTexture atStart_cbox_mute_volume;
	/// <summary>
	/// Static, so it survives scene loads; on every Start after the first, the fullscreen option is
	/// taken from the real screen state before the widgets are filled.
	/// </summary>
	private static bool initializedBefore = false;
	
	private void Start() {
		if(initializedBefore)
			cscr_Options.bool_fullscreen = Screen.fullScreen;
		initializedBefore = true;

		// The widgets are filled from cscr_Options before anything is applied.
		Cancel();
		atStart_xsl_background_volume = xsl_background_volume;
		atStart_xsl_sfx_volume = xsl_sfx_volume;
		atStart_cbox_mute_volume = cbox_mute_volume;
		ApplyChangesOptionStatic();
	}
	
	private void Update() {
		if(Input.GetMouseButtonUp(0)) {
			// After a drag the quality slider snaps to sixths: 0.4 -> round(2.4)/6 = 0.333,
			// level 2.
			xsl_quality.flt_Slider = Mathf.Round(xsl_quality.flt_Slider * 6)/6;
		}
		
		// Runs whenever this component is active, not only while the panel shows, because Close
		// hides only the first child.
		if(cscr_AudioManager.Instance != null) {
			cscr_AudioManager.Instance.BackgroundAudioVolume = xsl_background_volume.flt_Slider;
			cscr_AudioManager.Instance.SFXAudioVolume = xsl_sfx_volume.flt_Slider;
		}
	}

	private static Dictionary<string, int> fg;
	
	private void ApplyChangesOptionStatic() {
		ApplyAudioVolumes();


		// cscr_Options.Resolution is an index into Screen.resolutions; SetResolution is called
		// only when the size or fullscreen mode differ.
		Resolution resolution = Screen.resolutions[cscr_Options.Resolution];
		if(resolution.width != Screen.width || resolution.height != Screen.height || Screen.fullScreen != cscr_Options.bool_fullscreen) {
			Screen.SetResolution(resolution.width, resolution.height, cscr_Options.bool_fullscreen);
		}
		QualitySettings.SetQualityLevel(cscr_Options.qualitySettings);
		// Water, rendering path and camera sensitivity are set only inside a mission; quality
		// above 3 uses forward rendering, otherwise VertexLit.
		if(cscr_Mission.CurrentMission) {
			// Water is a special case beacuase of reflection settings
			Water water = ((Water)FindObjectOfType(typeof(Water)));
			if(water) {
				// Quality 6 gives refractive water, 3 to 5 reflective, 0 to 2 simple.
				water.m_WaterMode = cscr_Options.qualitySettings > 5 ? Water.WaterMode.Refractive : (cscr_Options.qualitySettings > 2 ? Water.WaterMode.Reflective : Water.WaterMode.Simple);
			}

			// Rendering path depends on the quality level
			Camera.main.renderingPath = cscr_Options.qualitySettings > 3 ? RenderingPath.Forward : RenderingPath.VertexLit;


			// Mouse sensitivity
			cscr_CameraContainer.MainCameraContainer.moveSensitivity = cscr_Options.flt_mouse_sensitivity;
			cscr_CameraContainer.MainCameraContainer.rotationSensitivity = cscr_Options.flt_mouse_sensitivity;
			cscr_CameraContainer.MainCameraContainer.zoomSensitivity = cscr_Options.flt_mouse_sensitivity;
		}
	}

	/// <summary>
	/// With an audio manager present, volumes go straight to it; without one, they are stored in
	/// cscr_OptionsStatic. Mute zeroes both volumes and pauses the AudioListener.
	/// </summary>
	private void ApplyAudioVolumes() {
		if(cscr_AudioManager.Instance != null) {
			if(!cscr_Options.bool_mute) {
				cscr_AudioManager.Instance.BackgroundAudioVolume = cscr_Options.flt_volume_background;
				cscr_AudioManager.Instance.SFXAudioVolume = cscr_Options.flt_volume_sfx;
				AudioListener.pause = false;
			} else {
				cscr_AudioManager.Instance.BackgroundAudioVolume = 0f;
				cscr_AudioManager.Instance.SFXAudioVolume = 0f;
				AudioListener.pause = true;
			}
		} else {
			if(!cscr_Options.bool_mute) {
				cscr_OptionsStatic.flt_BackgroundVolume = cscr_Options.flt_volume_background;
				cscr_OptionsStatic.flt_SFXVolume = cscr_Options.flt_volume_sfx;
				AudioListener.pause = false;
			} else {
				cscr_OptionsStatic.flt_BackgroundVolume = 0f;
				cscr_OptionsStatic.flt_SFXVolume = 0f;
				AudioListener.pause = true;
			}
		}
	}
	
	/// <summary>
	/// After saving and applying, it closes through Btn_Cancel, whose Cancel reloads the values
	/// just stored, so the widgets stay in step.
	/// </summary>
	private void Btn_Apply() {
		// Assign user selections -> Stored in cscr_Options
		cscr_Options.flt_mouse_sensitivity = xsl_mouse_sensitivity.flt_Slider * 1.8f + 0.2f;
		// Convert.ToInt32 rounds to the nearest level 0 to 6, with ties to even; for example,
		// 0.333*6 gives 2.
		cscr_Options.qualitySettings = Convert.ToInt32(xsl_quality.flt_Slider * 6);
		cscr_Options.flt_volume_background = xsl_background_volume.flt_Slider;
		cscr_Options.flt_volume_sfx = xsl_sfx_volume.flt_Slider;
		cscr_Options.bool_mute = cbox_mute_volume.GetCheckbox();
		cscr_Options.bool_fullscreen = cbox_fullscreen.GetCheckbox();
		
		// Save options to harddrive
		cscr_Options.SaveOptions();
		
		// Apply current changes
		ApplyChangesOptionStatic();
		
		// Close option screen
		Btn_Cancel();
	}

    private void ChangeResolution(int increaseBy) {
		// The label is read at the new index, so callers must keep the index within
		// Screen.resolutions.
		cscr_Options.Resolution += increaseBy;
		xbtn_resolution.Text = Screen.resolutions[cscr_Options.Resolution].width + "x" + Screen.resolutions[cscr_Options.Resolution].height;
	}
	
	/// <summary>
	/// Valid types: 'Resolution','Quality','Camera','Music','SFX', e.g. 'Quality_-1','Quality_1'
	/// </summary>
	/// <param name="arguments">'Type_Value'</param>
	private void Slider_Buttons(string arguments) {
		// Splits at the first underscore, so "Quality_-1" gives type Quality and value -1. Quality
		// steps by one segment, while the other sliders add the raw value, so they need fractions
		// such as 0.1.
		float increaseBy = float.Parse(arguments.Substring(arguments.IndexOf("_") +1));
		switch(arguments.Substring(0, arguments.IndexOf("_"))) {
			case "Resolution": ChangeResolution((int)increaseBy); break;
			case "Quality": xsl_quality.flt_Slider = Mathf.Clamp01(xsl_quality.flt_Slider + increaseBy/xsl_quality.segments); break;
			case "Camera": xsl_mouse_sensitivity.flt_Slider = Mathf.Clamp01(xsl_mouse_sensitivity.flt_Slider + increaseBy); break;
			case "Music": xsl_background_volume.flt_Slider = Mathf.Clamp01(xsl_background_volume.flt_Slider + increaseBy); break;
			case "SFX": xsl_sfx_volume.flt_Slider = Mathf.Clamp01(xsl_sfx_volume.flt_Slider + increaseBy); break;
			// Any other type throws, including a string with no underscore before it reaches here.
			default: throw new ArgumentException("Wrong argument! example for a correct argument: 'Quality_-1' or 'Quality_1'");
		}
	}
	
	public void Btn_Cancel() {
		// Audio
		PlayButtonSound();
	
		Close();
	}
	
	/// <summary>
	/// Drops unapplied edits. If an in-game menu exists, its Enable re-pauses the game and clears
	/// its sub-menu flag; otherwise time resumes.
	/// </summary>
	public void Close() {
		Cancel();
		transform.GetChild(0).gameObject.SetActive(false);
		// Check if ingame menu
		cscr_IngameMenu ingMenu = (cscr_IngameMenu)FindObjectOfType(typeof(cscr_IngameMenu));
		if(ingMenu) {
			ingMenu.Enable();
		} else {
			cscr_Util.Resume();
		}
	}
	
	private void Cancel() {
		xbtn_resolution.Text = Screen.resolutions[cscr_Options.Resolution].width + "x" + Screen.resolutions[cscr_Options.Resolution].height;
		xsl_quality.flt_Slider = cscr_Options.qualitySettings/6f;
		xsl_mouse_sensitivity.flt_Slider = (cscr_Options.flt_mouse_sensitivity-0.2f)/1.8f;
		xsl_background_volume.flt_Slider = cscr_Options.flt_volume_background;
		xsl_sfx_volume.flt_Slider = cscr_Options.flt_volume_sfx;
		cbox_mute_volume.SetCheckbox(cscr_Options.bool_mute);
		cbox_fullscreen.SetCheckbox(cscr_Options.bool_fullscreen);
	}
	
	/// <summary>
	/// Does not reload the widgets; they keep the values from the last Cancel.
	/// </summary>
	public void ActivateOptions() {
		transform.GetChild(0).gameObject.SetActive(true);
		cscr_Util.Pause();
		cscr_Util.CameraBlur(true);
	}

	private void PlayButtonSound() {
		// An in-game interface selects the in-game click clip and volume; otherwise the menu clip
		// is used.
		if(cscr_IngameInterface.Instance == null) {
			if(cscr_OptionsStatic.ac_button_menu != null) {
				cscr_AudioManager.Instance.Play(cscr_OptionsStatic.ac_button_menu, Camera.main.transform, false, cscr_OptionsStatic.flt_buttonClickVolume);
			}
		} else {
			if(cscr_OptionsStatic.ac_button_ingameEnabled != null) {
				cscr_AudioManager.Instance.Play(cscr_OptionsStatic.ac_button_ingameEnabled, Camera.main.transform, false, cscr_OptionsStatic.flt_buttonInGameClickVolume);
			}
		}
	}
}
