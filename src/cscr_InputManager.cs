/*
 * Turns mouse and keyboard input into camera moves, unit selection, equipment placement and ship
 * hotkeys, and tells the cursor manager when to draw the cross cursor. Update runs each frame and
 * handles clicks, double-click focusing, rotation, zoom, edge and arrow-key panning and number
 * keys. DrawGUI runs as a callback registered with the GUI manager, once for each IMGUI event. It
 * shares cscr_Flags.MouseOverGUI with Update and keeps a latch so presses that begin over the
 * interface never reach selection. The selection manager must be assigned before either path runs.
 */
using UnityEngine;

public class cscr_InputManager : MonoBehaviour 
{
	#region publics
	/// <summary>
	/// Panel whose on-screen rect counts as interface in MouseOver, together with the help dialog
	/// rect.
	/// </summary>
	public XBox xbox_bottomgui;
	#endregion publics
	#region properties
	/// <summary>
	/// Assigned from outside; Update and SelectionGUI use it without a null check, so it must be
	/// set before the first frame.
	/// </summary>
	public cscr_SelectionManager SelectionManScript
	{
		get;
		set;
	}
	#endregion properties
	private cscr_CursorManager cm_cursorManager;

	public cscr_CameraContainer cameraContainer;

	/// <summary>
	/// Latch set by a press over the interface and cleared by the next MouseUp; while set, DrawGUI
	/// skips all selection handling.
	/// </summary>
	private bool waitForMouseUp;

	/// <summary>
	/// Time of a pending first click, or -1 for none; with -1 the gap from any Time.time is at
	/// least 1 s, so the first click can never count as a double click.
	/// </summary>
	private float doubleClickStart = -1f;

    /// <summary>
    /// Registers DrawGUI with the GUI manager; OnDestroy removes it again.
    /// </summary>
    void Start() {
        this.cm_cursorManager = FindObjectOfType(typeof(cscr_CursorManager)) as cscr_CursorManager;
        cscr_GUIManager.Instance.AddGUIEvent(this.DrawGUI, 100000f, 0);
    }

    /// <summary>
    /// The check also covers a GUI manager that was destroyed first during teardown.
    /// </summary>
    void OnDestroy() {
        if(cscr_GUIManager.Instance) {
            cscr_GUIManager.Instance.RemoveGUIEvent(this.DrawGUI);
        }
    }

    /// <summary>
    /// Closes the start-level screen on a click, unless the click lands inside the help dialog.
    /// </summary>
    private void StartLevel() {
        if (cscr_StartLevel.instance) {
            // Input.mousePosition counts y from the bottom, while GUI rects count it from the top,
            // so y is flipped before the rect test.
            Vector3 vec_mouse = new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            bool outsideHelpDialog = !cscr_HelpDialog.rect.Contains(vec_mouse);
            if (cscr_StartLevel.instance.gameObject.activeInHierarchy && outsideHelpDialog) {
                cscr_StartLevel.instance.Deactivate(true);
            }
        }
    }

    void Update() 
	{
		if(cscr_Flags.Paused) return;
        Ray ray;
        if (Input.GetMouseButtonDown(0))
        {
            // A second click counts as a double click only when the gap lies between
            // flt_timeBetweenClicks (0.05 s) and 0.2 s. Example: first click at 3.00, second at
            // 3.10 gives a gap of 0.10, so it is a double click. A gap of 0.03 or 0.25 falls into
            // the else branch instead and starts a new first click.
            if (Time.time - this.doubleClickStart < 0.2f && Time.time - this.doubleClickStart > cscr_OptionsStatic.flt_timeBetweenClicks)
            {
                if (this.MouseOver() == false)
                {
                    ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit, float.PositiveInfinity, cscr_OptionsStatic.lym_ZoomAble))
                    {
                        if (hit.transform.GetComponent<cscr_GridObject>() != null)
                        {
                            this.cameraContainer.SetTarget(hit.transform, true);
                        }
                    }
                }
                // Resetting means a third quick click starts a new pair instead of firing again.
                this.doubleClickStart = -1f;
            }
            else
            {
                this.doubleClickStart = Time.time;
            }
            // This runs on every left press, whether or not it completed a double click.
            StartLevel();
            cscr_IngameInterface.Instance.PlaceFloatingEquipment(false);
        }
        else if (Input.GetMouseButtonDown(1))
        {
            // In place mode a right click only cancels the floating equipment; otherwise it goes
            // to the selection manager, but not during a drag.
            if (cscr_IngameInterface.Instance.Placemode)
            {
                cscr_IngameInterface.Instance.CancelFloatingEquipment();
            }
            
            else
            {
                if (!SelectionManScript.bool_dragging)
                    SelectionManScript.PerformMouseEvent(true);
            }
            StartLevel();
        }
        // Alt+Ctrl is left out here because that combination zooms below, and Alt+Ctrl must not
        // rotate at the same time.
        var rotating = Input.GetMouseButton(2) || (Input.GetKey(KeyCode.LeftAlt) && !Input.GetKey(KeyCode.LeftControl));
        if (rotating)
        {
            this.cameraContainer.EditRotation((Input.GetAxis("Mouse X") / 10f) * Time.deltaTime);
        }
        // The wheel does not zoom while the middle button is held, which is when the camera
        // rotates.
        if (Input.GetAxis("Mouse ScrollWheel") != 0 && Input.GetMouseButton(2) == false)
        {
            this.cameraContainer.EditZoomLevel((Input.GetAxis("Mouse ScrollWheel") * 50) * Time.deltaTime);
        }

        if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftControl))
        {
            this.cameraContainer.EditZoomLevel((Input.GetAxis("Mouse Y") / 10f) * Time.deltaTime);
        }
        // The edge band is 1/75 of the screen, using integer division; a 1920x1080 screen gives 25
        // px and 14 px. Edge panning is off while rotating so that sweeping the mouse does not
        // pan, but arrow keys still work. Opposite directions are tested separately and can both
        // apply.
        var marginX = (Screen.width / 75);
        var marginY = (Screen.height / 75);
        // Right / Left //
        if (Input.GetKey(KeyCode.LeftArrow) || (Input.mousePosition.x <= marginX && !rotating))
        {
            this.cameraContainer.EditPosition((-this.cameraContainer.transform.right) * Time.deltaTime);
        }
        if (Input.GetKey(KeyCode.RightArrow) || (Input.mousePosition.x >= Screen.width - marginX && !rotating))
        {
            this.cameraContainer.EditPosition((this.cameraContainer.transform.right) * Time.deltaTime);
        }

        // Forward / Backward //
        if (Input.GetKey(KeyCode.UpArrow) || (Input.mousePosition.y >= Screen.height - marginY && !rotating))
        {
            this.cameraContainer.EditPosition((this.cameraContainer.transform.forward) * Time.deltaTime);
        }
        if (Input.GetKey(KeyCode.DownArrow) || (Input.mousePosition.y <= marginY && !rotating))
        {
            this.cameraContainer.EditPosition((-this.cameraContainer.transform.forward) * Time.deltaTime);
        }

         if (Input.GetKeyDown(KeyCode.Space))
        {
            this.cameraContainer.FocusCurrentTarget(true);
        }

        // Keys 1 to 9 map to slots 0 to 8, and key 0 maps to slot 9; the else-if chain handles at
        // most one hotkey per frame.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            SelectionManScript.HotkeyForShip(0);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            SelectionManScript.HotkeyForShip(1);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            SelectionManScript.HotkeyForShip(2);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            SelectionManScript.HotkeyForShip(3);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            SelectionManScript.HotkeyForShip(4);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            SelectionManScript.HotkeyForShip(5);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            SelectionManScript.HotkeyForShip(6);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            SelectionManScript.HotkeyForShip(7);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            SelectionManScript.HotkeyForShip(8);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            SelectionManScript.HotkeyForShip(9);
        }
    }

    void DrawGUI()
    {
        // The callback can still be called after this object is destroyed, disabled or made
        // inactive, so it returns early then.
        if ((this && enabled && gameObject.activeInHierarchy) == false)
            return;
        Event evt = Event.current;

        // MouseOverGUI is refreshed only on Layout, the first event of each GUI pass, and the
        // later events of that pass reuse it.
        if (evt.type == EventType.Layout)
        {
            cscr_Flags.MouseOverGUI = this.MouseOver();
        }
        // A press that began over the interface is swallowed until it is released.
        if (this.SelectionGUI(evt))
        {
            cm_cursorManager.bool_DrawCrossCursor = false;
            return;
        }

        if (cscr_Flags.MouseOverGUI)
        {
            cm_cursorManager.bool_DrawCrossCursor = false;
        }
        else
        {
            // Alle Mausverarbeitung des ShipControl's wird durchgeführt //
            if (evt.type != EventType.Repaint && evt.isMouse == false)
                return;
            // Only Repaint and mouse events reach this point.
            if (SelectionManScript != null && !cscr_Flags.Paused)
            {
                // Only left-button events go to selection, and none while the interface is
                // dragging something.
                if (evt.button == 0 && !cscr_Flags.MouseOverGUI && !cscr_IngameInterface.Instance.Dragging)
                {
                    SelectionManScript.PerformMouse(evt);
                }
                // Action checks run only for exactly one selected unit; any other count clears the
                // flag so the cursor stays normal.
                if (SelectionManScript.arr_selection.Count == 1)
                    SelectionManScript.PerformMouseEvent(false);
                else
                    SelectionManScript.bool_cannotDoAction = false;
                
                cscr_IngameInterface.Instance.PlaceFloatingEquipment(true);
                // The cross cursor shows when the selected unit cannot act at the pointer or the
                // floating equipment cannot be placed there.
                if (SelectionManScript.bool_cannotDoAction ||
                    !cscr_IngameInterface.Instance.CanBePlaced)
                {
                    if (cscr_Flags.MouseOverGUI == false)
                    {
                        cm_cursorManager.bool_DrawCrossCursor = true;
                        return;
                    }
                }
            }
            cm_cursorManager.bool_DrawCrossCursor = false;
        }
	} 

    /// <summary>
    /// Returns true while the current event belongs to a press that started over the interface.
    /// </summary>
    private bool SelectionGUI(Event evt)
    {
        // During a selection drag the interface is treated as absent, so a drag that crosses a
        // panel is not cut off.
        if (SelectionManScript.bool_dragging)
        {
            cscr_Flags.MouseOverGUI = false;
        }

        switch (evt.type)
        {
            case EventType.MouseDown:
                if (cscr_Flags.MouseOverGUI)
                {
                    this.waitForMouseUp = true;
                    return true;
                }
                else
                {
                    this.waitForMouseUp = false;
                    return false;
                }
            // MouseUp clears the latch and returns false, so the release itself is still handled
            // by selection.
            case EventType.MouseUp:
                this.waitForMouseUp = false;
                return false;
        }
        // Events other than MouseDown and MouseUp, such as drag or repaint, follow the latched
        // state.
        return this.waitForMouseUp;
    }

	/// <summary>
	/// Tests whether the pointer is over the bottom panel or the help dialog, in GUI coordinates.
	/// </summary>
	private bool MouseOver() 
	{
		// A panel without a transform counts as not covering anything, and the help dialog is not
		// checked either in that case.
		if (xbox_bottomgui._transform == null)
			return false;
		Vector3 mousePos = Input.mousePosition;
		mousePos.y = Screen.height - mousePos.y;
	    bool overHelpDialog = cscr_HelpDialog.rect.Contains(mousePos);
        return (xbox_bottomgui.GetPosition().Contains(mousePos) || overHelpDialog);
	}
}
