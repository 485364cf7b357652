/*
 * Gathers the Light components on objects tagged "Light" when it starts, and splits them into
 * directional lights and all other lights. Context-menu commands for night and day then start two
 * fade coroutines at once, one for each group, each toward its own target intensity over 5
 * seconds. The fades change intensity a little on each step and finish by setting the exact
 * target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class cscr_LightManager : MonoBehaviour
{
    private List<Light> arr_directionalLights = new List<Light>();
    private List<Light> arr_normalLights = new List<Light>();
	void Start () 
    {
        FindAllLights();
	}

    /// <summary>
    /// The lists are rebuilt from scratch, so calling this again does not add duplicates; one
    /// tagged object can carry several lights.
    /// </summary>
    void FindAllLights()
    {
        arr_directionalLights = new List<Light>();
        arr_normalLights = new List<Light>();
        // Only objects that are active and tagged "Light" when this runs are found.
        GameObject[] arr_lightObjects = GameObject.FindGameObjectsWithTag("Light");
        List<Light> arr_lights = new List<Light>();
        foreach(GameObject g in arr_lightObjects)
        {
            arr_lights.AddRange(g.GetComponents<Light>());
        }
        foreach (Light l in arr_lights)
        {
            switch (l.type)
            {
                case LightType.Directional:
                    arr_directionalLights.Add(l);
                    print(l);
                    break;
                default:
                    arr_normalLights.Add(l);
                    break;
            }
        }
    }
    /// <summary>
    /// Night brings directional lights to 1 and the other lights to 8.
    /// </summary>
    [ContextMenu("ActivateNight")]
    void ActivateNight()
    {
        StartCoroutine(FadeLight(arr_directionalLights, 1f, 5f));
        StartCoroutine(FadeLight(arr_normalLights, 8f, 5));
    }
    /// <summary>
    /// Day brings directional lights to 0.5 and switches the other lights to 0.
    /// </summary>
    [ContextMenu("ActivateDay")]
    void ActivateDay()
    {
        StartCoroutine(FadeLight(arr_directionalLights, 0.5f, 5f));
        StartCoroutine(FadeLight(arr_normalLights, 0f, 5));
    }
    /// <summary>
    /// Fades every light in lights linearly to intensity over about time seconds in 100 steps and then
    /// sets the exact target. Example: from 1 to 0.5 over 5 s each step lowers 0.005 every 0.05 s.
    /// </summary>
    IEnumerator FadeLight(List<Light> lights, float intensity, float time)
    {
        List<float> steps = new List<float>();
        foreach (Light light in lights)
        {
            // Each step size is fixed from the intensity at the start of the fade, so every light
            // reaches the target at the same time.
            steps.Add((light.intensity - intensity) / 100);
        }
        for(int i = 0; i < 99; i++)
        {
            for (int j = 0; j < lights.Count; j++)
            {
                lights[j].intensity -= steps[j];
            }
            yield return new WaitForSeconds(time/100);
        }
        // Setting the target exactly removes the rounding left by the repeated float subtractions.
        foreach( Light li in lights)
        {
            li.intensity = intensity;
        }
    }
}
