/*
 * Gives its object a marker on the radar layer, built once in Awake as a child. The marker is
 * either a flat plane sized from the cscr_GridObject grid or a sphere of a set size. It gets the
 * chosen color and a self-illuminated transparent shader, with no shadows and no collider.
 * OnEnable and OnDisable then switch the marker along with this component.
 */
using UnityEngine;

public class cscr_RadarObject : MonoBehaviour {
    
    /// <summary>
    /// Read only in Awake, so it must be set before the object wakes; grid mode needs a
    /// cscr_GridObject on the same object.
    /// </summary>
    public bool useGridObject = false;
    public GameObject radarmodel {
        get; private set;
    }
    public Color color = Color.yellow;
    
    private const float scaler = 0.33f;

    public float size = 50f;
    
    void Awake(){
        Vector3 scale = Vector3.one;
        // create radar object
        if(useGridObject)
        {
            radarmodel = GameObject.CreatePrimitive(PrimitiveType.Plane);
            radarmodel.transform.parent = transform;
            // The built-in plane is 10 units across, so each grid unit adds 0.5 to the scale; a 4
            // by 6 grid gives scale (2, 1, 3), a plane 20 by 30 units.
            scale = new Vector3(GetComponent<cscr_GridObject>().flt_gridX*5*0.1f, 1, GetComponent<cscr_GridObject>().flt_gridY*5*0.1f);
            radarmodel.transform.localScale = scale;
            // A plane longer along z is turned 90 degrees about y, and the local scale vector is
            // swapped so that x holds the longer side, which the texture tiling below uses.
            if(scale.z > scale.x){
                float tempx = scale.x;
                radarmodel.transform.rotation = Quaternion.Euler(0f, 90, 0f);
                radarmodel.transform.localScale = radarmodel.transform.rotation * scale;
                scale.x = scale.z;
                scale.z = tempx;
            }
        }
        else
        {
            radarmodel = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            radarmodel.transform.parent = transform;
            radarmodel.transform.localScale = new Vector3(size, size, size);
        }
        // paint it and destroy the collider
        radarmodel.GetComponent<Renderer>().material.color = color;
        radarmodel.GetComponent<Renderer>().material.shader = Shader.Find("Self-Illumin/Transparent");
        radarmodel.GetComponent<Renderer>().receiveShadows = false;
        radarmodel.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        Destroy(radarmodel.GetComponent<Collider>());
        
        // set layer to be drawn in top right radar instead of main game window
        radarmodel.layer = 11;
        
        // The primitive is created at the world origin and parenting keeps that world position, so
        // zeroing the local position centres the marker on its owner.
        radarmodel.transform.localPosition = Vector3.zero;
        
        if(useGridObject)
        {
            Texture2D dangerTexture = Resources.Load("Danger") as Texture2D;
            Texture2D dangerMask = Resources.Load("Mask") as Texture2D;
            // The loaded texture replaces the self-illuminated shader only if it loads; otherwise
            // the plain coloured plane stays.
            if(dangerTexture != null)
            {
                radarmodel.GetComponent<Renderer>().material.shader = Shader.Find("Unlit/Transparent-UntiledAlpha");
                radarmodel.GetComponent<Renderer>().material.mainTexture = dangerTexture;
                radarmodel.GetComponent<Renderer>().material.SetTexture("_AlphaTex",dangerMask);
                radarmodel.GetComponent<Renderer>().material.mainTextureScale = new Vector2(scale.x*scaler, scale.z*scaler);
            }
        }
    }
    
    void OnEnable() {
        // turn the HUD stuff on when the game object is enabled
        if(radarmodel)
            radarmodel.SetActive(true);
    }
    
    void OnDisable() {
        // turn the HUD stuff off when the game object is disabled
        if (radarmodel)
            radarmodel.SetActive(false);
    }
    
}
