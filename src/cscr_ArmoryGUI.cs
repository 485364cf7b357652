/*
 * Runs the pre-mission unit purchase screen. Awake hides the controls for empty unit slots and
 * tries to restore a saved list of per-slot counts from PlayerPrefs. It then deletes the saved
 * keys, refreshes the labels and pauses the game. The plus and minus buttons move turret points
 * between the remaining budget and each slot's count. Enter deploys the chosen units only once
 * every point is spent, then hands control to the in-game interface. Postpone plays the click
 * sound and loads the level-select scene.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;

public class cscr_ArmoryGUI : MonoBehaviour {

    public XLabel xlabel_counter;
    public XLabel[] xlabel_unitcounters;
    public XButton[] xbutton_plusbuttons;
    public XButton[] xbutton_minusbuttons;

    public XBox[] xbox_ActivePictureShips;
    public XBox[] xbox_InactivePictureShips;

    public XLabel[] xlabel_Descriptions;
    public XLabel[] xlabel_NameDescriptions;
    public XLabel[] xlabel_TurretSlots;

    private cscr_Armory armory;

    private int[] int_chosenPlayerUnits;
    private int int_turretPoints;

    private bool bool_buttonClicked;

    public string str_levelselect = "Level Select";

    void Awake() {
        armory = cscr_Armory.Instance;

        // The loop assumes exactly four slots. A null slot hides all of its controls, while a
        // filled slot hides only its inactive picture.
        for (int i = 0; i < 4; i++) {
            if (!armory.arr_playerUnits[i]) {
                xbox_ActivePictureShips[i].enabled = false;
                xlabel_unitcounters[i].enabled = false;
                xbutton_plusbuttons[i].enabled = false;
                xbutton_minusbuttons[i].enabled = false;
                xlabel_Descriptions[i].enabled = false;
                xlabel_NameDescriptions[i].enabled = false;
                xlabel_TurretSlots[i].enabled = false;
            } else {
                xbox_InactivePictureShips[i].enabled = false;
            }
        }

        // One counter per armory slot, each starting at zero.
        int_chosenPlayerUnits = new int[armory.arr_playerUnits.Length];

        // This field tracks the points still unspent, while armory.int_turretPoints stays as the
        // total budget.
        int_turretPoints = armory.int_turretPoints;

        // Every early exit still calls OnEndAwake, so the keys are cleared and the screen is set
        // up even when restoring fails.
        if (!PlayerPrefs.HasKey("ASDFGHJKL")) {
            OnEndAwake();
            return;
        }

        int int_savedLevel = PlayerPrefs.GetInt("ASDFGHJKL");

        if (!PlayerPrefs.HasKey("QWERTYUIOP")) {
            OnEndAwake();
            return;
        }

        // Saved counts apply only to the level they were stored for.
        if (int_savedLevel != armory.CurrentLevel) {
            OnEndAwake();
            return;
        }

        string str_savedCounts = PlayerPrefs.GetString("QWERTYUIOP");

        string[] arr_savedCounts = str_savedCounts.Split(new char[] { ',' },
            StringSplitOptions.RemoveEmptyEntries);

        // RemoveEmptyEntries turns "1,,2" into two entries. Any count that differs from the slot
        // count discards the save.
        if (arr_savedCounts.Length != int_chosenPlayerUnits.Length) {
            OnEndAwake();
            return;
        }

        for (int i = 0; i < arr_savedCounts.Length; i++) {
            try {
                int_chosenPlayerUnits[i] = Convert.ToInt32(arr_savedCounts[i]);
            } catch {
                OnEndAwake();
                return;
            }
        }

        int int_turretPointsRemoved = 0;
        cscr_PlayerUnit[] arr_units = armory.arr_playerUnits;

        // Totals the restored cost. For example, two units costing 3 plus one costing 4 gives 10;
        // null slots add nothing.
        for (int i = 0; i < int_chosenPlayerUnits.Length; i++) {
            cscr_PlayerUnit unit = arr_units[i];
            if (unit) {
                int_turretPointsRemoved += unit.int_turretPointsCost * int_chosenPlayerUnits[i];
            }
        }

        // The restore is kept only if it spends exactly the whole budget, which is what Confirm
        // requires. Otherwise all counts go back to zero and the full budget remains.
        if (int_turretPointsRemoved != int_turretPoints) {
            for (int i = 0; i < int_chosenPlayerUnits.Length; i++) {
                int_chosenPlayerUnits[i] = 0;
            }
            int_turretPointsRemoved = 0;
        }

        int_turretPoints -= int_turretPointsRemoved;

        OnEndAwake();
    }

    void Start () {
        
    }

    /// <summary>
    /// Deleting both keys means a save is restored at most once.
    /// </summary>
    void OnEndAwake() {
        PlayerPrefs.DeleteKey("ASDFGHJKL");
        PlayerPrefs.DeleteKey("QWERTYUIOP");
        UpdateCounters();
        cscr_Util.Pause();
    }
	
    /// <summary>
    /// The index arrives as text, and Convert.ToInt32 throws if it is not numeric.
    /// </summary>
    public void PlusButton(string index) {
        Buy(Convert.ToInt32(index));
    }

    public void MinusButton(string index) {
        Return(Convert.ToInt32(index));
    }

    /// <summary>
    /// Shows spent over total. For example, a total of 10 with 4 remaining shows "6 / 10".
    /// </summary>
    public void UpdateCounters() {
        xlabel_counter.Text = "" + (armory.int_turretPoints - int_turretPoints) +
            " / " + armory.int_turretPoints;
        for (int i = 0; i < int_chosenPlayerUnits.Length; i++) {
            xlabel_unitcounters[i].Text = int_chosenPlayerUnits[i].ToString(CultureInfo.InvariantCulture);
        }
    }

    public void PostponeButton() {
        if (gameObject.activeInHierarchy && enabled) {
            StartCoroutine(DoPostponeMission());
        }
    }

    IEnumerator DoPostponeMission() {
        // bool_buttonClicked stays true while a click sound plays, so repeated presses during it
        // do nothing.
        if (bool_buttonClicked) {
            yield break;
        }
        if (gameObject.activeInHierarchy && enabled) {
            yield return StartCoroutine(PlayButtonSound());
        }
        Application.LoadLevel(str_levelselect);
    }

    public void EnterButton() {
        StartCoroutine(PlayButtonSound());
        Confirm();
    }

    public void Enable() {
        gameObject.SetActive(true);
    }

    public void Disable() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Buys only if the remaining points cover the cost; the labels refresh either way.
    /// </summary>
    private void Buy(int index) {
        cscr_PlayerUnit unit = armory.arr_playerUnits[index];
        if (int_turretPoints >= unit.int_turretPointsCost) {
            int_turretPoints -= unit.int_turretPointsCost;
            int_chosenPlayerUnits[index]++;
        }
        UpdateCounters();
	}

    /// <summary>
    /// A count never drops below zero, and each return refunds exactly the unit's cost.
    /// </summary>
    private void Return(int index) {
        if (int_chosenPlayerUnits[index] > 0) {
            cscr_PlayerUnit unit = armory.arr_playerUnits[index];
            int_turretPoints += unit.int_turretPointsCost;
            int_chosenPlayerUnits[index]--;
        }
        UpdateCounters();
    }

    private void Confirm() {
        // Deploying is allowed only when the budget is fully spent.
        if (int_turretPoints != 0) {
            return;
        }

        if (int_chosenPlayerUnits == null) {
            return;
        }

        List<cscr_PlayerUnit> listUnits = new List<cscr_PlayerUnit>();

        for (int i = 0; i < int_chosenPlayerUnits.Length; ++i) {
            for (int j = 0; j < int_chosenPlayerUnits[i]; ++j) {
                // The second argument is the unit's running position among all purchases, so
                // counts {2,1} give the calls (0,0), (0,1) and (1,2).
                cscr_PlayerUnit unit = armory.PurchaseUnit(i, listUnits.Count);
                listUnits.Add(unit);
            }
        }

        cscr_PlayerUnit[] arr_selectedUnits = new cscr_PlayerUnit[listUnits.Count];
        for (int i = 0; i < listUnits.Count; ++i) {
            arr_selectedUnits[i] = listUnits[i];
        }

        armory.Deploy(arr_selectedUnits);

        // Hides this screen, shows the in-game interface, resumes the game paused in OnEndAwake,
        // then re-enables camera input.
        Disable();
        cscr_IngameInterface.Instance.Enable();
        cscr_Util.Resume();
        cscr_CameraContainer.MainCameraContainer.AllowAllInput = true;
    }

    IEnumerator PlayButtonSound() {
        // Without a clip the coroutine ends at once and never sets the click flag.
        if (cscr_OptionsStatic.ac_button_menu == null) {
            yield break;
        }

        bool_buttonClicked = true;

        cscr_AudioManager.Instance.Play(cscr_OptionsStatic.ac_button_menu, Camera.main.transform,
            false, cscr_OptionsStatic.flt_buttonClickVolume, false, 1f, 450f, 0f, true);

        // Uses unscaled real time, so the wait lasts the clip's length whatever Time.timeScale is.
        float startTime = Time.realtimeSinceStartup;
        while ((Time.realtimeSinceStartup - startTime) < cscr_OptionsStatic.ac_button_menu.length) {
            yield return null;
        }

        bool_buttonClicked = false;
    }
}
