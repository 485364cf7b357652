using UnityEngine;

/// <summary>
/// Persists across scene loads and, after each load of level 0 or 21 to 24, places a copy of
/// invisibleObject in front of every camera.
/// </summary>
public class cs_WorkAround : MonoBehaviour {
	#region Fields
		[SerializeField] private GameObject invisibleObject;

	    // set to true when game overlaps directx-content
	    public bool OSXTransparentCube = true;
	    public float OSXTransparentCubeDistance = 1.0f;
	#endregion
		
		public void Awake() {
			// Keeping this object alive is what lets OnLevelWasLoaded run for every later level.
			DontDestroyOnLoad(gameObject);
		}
		
		// Use this for initialization
		void Start () {
		}

        // called after scene was loaded
        void OnLevelWasLoaded(int level)
        {
            if (invisibleObject != null)
            {
                if (OSXTransparentCube)
                {
                    // && binds tighter than ||, so levels 1 to 20 and 25 upward return here.
                    if (level >= 1 && level <= 20 || level >= 25) { return; }
                    else
                    {
                        Camera[] cams = GameObject.FindObjectsOfType<Camera>();
                        // instantiate a cube directly in front of all scene-cameras
                        foreach (Camera cam in cams)
                        {
                            // One copy per camera, OSXTransparentCubeDistance units along its
                            // forward axis, with the camera's rotation.
                            Instantiate(invisibleObject, cam.transform.position + cam.transform.forward * OSXTransparentCubeDistance, cam.transform.rotation);
                        }
                    }
                }
            }
        }
			
		// Update is called once per frame
		void Update () {
		}
	
		void OnPreRender()    {
		}

		void OnPostRender()    {
		}
}
