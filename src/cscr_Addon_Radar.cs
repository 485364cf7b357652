using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
/// <summary>
/// Visual radar
/// </summary>
public sealed class cscr_Addon_Radar : cscr_Addon {

    /// <summary>
    /// radar line anchor
    /// </summary>
    public Transform trf_radarAnchor;

    /// <summary>
    /// Which layer will the radar ignore
    /// </summary>
    public LayerMask ignore_layer;

    #region Private parameters

    private LineRenderer lr_lineRenderer;
    private Quaternion quat_rotation;

    /// <summary>
    /// The interval is added rather than reset in Scan timing, so leftover time carries over. There
    /// is at most one scan per frame.
    /// </summary>
    private float flt_timeToNextScan = 0;

    GameObject levelBorderNorth;
    GameObject levelBorderSouth;
    GameObject levelBorderEast;
    GameObject levelBorderWest;

    #endregion


    #region Public parameters

    /// <summary>
    /// Whether to draw the radar
    /// </summary>
    public bool drawLine = true;

    /// <summary>
    /// Rotation speed of the radar in degrees per second.
    /// </summary>
    public float flt_rotateSpeed = 1;
    /// <summary>
    /// Total angle of the radar
    /// </summary>
    public float flt_angle = 45;

    /// <summary>
    /// Angle between two steps
    /// </summary>
    public float flt_stepWidth = 1;

    /// <summary>
    /// Scan frequency, a scan runs every 0.1 / flt_updateFrequency seconds
    /// </summary>
    public float flt_updateFrequency = 10;

    #endregion


    protected override void Awake()
    {
        base.Awake();
        if (!trf_radarAnchor)
        {
            Debug.LogError("radarAnchor not defined for: " + name, gameObject);
            enabled = false;
            return;
        }

        //State the starting values
        lr_lineRenderer = _transform.GetComponent<LineRenderer>();
        lr_lineRenderer.SetVertexCount (0);
        // The sweep starts turned 90 degrees about Y.
        quat_rotation = Quaternion.AngleAxis(90, Vector3.up);

        Vector3 cornerNe = cscr_Util.BuoyNE.transform.position;
        Vector3 cornerNw = cscr_Util.BuoyNW.transform.position;
        Vector3 cornerSe = cscr_Util.BuoySE.transform.position;
        Vector3 cornerSw = cscr_Util.BuoySW.transform.position;

        // Sums absolute coordinates, so the corners must lie on opposite sides of the origin. For
        // example, NE z=100 and SE z=-100 give a height of 200.
        float levelHeight = Mathf.Abs(cornerNe.z) + Mathf.Abs(cornerSe.z);
        float levelWidth = Mathf.Abs(cornerNe.x) + Mathf.Abs(cornerNw.x);

        //Draw level border
        levelBorderNorth = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // With the collider gone, radar rays and other physics pass through the border cubes.
        Destroy(levelBorderNorth.GetComponent<Collider>());
        levelBorderNorth.name = "RadarNorth";
        levelBorderNorth.layer = 11;
        levelBorderNorth.GetComponent<Renderer>().material.color = Color.black;
        Transform tr = levelBorderNorth.transform;
        tr.position = (cornerNe + cornerNw) / 2;
        // Each border is 2 units thick and 1 unit high, spanning the full level width.
        tr.localScale = new Vector3(levelWidth, 1, 2);


        levelBorderSouth = GameObject.CreatePrimitive(PrimitiveType.Cube);
        Destroy(levelBorderSouth.GetComponent<Collider>());
        levelBorderSouth.name = "RadarSouth";
        levelBorderSouth.layer = 11;
        levelBorderSouth.GetComponent<Renderer>().material.color = Color.black;
        tr = levelBorderSouth.transform;
        tr.position = (cornerSe + cornerSw) / 2;
        tr.localScale = new Vector3(levelWidth, 1, 2);


        levelBorderEast = GameObject.CreatePrimitive(PrimitiveType.Cube);
        Destroy(levelBorderEast.GetComponent<Collider>());
        levelBorderEast.name = "RadarEast";
        levelBorderEast.layer = 11;
        levelBorderEast.GetComponent<Renderer>().material.color = Color.black;
        tr = levelBorderEast.transform;
        tr.position = (cornerNe + cornerSe) / 2;
        tr.localScale = new Vector3(2, 1, levelHeight);


        levelBorderWest = GameObject.CreatePrimitive(PrimitiveType.Cube);
        Destroy(levelBorderWest.GetComponent<Collider>());
        levelBorderWest.name = "RadarWest";
        levelBorderWest.layer = 11;
        levelBorderWest.GetComponent<Renderer>().material.color = Color.black;
        tr = levelBorderWest.transform;
        tr.position = (cornerNw + cornerSw) / 2;
        tr.localScale = new Vector3(2, 1, levelHeight);




        cscr_ObjectCache.Instance.RegisterRadar(this);

        // Always turned on here, whatever the inspector says.
        drawLine = true;
    }

    private void OnDestroy()
    {
        cscr_ObjectCache.Instance.UnregisterRadar(this);
        // The level border cubes are scene objects of their own, so they go with the radar.
        Destroy(levelBorderNorth);
        Destroy(levelBorderSouth);
        Destroy(levelBorderEast);
        Destroy(levelBorderWest);
    }

    protected override void Update () {
        // Pausing freezes both the scan timer and the sweep rotation.
        if(cscr_Flags.Paused) return;
        base.Update();

        //Properly update the display
        lr_lineRenderer.enabled = drawLine;
        if (drawLine)
        {
            flt_timeToNextScan -= Time.deltaTime;
            if(flt_timeToNextScan <= 0)
            {
                flt_timeToNextScan += 0.1f / flt_updateFrequency;
                Scan();
            }
        }

        // The rotation keeps building up while drawLine is false, so the sweep keeps turning while
        // hidden.
        quat_rotation *= Quaternion.AngleAxis(flt_rotateSpeed * Time.deltaTime, Vector3.up);	//defining the rotation variables
    }

    protected override void DoUpgrade(cscr_Equipment upgradeTo)
    {
        base.DoUpgrade(upgradeTo);
        cscr_Addon_Radar addon = upgradeTo as cscr_Addon_Radar;
        if (!addon)
            return;

        trf_radarAnchor = addon.trf_radarAnchor;
        flt_rotateSpeed = addon.flt_rotateSpeed;
        flt_angle = addon.flt_angle;
        flt_stepWidth = addon.flt_stepWidth;
        flt_updateFrequency = addon.flt_updateFrequency;
        ignore_layer = addon.ignore_layer;
    }

    #region Private Functions

    void Scan()
    {
        //initializing the variables to raycast points
        Vector3[] raycasthitPosArr = new Vector3[Mathf.CeilToInt(flt_angle / flt_stepWidth)];
        for (int _i = 0; _i < raycasthitPosArr.Length; _i++)
        {
            //base or origin angle
            Vector3 rayDir = quat_rotation * 
                (Quaternion.AngleAxis(flt_stepWidth * _i + _transform.localRotation.eulerAngles.y, Vector3.up) * Vector3.forward);

            RaycastHit hit;	//init raycast hit
            //shoot a straight ray from radar point to raydirection with a maxDistance parameter
            if (Physics.Raycast (trf_radarAnchor.position, rayDir, out hit, flt_maxRange, ~((int)ignore_layer)))
            {
                //if a raypoint was found, set the vertex accordingly
                raycasthitPosArr[_i] = hit.point;	//save the raycasthit point
            }
            else
            {
                //if not is found, set the point at max range in the direction chosen
                raycasthitPosArr[_i] = rayDir * flt_maxRange + trf_radarAnchor.position;
            }
        }

        if (raycasthitPosArr.Length > 0)
        {
            // There are two extra vertices at the anchor, so the outline reads anchor, hits,
            // anchor. For example, 45 rays give 47 vertices.
            lr_lineRenderer.SetVertexCount (raycasthitPosArr.Length + 2);
            for(int _i = 0; _i < raycasthitPosArr.Length; _i++)
            {
                lr_lineRenderer.SetPosition (_i + 1, raycasthitPosArr[_i]);
            }
            lr_lineRenderer.SetPosition (0, trf_radarAnchor.position);
            lr_lineRenderer.SetPosition (raycasthitPosArr.Length + 1, trf_radarAnchor.position);
            lr_lineRenderer.enabled = true;
        }
        else
        {
            // There are no rays when flt_angle is zero or negative, so nothing is drawn.
            lr_lineRenderer.enabled = false;
        }

    }
    #endregion

    


}
