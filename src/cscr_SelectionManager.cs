using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the current ship selection and turns mouse input into box selection, enemy lock-on and
/// move orders.
/// </summary>
public sealed class cscr_SelectionManager : MonoBehaviour
{
	public Texture tex_selectionTexture;
	public List<cscr_PlayerUnit> arr_selection = new List<cscr_PlayerUnit>();

	public LayerMask lym_selectionTexture;
	public LayerMask lym_commandLayermask;

	public LayerMask lm_waypointColliderWith;
	/// <summary>
	/// Bit 18 alone, so waypoint checks also treat anything on layer 18 as blocking.
	/// </summary>
	private readonly LayerMask lm_target = (LayerMask) (1 << 18);

	public bool bool_cannotDoAction;

	private float flt_distanceBetweenShips;

	private Vector2 vec2_start = Vector2.zero;
	private Vector2 vec2_end = Vector2.zero;
	[System.NonSerialized]
	public bool _dragging;
	public bool bool_dragging
	{
		get { return _dragging; }
		// Mirrors the drag state into the shared flags so other scripts can see a drag in
		// progress.
		set {
			_dragging = value;
			cscr_Flags.MouseIsDragging = _dragging;
		}
	}
	private Rect rect_selectionRect;

	private void Start()
	{
		Input.ResetInputAxes();

		cscr_GUIManager.Instance.AddGUIEvent(DrawGUI, 0.0f, 0);
	}

	private void OnDestroy()
	{
		if (cscr_GUIManager.Instance)
		{
			cscr_GUIManager.Instance.RemoveGUIEvent(DrawGUI);
		}
	}

	private void DrawGUI()
	{
		// Registered as a GUI callback, it can still be called after this object is destroyed or
		// disabled, so it returns early.
		if (!this || !enabled || !gameObject.activeInHierarchy)
		{
			return;
		}
		if (Event.current.type != EventType.Repaint)
		{
			return;
		}
		if (bool_dragging)
		{
			GUI.DrawTexture(rect_selectionRect, tex_selectionTexture);

		}
	}

	public void SelectPlayer(cscr_PlayerUnit selectedunit)
	{
		foreach (cscr_PlayerUnit unit in cscr_Armory.Instance.ChosenUnits)
		{
			if (!unit)
			{
				continue;
			}
			unit.DeSelect();
		}

		selectedunit.Select();
		arr_selection.Clear();
		arr_selection.Add(selectedunit);

		GameObject holder = cscr_Flags.MouseoverHolder;
		foreach (Transform t in holder.transform)
		{
			Destroy(t.gameObject);
		}
	}

	public void PerformMouse(Event evt)
	{
		switch (evt.type)
		{
		case EventType.MouseDown:
			bool_dragging = false;
			vec2_start = Event.current.mousePosition;
			rect_selectionRect = new Rect(vec2_start.x, vec2_start.y, 0, 0);

			//Check object to select
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			// Layers 8 and 14 (256 = 1<<8, 16384 = 1<<14); ships are put back on layer 8 after
			// steering.
			bool hitsomething = Physics.Raycast(ray, out hit, Mathf.Infinity, 256 | 16384);
			if (hitsomething)
			{
				cscr_AIUnit aiUnit = hit.collider.GetComponent<cscr_AIUnit>();
				//If you select an enemy, lock all your selected units to the enemy
				if (aiUnit)
				{
					foreach (cscr_PlayerUnit p in arr_selection)
					{
						if (!p)
						{
							continue;
						}
						p.LockTarget(aiUnit);
					}
					// Clicking an enemy keeps the current selection, so the shift and deselect
					// steps below are skipped.
					return;
				}
			}

			// Shift-click adds to the selection instead of replacing it.
			if (!evt.shift)
			{
				foreach (cscr_PlayerUnit p in arr_selection)
				{
					if (!p)
					{
						continue;
					}
					p.DeSelect();
				}
				arr_selection.Clear();
			}


			if (hitsomething)
			{
				//Select new units
				cscr_PlayerUnit playerUnit = hit.collider.GetComponent<cscr_PlayerUnit>();
				if (playerUnit)
				{
					playerUnit.Select();
					arr_selection.Add(playerUnit);
				}
			}
			break;

		case EventType.MouseDrag:
			Vector2 dragpos = Event.current.mousePosition;
			// Moves under 10 pixels on both axes count as a click, not a drag.
			if (!bool_dragging && Mathf.Abs(dragpos.x - vec2_start.x) < 10.0f && Mathf.Abs(dragpos.y - vec2_start.y) < 10.0f)
			{
				break;
			}
			else
			{
				bool_dragging = true;
				vec2_end = dragpos;
				// Normalises the corners so dragging up or left still gives a positive-size
				// rectangle.
				Vector2 topLeft = new Vector2(Mathf.Min(vec2_start.x, vec2_end.x), Mathf.Min(vec2_start.y, vec2_end.y));
				Vector2 bottomRight = new Vector2(Mathf.Max(vec2_start.x, vec2_end.x), Mathf.Max(vec2_start.y, vec2_end.y));
				rect_selectionRect = Rect.MinMaxRect(topLeft.x, topLeft.y, bottomRight.x, bottomRight.y);
				break;
			}

		case EventType.MouseUp:
			if (bool_dragging)
			{
				bool_dragging = false;
			}
			break;

		case EventType.Repaint:

			// The box selection is rebuilt from scratch on every repaint while dragging, so units
			// leaving the box are dropped.
			if (bool_dragging)
			{
				//clear all
				foreach (cscr_PlayerUnit p in arr_selection)
				{
					if (!p)
					{
						continue;
					}
					p.DeSelect();
				}
				arr_selection.Clear();

				cscr_PlayerUnit[] chosenUnits = cscr_Armory.Instance.ChosenUnits;
				if (chosenUnits == null)
				{
					return;
				}
				foreach (cscr_PlayerUnit unit in chosenUnits)
				{
					if (!unit)
					{
						continue;
					}
					Vector2 screenpos = Camera.main.WorldToScreenPoint(unit.transform.position);
					// Screen coordinates have y going up while GUI coordinates have y going down,
					// so y is flipped to match the GUI rectangle.
					screenpos.y = Screen.height - screenpos.y;
					if (rect_selectionRect.Contains(screenpos))
					{
						if (!arr_selection.Contains(unit))
						{
							unit.Select();
							arr_selection.Add(unit);
						}
					}
				}
			}
			break;
		}
	}

	public void PerformMouseEvent(bool isMouseDown)
	{
		RaycastHit hit;
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		// With no hit on the command layers, the action is flagged as not possible and nothing is
		// ordered.
		if (!Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, lym_commandLayermask))
		{
			bool_cannotDoAction = true;
			return;
		}

		bool_cannotDoAction = false;

		if (isMouseDown)
		{
			if (!cscr_Flags.MouseOverGUI)
				SteerShips(hit.point, false);
		}
		else
		{
			// On release only the waypoint is checked, which updates bool_cannotDoAction without
			// moving ships.
			CheckWayPointCollisions(hit.point);
		}
	}

	// <summary>
	// Hotkeys to select a ship at the provided index
	// </summary>
	// <param name="index">The ship index to select</param>
	public void HotkeyForShip(int index)
	{
		// The fleet in the armory's order, so key 1 always selects the first ship.
		cscr_PlayerUnit[] chosenUnits = cscr_Armory.Instance.ChosenUnits;
		if (index >= 0 && index < chosenUnits.Length)
		{
			this.SelectPlayer(chosenUnits[index]);
		}
	}

	// <summary>
	// Clicking on the map to move ships around
	// </summary>
	// <param name="point">The point on the map the ship should navigate to</param>
	// <param name="bool_check">Should we do a waypoint check first</param>
	private void SteerShips(Vector3 point, bool bool_check)
	{
		Vector3 shiftedPos = Vector3.zero;
		for (int i = 0; i < arr_selection.Count; i++)
		{
			cscr_PlayerUnit unit = arr_selection[i];

			// set layer to default to avoid raycasts from hitting yourself
			unit.gameObject.layer = 0;

			Vector3 posToSteer = point;
			// The first unit decides the move; the others keep their offset from it. For example,
			// with a lead offset of (10,0,5), a unit at (3,0,3) is sent to (13,0,8).
			if (i == 0)
			{
				// Check collisions
				if (!bool_check && !CheckWayPointCollisions(point))
				{
					shiftedPos = posToSteer - unit._transform.position;
					unit.SetPathTo(new Vector3[] { posToSteer });
				}
			}
			else if (i > 0)
			{
				// Shift other units along the same path
				posToSteer = shiftedPos + unit._transform.position;
				unit.SetPathTo(new Vector3[] { posToSteer });
			}

			// restore layer
			unit.gameObject.layer = 8;
		}
	}

	// <summary>
	// Used to check if the selected ship target is valid
	// </summary>
	// <param name="point">The waypoint to check</param>
	// <returns>Determines if the point is not valid to be targeted</returns>
	private bool CheckWayPointCollisions(Vector3 point)
	{
		// Throws if the selection is empty; only the first selected unit is moved off layer 8
		// during the check.
		cscr_PlayerUnit unit = arr_selection[0];

		// set layer to default to avoid raycasts from hitting yourself
		unit.gameObject.layer = 0;

		// If enemy unit found on waypoint or outside of level, denyed
		if (Physics.CheckSphere(point, 15, (int) this.lm_target | (int) this.lm_waypointColliderWith) || !cscr_Util.IsWithinLevel(point))
		{
			bool_cannotDoAction = true;
			unit.gameObject.layer = 8;
			return true;
		}

		bool_cannotDoAction = false;

		// restore layer
		unit.gameObject.layer = 8;
		return false;
	}

	/// <summary>
	/// Walks up the parents and returns the first matching component, or null if none is found.
	/// </summary>
	private static T GetRootEntity<T>(Transform transform) where T : Component
	{
		while (transform)
		{
			T component = transform.GetComponent<T>();
			if (component)
			{
				return component;
			}
			transform = transform.parent;
		}

		return default(T);
	}
}
