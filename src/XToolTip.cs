/*
 * Pages through a serialized list of messages shown in a child label, keeping the index within the
 * list's bounds. Start records the child box's rect, enlarged, in a static field shared by all
 * instances. Closing deactivates the object and starts the current mission if one exists.
 */
using UnityEngine;


public class XToolTip : MonoBehaviour {
	#region Inspector
	[SerializeField]
	private string[] arr_messages;
	#endregion

	int int_currentMessageIndex;
    public XLabel xlbl_text;
    
    /// <summary>
    /// Static, so the last instance to run Start sets this value for all of them.
    /// </summary>
    public static Rect rect;

	int currentMessageIndex { 
		get {
			return this.int_currentMessageIndex;
		}
		set {
			// Setting the index both clamps it and refreshes the label; with three messages,
			// moving one past index 2 stays at 2.
			this.int_currentMessageIndex = Mathf.Clamp(value,0,this.arr_messages.Length-1);
			this.xlbl_text.Text = this.arr_messages[int_currentMessageIndex];
		}
	}

	void Awake() {
		this.currentMessageIndex = 0;
	}
	void Start() {
		// Z is pinned to one, while X and Y are kept.
		transform.position = new Vector3(transform.position.x,transform.position.y,1);
        rect = transform.GetComponentInChildren<XBox>().GetPosition();
        // The stored rect is 5 wider and 20 taller than the box.
        rect.width += 5;
        rect.height += 20;
	}
	void OnValidate() {
		this.currentMessageIndex = this.currentMessageIndex; // Sets the shown message to current message.
	}
	void CloseButton() {
		this.PlayButtonSound();
		gameObject.SetActive(false);
		if (cscr_Mission.CurrentMission) cscr_Mission.CurrentMission.StartMission();
	}
	void PreviousButton() {
		this.PlayButtonSound();
		this.currentMessageIndex--;
	}
	void NextButton() {
		this.PlayButtonSound();
		this.currentMessageIndex++;
	}
	void PlayButtonSound() {
	}
}
