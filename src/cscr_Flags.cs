/*
 * Holds static input and pause flags that other scripts read, such as Paused, which AlphaFade
 * checks. Awake creates the level's interface prefabs. Start then links the in-game menu to the
 * options screen and the selection manager to the input manager on the main camera's parent.
 */
using UnityEngine;

public class cscr_Flags : MonoBehaviour
{
    public static UnityEngine.GameObject MouseoverHolder { get; private set; }


    static public bool MouseOverGUI = false;
    static public bool MouseIsDragging = false;

	static public bool Paused = false;

    GameObject options;

    void Awake()
    {
        // The options object must exist before Start, which reads its options screen.
        AddPrefabs();
    }

    void Start()
    {
        GameObject menuObject = Instantiate(Resources.Load("Interface/IngameMenu")) as GameObject;

        cscr_IngameMenu menu = menuObject.GetComponent<cscr_IngameMenu>();

        menu.ing_optionscreen = options.GetComponent<cscr_OptionsScreen>();

        GameObject selectionObject = Instantiate(Resources.Load("Interface/selectionManager")) as GameObject;

        cscr_SelectionManager selectionMan = selectionObject.GetComponent<cscr_SelectionManager>();

        cscr_InputManager input = Camera.main.transform.parent.GetComponent<cscr_InputManager>();
        input.SelectionManScript = selectionMan;
    }

    void LateUpdate()
    {
        // Cleared after every frame's updates, so GUI code must set it again each frame while the
        // mouse is over it.
        MouseOverGUI = false;
    }

    void AddPrefabs()
    {

        Instantiate(Resources.Load("Misc/PirateShips"));

        options = Instantiate(Resources.Load("Interface/OptionsMenu")) as GameObject;
        Instantiate(Resources.Load("Interface/EndingScreenMission"));

        MouseoverHolder = new GameObject
        {
            name = "MouseOverList"
        };

        Instantiate(Resources.Load("Interface/StartLevel"));


    }
}
