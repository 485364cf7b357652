/*
 * Keeps a top-down minimap camera turned with the main camera's yaw. It is shown only while at
 * least one radar is registered in the object cache.
 */
using UnityEngine;

public class cscr_MinimapCamSync : MonoBehaviour 
{
    public GameObject gobj_mainCam;
    protected Transform _transform;
	// Use this for initialization
    void Awake()
    {
        // Awake reads cscr_ObjectCache.Instance through UpdateRadar, so the cache must already
        // exist.
        _transform = transform;
        instance = this;
        UpdateRadar();
    }
    public Vector2 size = new Vector2(180, 180);

    public static cscr_MinimapCamSync instance
    {
        get;
        private set;
    }

	// Update is called once per frame
	void Update () 
    {
        if (cscr_Flags.Paused) return;
        _transform.rotation = Quaternion.identity;
        // Rotation is rebuilt each frame: -270 degrees around x points the camera straight down,
        // and y follows the main camera's heading.
        _transform.Rotate(new Vector3(-270, gobj_mainCam.transform.eulerAngles.y, 0));
	}

    /// <summary>
    /// A null or empty radar list deactivates the camera. When it is active it is pinned to the
    /// top-right corner, so 1920x1080 with the 180x180 size gives a rect starting at (1740, 900).
    /// </summary>
    public void UpdateRadar()
    {
        var radars = cscr_ObjectCache.Instance.roc_radars;

        bool hasRadar = !radars.IsNullOrEmpty();
        gameObject.SetActive(hasRadar);
        if (gameObject.activeInHierarchy)
        {
            var minimapcam = GetComponent<Camera>();
            minimapcam.pixelRect = new Rect(Screen.width - size.x, Screen.height - size.y, size.x, size.y);
        }
    }
}
