using UnityEngine;

// Handles the interaction/tutorial initialisation
public sealed class cscr_TutorialManager : MonoBehaviour
{
	public GameObject prefab_popup;  //Prefab for the popup's
	public Texture2D[] t2d_texture;  //Images added per mission

	/// <summary>
	/// Decides which tutorial script runs; set once in Awake.
	/// </summary>
	private int int_currentMission;      //Current mission index
	private TutorialState tutorial_state;  //Enum with states
	/// <summary>
	/// Counts closed popups; each step waits for a certain count, so popups that time out also move
	/// the tutorial on.
	/// </summary>
	private int int_clicked;         //Amount of clicks to any (except pause) button

	private Transform _transform;   //Transform component reference
	private cscr_SelectionManager selman_selectionManager;   //SelectionManager reference
	private cscr_CivilianUnit civ_civilianUnit;  // Civilian unit reference

	void Awake()
	{
		//Store reference to the transform
		_transform = transform;

		//Retrieve mission index
		int_currentMission = cscr_Armory.Instance.CurrentLevel;
	}

	void Update()
	{
		if (!cscr_Mission.CurrentMission)
		{
			return;
		}

		//Check whether any special training event should occur
		if (int_currentMission == 0 && tutorial_state == TutorialState.SixthTutorial)
		{
			if (civ_civilianUnit.RemainingPirates >= 1)
			{
				CreatePopup(new Vector2(-1.0f * t2d_texture[6].width / 2, -(Screen.height / 2 + t2d_texture[6].height / 2)), t2d_texture[6], 10.0f, true);
				tutorial_state = TutorialState.Done;
			}
		}
		else if (cscr_Mission.CurrentMission.MissionState != MissionState.TUTORIAL)
		{
			return;
		}

		//If there is no selection manager, search for it
		if (!selman_selectionManager)
		{
			selman_selectionManager = FindObjectOfType(typeof(cscr_SelectionManager)) as cscr_SelectionManager;
		}
		if (!civ_civilianUnit)
		{
			civ_civilianUnit = FindObjectOfType(typeof(cscr_CivilianUnit)) as cscr_CivilianUnit;
		}

		//Switching mission, to retrieve specific training state
		switch (int_currentMission)
		{
		case 0:
			//Tutorial mission, start with a popup
			switch (tutorial_state)
			{
			case TutorialState.NotStarted:
				if (cscr_IngameInterface.Instance != null)
				{
					FreezeCam();
					Vector2 popupPosition = Camera.main.WorldToScreenPoint(GameObject.FindWithTag("Target").transform.position);
					// Places the first popup to the left of the target, with the offset relative
					// to the top-centre anchor set at the end of Update.
					popupPosition.x = popupPosition.x - Screen.width / 2.0f - t2d_texture[0].width;
					// Popups are placed below the top-centre anchor, so y values are negative.
					popupPosition.y = -popupPosition.y;

					CreatePopup(popupPosition, t2d_texture[0], 5.0f, true);
					// Each step fires once and then moves to the next state, so popups are not
					// created again on later frames.
					tutorial_state++;
				}
				break;

			case TutorialState.FirstTutorial:
				//If the player has clicked the first tutorial window's button, launch next
				if (int_clicked == 1)
				{
					CreatePopup(new Vector2(-490.0f, -368.0f), t2d_texture[1], 5.0f, true);
					tutorial_state++;
				}
				break;

			case TutorialState.SecondTutorial:
				//Player has clicked second window, and has selected a unit
				if (selman_selectionManager.arr_selection.Count == 1 && int_clicked == 2)
				{
					UnFreezeCam();
					CreatePopup(new Vector2(-485.0f, -327.0f), t2d_texture[2], 5.0f, true);
					tutorial_state++;
				}
				break;

			case TutorialState.ThirdTutorial:
				bool hasEquipment = false;
				//Iterate all selected units
				foreach (cscr_PlayerUnit unit in selman_selectionManager.arr_selection)
				{
					//Iterate all equipment slots
					foreach (cscr_EquipmentSlot slot in unit.es_equipmentslots)
					{
						//Has equipment in one of its slots
						if (slot.Equipment != null && int_clicked == 3)
						{
							hasEquipment = true;
						}
					}
				}
				if (hasEquipment)
				{
					CreatePopup(new Vector2(-392.0f, -247.0f), t2d_texture[3], 10.0f, true);
					tutorial_state++;
				}
				break;

			case TutorialState.FourthTutorial:
				//Player pressed the 'Play' button.
				if (int_clicked == 4)
				{
					// Centres the popup across the screen and in the middle vertically, measured
					// from the top anchor.
					CreatePopup(new Vector2(-1.0f * t2d_texture[4].width / 2, -(Screen.height / 2 + t2d_texture[4].height / 2)), t2d_texture[4], 10.0f, true);
					tutorial_state++;
				}
				break;

			case TutorialState.FifthTutorial:
				//Player trying to select an enemy
				if (int_clicked == 5)
				{
					CreatePopup(new Vector2(67.0f, -258.0f), t2d_texture[5], 10.0f, true);
					tutorial_state++;
				}
				break;

			case TutorialState.SixthTutorial:
				//Player has hit the final 'Return to Base' button.
				//Activate the mission.
				if (int_clicked > 5)
				{
					// Starts the mission directly while the start-level screen is not shown; this
					// check runs again every frame after that.
					if (!cscr_StartLevel.activated)
					{
						(cscr_Mission.CurrentMission).StartMission();
					}
				}
				//Wait for civilian ships to get killed
				break;
			}
			break;
		case 1:
			switch (tutorial_state)
			{
			case TutorialState.NotStarted:
				if (cscr_IngameInterface.Instance != null)
				{
					UnFreezeCam();
					// Later missions reset the click count before their first popup, so each step
					// again needs exactly one more click.
					int_clicked = 0;
					CreatePopup(new Vector2(67.0f, -222.0f), t2d_texture[0], 5.0f, true);
					tutorial_state++;
				}
				break;
			case TutorialState.FirstTutorial:
				if (selman_selectionManager.arr_selection.Count == 1 && int_clicked == 1)
				{
					CreatePopup(new Vector2(-474.0f, -230.0f), t2d_texture[1], 5.0f, true);
					tutorial_state++;
				}
				break;
			case TutorialState.SecondTutorial:
				if (int_clicked == 2)
				{
					CreatePopup(new Vector2(123.0f, -221.0f), t2d_texture[2], 5.0f, true);
					tutorial_state = TutorialState.Done;
				}
				break;
			case TutorialState.Done:
				if (int_clicked > 2)
				{
					if (!cscr_StartLevel.activated)
					{
						(cscr_Mission.CurrentMission).StartMission();
					}
				}
				break;
			}
			break;

		case 2:
			//Same as the first tutorial but without the enemy unit and modified windows.
			switch (tutorial_state)
			{
			case TutorialState.NotStarted:
				if (cscr_IngameInterface.Instance != null)
				{
					UnFreezeCam();
					int_clicked = 0;
					CreatePopup(new Vector2(67.0f, -237.0f), t2d_texture[0], 5.0f, true);
					tutorial_state++;
				}
				break;

			case TutorialState.FirstTutorial:
				if (int_clicked == 1)
				{
					CreatePopup(new Vector2(-1.0f * t2d_texture[1].width / 2, -(Screen.height / 2 + t2d_texture[1].height / 2)), t2d_texture[1], 5.0f, true);
					tutorial_state++;
				}
				break;
			case TutorialState.SecondTutorial:
				if (selman_selectionManager.arr_selection.Count == 1 && int_clicked == 2)
				{
					CreatePopup(new Vector2(-498.0f, -402.0f), t2d_texture[2], 5.0f, true);
					tutorial_state++;
				}
				break;
			case TutorialState.ThirdTutorial:
				if (int_clicked == 3)
				{
					CreatePopup(new Vector2(-1.0f * t2d_texture[3].width / 2, -(Screen.height / 2 + t2d_texture[3].height / 2)), t2d_texture[3], 5.0f, true);
					tutorial_state = TutorialState.Done;
				}
				break;
			case TutorialState.Done:
				if (int_clicked > 3)
				{
					if (!cscr_StartLevel.activated)
					{
						(cscr_Mission.CurrentMission).StartMission();
					}
				}
				break;
			}
			break;
		case 3:
			//Same as second tutorial with an empty popup window at start of the game.
			//Game control windows are different.
			switch (tutorial_state)
			{
			case TutorialState.NotStarted:
				if (cscr_IngameInterface.Instance != null)
				{
					UnFreezeCam();
					int_clicked = 0;
					CreatePopup(new Vector2(67.0f, -222.0f), t2d_texture[0], 5.0f, true);
					tutorial_state++;
				}
				break;

			case TutorialState.FirstTutorial:
				if (int_clicked == 1 && selman_selectionManager.arr_selection.Count == 1)
				{
					CreatePopup(new Vector2(-500f, -486f), t2d_texture[1], 15.0f, true);
					tutorial_state++;
				}
				break;
			case TutorialState.SecondTutorial:
				if (selman_selectionManager.arr_selection.Count == 1 && int_clicked == 2)
				{
					CreatePopup(new Vector2(-303.0f, -290.0f), t2d_texture[2], 5.0f, true);
					tutorial_state++;
				}
				break;
			case TutorialState.ThirdTutorial:
				if (int_clicked == 3)
				{
					CreatePopup(new Vector2(-1.0f * t2d_texture[3].width / 2, -(Screen.height / 2 + t2d_texture[3].height / 2)), t2d_texture[3], 5.0f, true);
					tutorial_state = TutorialState.Done;
				}
				break;
			case TutorialState.Done:
				if (int_clicked > 3)
				{
					if (!cscr_StartLevel.activated)
					{
						(cscr_Mission.CurrentMission).StartMission();
					}
				}
				break;
			}
			break;
		}

		// Keeps the popup parent at the top-centre of the screen, so popup positions are measured
		// from there.
		_transform.position = new Vector3(Screen.width / 2.0f, Screen.height, 0.0f);
	}

	private void CreatePopup(Vector2 position, Texture2D t2d_image, float duration, bool clickaway)
	{
		GameObject created = Instantiate(prefab_popup);
		// Parenting to this object lets SendMessageUpwards from the popup reach ClickEventWindow.
		created.transform.parent = transform;

		created.GetComponent<cscr_TutorialPopup>().Popup(position, t2d_image, duration, clickaway);
	}

	private void FreezeCam()
	{
		((cscr_CameraContainer)FindObjectOfType(typeof(cscr_CameraContainer))).AllowAllInput = false;
	}

	private void UnFreezeCam()
	{
		((cscr_CameraContainer)FindObjectOfType(typeof(cscr_CameraContainer))).AllowAllInput = true;
	}

	/// <summary>
	/// Called only by SendMessage from a popup when it is removed.
	/// </summary>
	private void ClickEventWindow()
	{
		int_clicked++;
	}
}
