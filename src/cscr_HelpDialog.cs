/*
 * Paged help text box. Setting currentMessageIndex clamps it into the message array, shows that
 * message, and enables the previous and next buttons only where a neighbouring message exists.
 * Start stores the child XBox rect, enlarged, in the shared static rect.
 */
using UnityEngine;

public class cscr_HelpDialog : MonoBehaviour
{
    public static Rect rect;

    public XLabel xlbl_text;

    public XButton xbtn_previous, xbtn_next;

    [SerializeField]
    private string[] arr_messages;

    private int int_currentMessageIndex;

    private int currentMessageIndex
    {
        get { return int_currentMessageIndex; }
        set
        {
            // With five messages, a value of 7 becomes 4, which disables Next.
            int_currentMessageIndex = Mathf.Clamp(value, 0, arr_messages.Length - 1);

            xlbl_text.Text = arr_messages[int_currentMessageIndex];

            xbtn_previous.enabled = int_currentMessageIndex > 0;
            xbtn_next.enabled = int_currentMessageIndex < arr_messages.Length - 1;
        }
    }

    private void Awake()
    {
        currentMessageIndex = 0;
    }

    private void Start()
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, 1);
        rect = transform.GetComponentInChildren<XBox>().GetPosition();
        // The stored rect gets a margin of 5 in width and 20 in height.
        rect.width += 5;
        rect.height += 20;
    }

    private void OnValidate()
    {
        // Re-running the setter refreshes the label and clamping after inspector edits.
        currentMessageIndex = currentMessageIndex;
    }

    private void CloseButton()
    {
        PlayButtonSound();
        gameObject.SetActive(false);
    }

    private void PreviousButton()
    {
        PlayButtonSound();
        currentMessageIndex--;
    }

    private void NextButton()
    {
        PlayButtonSound();
        currentMessageIndex++;
    }

    private void PlayButtonSound()
    {
    }
}
