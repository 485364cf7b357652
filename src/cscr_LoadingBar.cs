/*
 * Shows scene-loading progress: LoadScene creates the loading-screen prefab and starts an
 * asynchronous scene load on it. Each frame the coroutine copies the load progress to the child
 * bar as a fraction and as percent text, and to the child circle.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

[RequireComponent(typeof(XProgressBar))]
public class cscr_LoadingBar : MonoBehaviour
{
    XProgressBar loadingbar;
    cscr_ProgressCircular loadingCircle;

    void Start()
    {
        loadingbar = transform.GetComponentInChildren<XProgressBar>();
        loadingCircle = transform.GetComponentInChildren<cscr_ProgressCircular>();
    }

    /// <summary>
    /// Scene names starting with "Level_" also start the loading theme sound.
    /// </summary>
    public void LoadLevel(string str_level)
    {
        if (str_level.StartsWith("Level_"))
        {
            cscr_AudioManager.ThemeSound(cscr_AudioManager.ThemeSounds.LOAD);
        }
        StartCoroutine(iLoadLevel(str_level));
    }

    IEnumerator iLoadLevel(string str_level)
    {
        AsyncOperation async = Application.LoadLevelAsync(str_level);

        while (!async.isDone)
        {
            float progress = async.progress;
            if (loadingbar != null)
            {
                loadingbar.progress = progress;
                // The int cast truncates, so 0.456 shows as "45%"; the invariant culture keeps the
                // digits the same under any locale.
                loadingbar.Text = ((int)(progress * 100)).ToString(CultureInfo.InvariantCulture) + "%";
            }
            if (loadingCircle != null)
            {
                loadingCircle.progress = progress;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Needs cscr_OptionsStatic.Init to have loaded gobj_loadingbar before it is called.
    /// </summary>
    public static void LoadScene(string scene)
    {
        GameObject go = Instantiate(cscr_OptionsStatic.gobj_loadingbar);
        go.GetComponentInChildren<cscr_LoadingBar>().LoadLevel(scene);
    }
}
