/*
 * Central OnGUI dispatcher that persists across scene loads as a singleton, and also initialises
 * the options in Awake. Scripts register draw callbacks with a depth and a scale mode. The list is
 * kept sorted ascending by depth, so lower depths are drawn first and end up underneath. Around
 * each callback, OnGUI saves GUI.matrix, applies a rescale for modes 1 and 2, then restores the
 * matrix and resets GUI.color to white so no callback's state reaches the next.
 */
using UnityEngine;
using System.Collections.Generic;

public class cscr_GUIManager : MonoBehaviour
{
	public delegate void GUIDraw();

    private sealed class GUICallback
    {
        public GUIDraw Callback;
        public float Priority;
        public int ScaleMode;
    }

    public static cscr_GUIManager Instance
    {
        get;
        private set;
    }

    private List<GUICallback> GUIEvent;
    private Matrix4x4 savedMatrix;

    private void Awake()
    {
        cscr_OptionsStatic.Init();
        Application.backgroundLoadingPriority = ThreadPriority.High;
        Instance = this;
        DontDestroyOnLoad(gameObject);
        GUIEvent = new List<GUICallback>(100);
    }

    public Matrix4x4 CenterRescaleMatrix()
    {
        // Each axis is scaled by the screen size over 1024x768, clamped to 0.5–1, and offset to
        // stay centred. At 800x600, fX = 0.78125 and the x offset is 0.21875 × 800 × 0.5 = 87.5.
        float fX = Mathf.Clamp(Screen.width / 1024f, 0.5f, 1f), fY = Mathf.Clamp(Screen.height / 768f, 0.5f, 1f);

        return Matrix4x4.TRS(new Vector3((1f - fX) * Screen.width * 0.5f, (1f - fY) * Screen.height * 0.5f, 0), Quaternion.identity, new Vector3(fX, fY, 1));
	}

    public Matrix4x4 BottomCenterRescaleMatrix()
    {
        // The height factor lies halfway between the width factor and 1, and the y offset keeps
        // the bottom edge in place. At width 768, fS = 0.75, fY = 0.875, and content moves down by
        // 0.125 of the screen height.
        float fS = Mathf.Clamp(Screen.width / 1024f, 0.5f, 1f), fY = fS * 0.5f + 0.5f;

        return Matrix4x4.TRS(new Vector3((1f - fS) * Screen.width * 0.5f, (1f - fY) * Screen.height, 0), Quaternion.identity, new Vector3(fS, fY, 1));
    }

    private Matrix4x4 RescaleMatrix(int scaleMode)
    {
        switch (scaleMode)
        {
            case 1:
                return CenterRescaleMatrix();
            case 2:
                return BottomCenterRescaleMatrix();
            default:
                // Unknown modes above 2 keep the matrix saved before the callback, which means no
                // rescale.
                return savedMatrix;
        }
    }

    private void OnGUI()
    {
        // All registered GUI is skipped while the cinematic camera is active.
        if (!CinematicCameraMovement.cinameticCamera)
        {
            // If a callback adds or removes an entry during the loop, List enumeration throws
            // InvalidOperationException. It is swallowed, so the remaining callbacks are skipped
            // for that pass only.
            try
            {
                foreach (GUICallback call in GUIEvent)
                {
                    savedMatrix = GUI.matrix;

                    if (call.ScaleMode > 0)
                    {
                        GUI.matrix = RescaleMatrix(call.ScaleMode);
                    }

                    call.Callback();

                    GUI.color = Color.white;
                    GUI.matrix = savedMatrix;
                }
            }
            catch (System.InvalidOperationException) { }
        }
	}

    public bool AddGUIEvent(GUIDraw @event, float depth, int scaleMode = 0)
    {
        if (@event == null)
        {
            return false;
        }

        // A delegate already registered, by delegate equality, is rejected with false and keeps
        // its original depth.
        if (IndexOfGUIDraw(@event) >= 0)
        {
            return false;
        }

        GUIEvent.Add(new GUICallback()
        {
            Callback = @event,
            Priority = depth,
            ScaleMode = scaleMode,
        });

        SortGUI();

        return true;
    }

    public void RemoveGUIEvent(GUIDraw @event)
    {
        if (@event == null)
        {
            return;
        }

        int i = IndexOfGUIDraw(@event);

        if (i >= 0)
        {
            GUIEvent.RemoveAt(i);
            SortGUI();
        }
    }

    public void UpdateGUIEvent(GUIDraw @event, float newDepth)
    {
        if (@event == null)
        {
            return;
        }

        int i = IndexOfGUIDraw(@event);

        if (i < 0)
        {
            return;
        }

        GUIEvent[i].Priority = newDepth;
        SortGUI();
    }

    /// <summary>
    /// Changing only the scale mode needs no resort, because the order depends on depth alone.
    /// </summary>
    public void UpdateGUIEvent(GUIDraw @event, int scaleMode)
    {
        if (@event == null)
        {
            return;
        }

        int i = IndexOfGUIDraw(@event);

        if (i < 0)
        {
            return;
        }

        GUIEvent[i].ScaleMode = scaleMode;
    }

    private void SortGUI()
    {
        if (GUIEvent == null)
        {
            return;
        }

        // List.Sort is not stable, so callbacks with equal depth have no guaranteed order.
        GUIEvent.Sort((first, second) => first.Priority.CompareTo(second.Priority));
    }

    private int IndexOfGUIDraw(GUIDraw @event)
    {
        return GUIEvent.FindIndex(callback => callback.Callback == @event);
    }
}
