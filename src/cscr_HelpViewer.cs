/*
 * Shows help images topic by topic from a library. Open shows the default topic and pauses the
 * game; ButtonClose hides the container and resumes. Each topic holds next and previous indices,
 * where a negative value means there is no neighbour and disables that button.
 */
using UnityEngine;

public class cscr_HelpViewer : MonoBehaviour {
	
	public cscr_HelpLibrary library;

    public int defaultIndex;

    private cscr_Topic currentTopic;

    [SerializeField]
    private XBox xbox_contentbox;

    [SerializeField]
    private XButton xbox_nextbutton;

    [SerializeField]
    private XButton xbox_previousbutton;

    [SerializeField]
    private XGUIComponent xcom_container;

    public void Open()
    {
        OpenTopic(defaultIndex);
        cscr_Util.Pause();
    }

    public void OpenTopic(int index)
    {
        Enable();

        // The container is shown first, so a negative index leaves it visible with its previous
        // content.
        if (index < 0) { 
            return;
        }

        currentTopic = library.GetTopic(index);

        if (currentTopic == null) { 
            return;
        }  

        // The buttons follow the topic's links, so navigation order is defined by the library data
        // rather than by index order.
        xbox_contentbox.Image = currentTopic.image;

        xbox_nextbutton.enabled = currentTopic.nextIndex >= 0;
        xbox_previousbutton.enabled = currentTopic.prevIndex >= 0;
    }

    public void Enable()
    {
        xcom_container.gameObject.SetActive(true);
    }

    public void Disable()
    {
        xcom_container.gameObject.SetActive(false);
    }

    public void ButtonNext()
    {
        OpenTopic(currentTopic.nextIndex);
    }

    public void ButtonPrevious()
    {
        OpenTopic(currentTopic.prevIndex);
    }

    public void ButtonClose()
    {
        Disable();
        cscr_Util.Resume();
    }
}
