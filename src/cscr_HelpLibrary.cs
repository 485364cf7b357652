using UnityEngine;

public class cscr_HelpLibrary : MonoBehaviour
{
	#region Fields
		cscr_Topic[] topics;
	#endregion

    #region Unity Methods
        // Use this for initialization
        void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
            // Only active children are found, in hierarchy order. GetTopic before Start has no
            // array to read.
            topics = GetComponentsInChildren<cscr_Topic>();
        }

        // Update is called once per frame
        void Update()
        {
        }
    #endregion

    #region Methods
        public cscr_Topic GetTopic(int index)
        {
			// Out-of-range indexes, including a topic's -1 links, return null instead of throwing.
			if (index >= 0 && index < topics.Length)
			{
            	return topics[index];
			}
			else
			{
				return null;
			}
        }
        
    #endregion
}
