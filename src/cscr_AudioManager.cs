/*
 * Keeps static registries of effect and background AudioSources with a base volume for each, and
 * scales those bases by the global effect and background settings whenever a setting changes. Play
 * and Stop drive per-source fade coroutines that share the targetVolume map, so the newest fade on
 * a source wins. The theme track is a persistent background source; it is switched by clip, faded
 * out on LOAD, and stopped directly. Update lowers the global listener volume as the camera zooms.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class cscr_AudioManager : MonoBehaviour
{
	/// <summary>
	/// Maps each effect source to its base volume before the effect setting is applied. It is
	/// static, so it outlives any single manager.
	/// </summary>
	private static readonly Dictionary<AudioSource, float> lst_AudioSources =
		new Dictionary<AudioSource, float>();

	/// <summary>
	/// Same as the effect registry, for background music sources scaled by the background setting.
	/// </summary>
	private static readonly Dictionary<AudioSource, float> lst_BackAudioSources =
		new Dictionary<AudioSource, float>();

	private static cscr_AudioManager manager;

	/// <summary>
	/// Latest fade target per source, which fade coroutines check to tell whether a newer fade has
	/// replaced them.
	/// </summary>
	private readonly Dictionary<AudioSource, float> targetVolume = new Dictionary<AudioSource, float>();
	private GameObject themesound;
	public AudioClip mainSound;
	public AudioClip briefingSound;
	public AudioClip playingSound;
	public AudioClip endSound;

	private cscr_CameraContainer mCameraContainer;

	public static cscr_AudioManager Instance
	{
		get
		{
			return manager;
		}
	}

	/// <summary>
	/// Maps zoom level to listener volume. With these two keys and their flat tangents, zoom 0
	/// gives 1, zoom 1 gives 0.6 and zoom 0.5 gives 0.8.
	/// </summary>
	[HideInInspector]
	public AnimationCurve zoomVolumeCurve = new AnimationCurve(new Keyframe[2] { new Keyframe(0f, 1f), new Keyframe(1f, 0.6f) });

	/// <summary>
	/// When true, background sources ignore AudioListener.volume, so zooming dims effects but not
	/// music.
	/// </summary>
	[HideInInspector]
	public bool BGM_IgnoreListener = true;

	/// <summary>
	/// Starts at -1 so the first zoom level read always differs and the curve is applied once.
	/// </summary>
	private float zoom = -1;

	public float SFXAudioVolume
	{
		get
		{
			return cscr_OptionsStatic.flt_SFXVolume;
		}
		set
		{
			// The lower bound keeps the setting just above zero, so a setting of 0 never fully
			// silences effects.
			cscr_OptionsStatic.flt_SFXVolume = Mathf.Clamp(value, 0.0001f, 1f);
			SetAudioSources();
		}
	}

	public float BackgroundAudioVolume
	{
		get
		{
			return cscr_OptionsStatic.flt_BackgroundVolume;
		}
		set
		{
			cscr_OptionsStatic.flt_BackgroundVolume = Mathf.Clamp(value, 0.001f, 1f);
			SetBackgroundSources();
		}
	}

	private void SetBackgroundSources()
	{
		foreach (KeyValuePair<AudioSource, float> kvp in lst_BackAudioSources)
		{
			if (kvp.Key != null)
			{
				// Final volume is base times setting, e.g. base 0.5 with setting 0.4 gives 0.2.
				kvp.Key.volume = kvp.Value*cscr_OptionsStatic.flt_BackgroundVolume;
				kvp.Key.ignoreListenerVolume = BGM_IgnoreListener;
			}
		}
	}

	private void SetAudioSources()
	{
		foreach (KeyValuePair<AudioSource, float> kvp in lst_AudioSources)
		{
			if (kvp.Key != null)
			{
				kvp.Key.volume = kvp.Value*cscr_OptionsStatic.flt_SFXVolume;
			}
		}
	}

	public void Play(AudioClip clip, Transform emitter, bool threeDimensional, bool overwrite = true)
	{
		// Full volume; the full overload multiplies it by the setting.
		Play(clip, emitter, threeDimensional, 1.0f, overwrite);
	}

	public void Play(AudioClip clip, Transform emitter, bool threeDimensional, float volume, bool overwrite = true)
	{
		volume = Mathf.Clamp01(volume);
		Play(clip, emitter, threeDimensional, volume, false, 1f, 450f, 0f, overwrite);
	}

	public void Play(AudioClip clip, Transform emitter, bool threeDimensional, float volume, bool looping, float pitch, float range = 450f, float fadetime = 0, bool overwrite = true)
	{

		if (!clip)
		{
			return;
		}

		if (emitter == null)
		{
			return;
		}

		AudioSource audioSource = emitter.GetComponent<AudioSource>();

		if (!audioSource)
		{
			// An emitter without a source gets one added, so any transform can play sounds.
			audioSource = emitter.gameObject.AddComponent<AudioSource>();
		}

		volume = Mathf.Clamp01(volume);

		// Registering before the overwrite check means a busy source still ends up in the
		// registry.
		AddAudioSource(audioSource);

		// With overwrite off, a source that is already playing keeps its current clip and base
		// volume.
		if (!overwrite && audioSource.isPlaying)
		{
			return;
		}
		// The requested volume is the base that a later setting change scales.
		lst_AudioSources[audioSource] = volume;

		if (!audioSource.enabled)
		{
			audioSource.enabled = true;
		}

		audioSource.clip = clip;
		audioSource.pitch = pitch;
		audioSource.loop = looping;
		// A source that is not playing starts from silence, so the fade below ramps it up; a
		// playing source fades from its current level.
		if (!audioSource.isPlaying)
		{
			audioSource.volume = 0;
		}

		audioSource.maxDistance = range;
		audioSource.rolloffMode = AudioRolloffMode.Linear;
		if (threeDimensional)
		{
			audioSource.spatialBlend = 1.0f;
		}

		audioSource.Play();

		// The fade target is base times the effect setting, clamped to at least 0.001; a fadetime
		// of 0 sets the volume at once.
		StartCoroutine(FadeVolume(audioSource, fadetime, volume*Mathf.Clamp(cscr_OptionsStatic.flt_SFXVolume,0.001f,1.0f)));
	}

	public AudioSource PlayClipAtPoint(AudioClip clip, Vector3 point, float volume, float range = 500)
	{
		volume = Mathf.Clamp01(volume);
		// The temporary object is destroyed after one play of the clip, which also destroys its
		// source; the pruning in AddAudioSource later drops that entry.
		var go = new GameObject("Audio: " + clip.name);
		go.transform.position = point;
		var aSource = go.AddComponent<AudioSource>();
		aSource.clip = clip;
		aSource.rolloffMode = AudioRolloffMode.Linear;
		aSource.maxDistance = range;
		aSource.volume = (volume * Mathf.Clamp(cscr_OptionsStatic.flt_SFXVolume,0.001f, 1.0f));
		aSource.spatialBlend = 1.0f;
		AddAudioSource(aSource);
		lst_AudioSources[aSource] = volume;
		aSource.Play();
		Destroy(go, clip.length);
		return aSource;
	}

	public void Stop(Transform emitter, float fadeoutTime = 0)
	{

		if (emitter == null)
		{
			return;
		}

		AudioSource audioSource = emitter.GetComponent<AudioSource>();

		if (audioSource == null)
		{
			return;
		}
		// Fading to 0 lets fade stop the source and remove it from the effect registry once it is
		// silent.
		StartCoroutine(FadeVolume(audioSource, fadeoutTime, 0));
	}

	private IEnumerator FadeVolume(AudioSource source, float fadeTime, float volume)
	{
		// One target per source; a newer fade on the same source makes older fades stop at their
		// next step. Destroyed sources are dropped first.
		foreach (AudioSource stale in targetVolume.Keys.Where(s => s == null).ToList())
		{
			targetVolume.Remove(stale);
		}
		// Overwriting the target makes any earlier fade on this source break out at its next
		// check.
		targetVolume[source] = volume;
		yield return StartCoroutine(fade(source,fadeTime,volume));
	}

	// Fade audio volume over time between current and target volume, custom easing function.
	private IEnumerator fade(AudioSource source, float fadeTime, float target)
	{
		float currentProgress = 0;
		while (true)
		{
			if (!source)
			{
				yield break;
			}
			// With no fade time, the volume is set to the target right away and the equality check
			// below ends the loop.
			if (fadeTime == 0)
			{
				source.volume = target;
			}

			if (source.volume == target || targetVolume[source] != target)
			{
				break;
			}
			currentProgress += Time.deltaTime;
			// Lerping from the current volume by a fraction that grows each frame eases the
			// change. With fadeTime 1 and 0.1s frames, the first frame moves 10% of the way, and
			// the volume lands exactly on the target once progress reaches 1.
			source.volume = Mathf.Lerp(source.volume, target, currentProgress/fadeTime);
			yield return null;
		}

		// Only a fade that reached silence and is still the latest one stops the source and
		// unregisters it.
		if (source.volume == 0.0f && target == targetVolume[source])
		{
			source.Stop();
			lst_AudioSources.Remove(source);
		}

	}

	public bool IsPlaying(Transform emitter)
	{
		if (emitter == null)
		{
			return false;
		}

		AudioSource audioSource = emitter.GetComponent<AudioSource>();

		return audioSource != null && audioSource.isPlaying;
	}

	public void AddBackgroundSource(AudioSource source)
	{
		Dictionary<AudioSource, float>.KeyCollection lst_BackAudioSourcesKeys = lst_BackAudioSources.Keys;
		List<AudioSource> inactiveSources = new List<AudioSource>(lst_BackAudioSourcesKeys.Count);

		inactiveSources.AddRange(from key in lst_BackAudioSourcesKeys where key == null select key);

		foreach (AudioSource stale in inactiveSources)
		{
			lst_BackAudioSources.Remove(stale);
		}

		// The source's current volume becomes its base, so later setting changes scale from that
		// level. A source already registered is left alone.
		if (!lst_BackAudioSources.ContainsKey(source))
		{
			lst_BackAudioSources.Add(source, source.volume);
		}
	}

	public void AddAudioSource(AudioSource source)
	{
		if (source == null)
		{
			return;
		}

		// A known source returns before pruning, so destroyed entries are only cleared when a new
		// source is added.
		if (lst_AudioSources.ContainsKey(source))
		{
			return;
		}

		Dictionary<AudioSource, float>.KeyCollection lst_AudioSourcesKeys = lst_AudioSources.Keys;
		List<AudioSource> inactiveSources = new List<AudioSource>(lst_AudioSourcesKeys.Count);

		inactiveSources.AddRange(from key in lst_AudioSourcesKeys where key == null select key);

		foreach (AudioSource stale in inactiveSources)
		{
			lst_AudioSources.Remove(stale);
		}

		lst_AudioSources.Add(source, source.volume);
	}

	/// <summary>
	/// This is a coroutine, so the caller must start it. It pauses only sources that were playing
	/// at the start, re-checks keepMute every frame, and then resumes exactly those sources.
	/// </summary>
	public IEnumerator PauseAllInGameSound(System.Func<bool> keepMute)
	{
		List<AudioSource> paused = new List<AudioSource>(lst_AudioSources.Count + lst_BackAudioSources.Count);
		foreach (KeyValuePair<AudioSource, float> kvp in lst_BackAudioSources)
		{
			if (kvp.Key && kvp.Key.isPlaying)
			{
				paused.Add(kvp.Key);
			}
		}
		foreach (KeyValuePair<AudioSource, float> kvp in lst_AudioSources)
		{
			if (kvp.Key && kvp.Key.isPlaying)
			{
				paused.Add(kvp.Key);
			}
		}

		foreach (AudioSource source in paused)
		{
			if (source)
			{
				source.Pause();
			}
		}

		while (keepMute())
		{
			yield return null;
		}

		foreach (AudioSource source in paused)
		{
			if (source)
			{
				source.Play();
			}
		}
	}

	/// <summary>
	/// The first manager becomes the shared instance and survives scene loads. Later managers still
	/// run the setup below but do not replace it.
	/// </summary>
	private void Awake()
	{
		// Singleton handler
		if (manager == null)
		{
			manager = this;
			DontDestroyOnLoad(gameObject);
		}

		themesound = GameObject.FindWithTag("ThemeSound");

		//We need to instantiate a theme song, cause we have nothing to fade out :D
		if (!themesound)
		{
			// A fresh theme object is stopped at once so nothing plays until a clip is chosen.
			themesound = Instantiate(Resources.Load("Misc/Theme Sound")) as GameObject;
			themesound.GetComponent<AudioSource>().Stop();
			DontDestroyOnLoad(themesound);
		}

		AddBackgroundSource(themesound.GetComponent<AudioSource>());

		// Applies the current settings to every source already in the static registries.
		SetAudioSources();
		SetBackgroundSources();

	}

	/// <summary>
	/// Play Theme Sound
	/// </summary>
	/// <param name="clip">Audio clip to start fade/play</param>
	public static void ThemeSound(AudioClip clip)
	{
		Instance.SetThemeSound(clip);
	}

	// Theme Sound
	public void SetThemeSound(AudioClip clip)
	{
		// Recieve theme sound.
		if (!themesound)
		{
			themesound = GameObject.FindWithTag("ThemeSound");
			//We need to instantiate a theme song, cause we have nothing to fade out :D
			if (!themesound)
			{
				themesound = Instantiate(Resources.Load("Misc/Theme Sound")) as GameObject;
				themesound.GetComponent<AudioSource>().Stop();
				DontDestroyOnLoad(themesound);
			}
		}

		if (themesound)
		{
			AddBackgroundSource(themesound.GetComponent<AudioSource>());
			// Play d theme sound!
			if (themesound.GetComponent<AudioSource>().clip != clip || !themesound.GetComponent<AudioSource>().isPlaying)
			{
				themesound.GetComponent<AudioSource>().clip = clip;
				themesound.GetComponent<AudioSource>().Play();
			}
			// Assigning the property to itself runs its setter, which rescales every background
			// source and reapplies BGM_IgnoreListener.
			BackgroundAudioVolume = BackgroundAudioVolume;
		}
	}

	public enum ThemeSounds
	{
		MAIN,
		LOAD,
		BRIEFING,
		PLAY,
		END
	}

	/// <summary>
	/// Play Theme Sound
	/// </summary>
	/// <param name="ts">Scene Sound to Play</param>
	public static void ThemeSound(ThemeSounds ts)
	{
		switch (ts)
		{
			case ThemeSounds.MAIN:
				ThemeSound(Instance.mainSound);
				break;
			case ThemeSounds.LOAD:
				// LOAD switches no clip; it fades the current theme out.
				Instance.StartCoroutine(Instance.FadeOut(Instance.themesound.GetComponent<AudioSource>()));
				break;
			case ThemeSounds.BRIEFING:
				ThemeSound(Instance.briefingSound);
				break;
			case ThemeSounds.PLAY:
				ThemeSound(Instance.playingSound);
				break;
			case ThemeSounds.END:
				ThemeSound(Instance.endSound);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Stop the Theme Sound
	/// </summary>
	public static void StopThemeSound()
	{
		if (Instance.themesound != null)
		{
			Instance.themesound.GetComponent<AudioSource>().Stop();
		}
	}

	// Fade out the theme song.
	private IEnumerator FadeOut(AudioSource src)
	{
		if (!src)
		{
			yield break;
		}
		AudioClip clip = src.clip;
		float startVolume = src.volume;
		// Volume drops by deltaTime each frame, so a start volume of 0.6 reaches zero in about 0.6
		// seconds. The fade stops early if the clip has been changed.
		while (src && src.volume > 0.0f)
		{
			if (!src)
			{
				break;
			}
			if (src.clip != clip)
			{
				break;
			}
			src.volume -= Time.deltaTime;
			if (src.volume <= 0.0f)
			{
				src.volume = 0.0f;
				src.Stop();
				break;
			}
			yield return null;
		}
		// Restoring the starting volume after stopping means the next theme played through this
		// source is audible.
		src.volume = startVolume;
	}

	private void Update()
	{
		if (mCameraContainer)
		{
			if (zoom != mCameraContainer.ZoomLevel)
			{
				zoom = mCameraContainer.ZoomLevel;
				AudioListener.volume = zoomVolumeCurve.Evaluate(zoom);
			}
		}
		else
		{
			// The camera container is looked up every frame until one exists.
			mCameraContainer = cscr_CameraContainer.MainCameraContainer;
		}
	}
}
