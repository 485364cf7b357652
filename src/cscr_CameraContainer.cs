/*
 * Drives an orbit-style rig. This transform moves over the ground plane and turns about Y, while
 * the child camera slides between LocalTopPosition and LocalBotPosition by ZoomLevel and looks
 * back at the rig. Awake publishes the instance as MainCameraContainer. Each Update can chase a
 * target and then eases ZoomLevel toward a level taken either from the target's height or from
 * zoomLevelOffset. The Edit methods apply input only when the matching can* flag allows it.
 */
using System;
using UnityEngine;

public class cscr_CameraContainer : MonoBehaviour
{
	public Camera camera;
    [SerializeField]
    private Renderer bounds;
	
	private static cscr_CameraContainer _cameracontainer;

	public Vector3 LocalTopPosition = Vector3.up * 5;
	public Vector3 LocalBotPosition = Vector3.up * 1;
	
	public float rotationSensitivity = 1;
	public float zoomSensitivity = 1;
	public float moveSensitivity = 1;

	private float heightDependantMoveSpeed;
	
	[SerializeField] [HideInInspector] private float rotation;
	private bool canMove = true, canRotate = true, canZoom = true;
	
	[SerializeField] [HideInInspector] private float zoomLevel = 1;
    private float zoomLevelOffset = 0;
    private Transform target = null;
    private bool autoFollow = false, autozoom = false;

    public void SetTarget(Transform value, bool StartFocusNow)
    {
        target              = value;
        FocusCurrentTarget(StartFocusNow);
    }

    /// <summary>
    /// When true, the offset is cleared so zoom follows the target entirely. When false, the
    /// current zoom is kept as the level to hold.
    /// </summary>
    public void FocusCurrentTarget(bool value = true)
    {
        autoFollow          = value;
        autozoom            = value;

        if (value)
        {
            zoomLevelOffset = 0;
        }
        else
        {
            zoomLevelOffset = ZoomLevel;
        }
    }

	public bool AllowAllInput
	{
		get
		{
			return canZoom && canMove && canRotate;
		}
		
		set
		{
			canMove = canRotate = canZoom = value;
		}
	}

    Vector3 TargetPosition
    {
        get
        {
            return new Vector3(target.position.x, 0, target.position.z);
        }
    }
	
	public Vector3 tl_corner { get; private set; }
	public Vector3 bl_corner { get; private set; }
	public Vector3 tr_corner { get; private set; }
	public Vector3 br_corner { get; private set; }

    public Bounds Bounds
    {
        get
        {
            // The box is centred at the world origin with the renderer's size, whatever the
            // renderer's own position.
            return new Bounds(Vector3.zero, bounds.bounds.extents * 2);
        }
    }

	public float ZoomLevel
	{
		get
		{
			return zoomLevel;
		}
		
		set
		{
			zoomLevel = Mathf.Clamp01(value);
            UpdateCameraPosition();
		}
	}
	
	public float Rotation
	{
		get
		{
			return rotation;
		}
		
		set
		{
			// Rotation wraps within 0..1 and maps to rotation*359 degrees. For example, 1.02
			// becomes 0 rather than 0.02, and -0.01 becomes 0.999.
			if (value >= 1)
			{
				rotation = 0;
			}
			else if (value < 0)
			{
				rotation = 0.999f;
			}
			else
			{
				rotation = value;
			}
			transform.rotation = Quaternion.Euler(0, rotation * 359, 0);
			UpdateFrustum();
		}
	}

    public static cscr_CameraContainer MainCameraContainer
    {
        get
        {
            return _cameracontainer;
        }
    }
	
	private void Awake()
	{
		_cameracontainer = this;
	}
	
	private void Start()
	{
		UpdateCameraPosition();
	}
	
	private void Update()
	{
        if (autoFollow && (target != null) && (Time.deltaTime > 0))
        {
            // The chase speed is 1.5 times the distance per second, kept between 15 and 150 units
            // per second. For example, a target 20 units away is approached at 30 units per
            // second.
            transform.position = Vector3.MoveTowards(
														transform.position,
														TargetPosition,
														Mathf.Clamp(	
																	Vector3.Distance(transform.position,TargetPosition) *1.5f *Time.deltaTime,
																	15*Time.deltaTime,
																	150*Time.deltaTime)
														);
            UpdateFrustum();
        }    

        float targetLevel = 0;
        if (autozoom && (target != null))
        {
            Vector3 newPos = transform.TransformPoint(target.position);
            newPos.y *= 2;
            // For example, with a bottom y of 1, a top y of 5 and a doubled height of 3, the
            // fraction is (3-1)/4 = 0.5, so the level is 1-0.5 = 0.5 plus the offset, which lies
            // in -1..0 here.
            targetLevel = Mathf.Clamp01(1 - Mathf.Clamp01((newPos.y - LocalBotPosition.y) / (LocalTopPosition.y - LocalBotPosition.y)) + zoomLevelOffset);
        }
        else
        {
            // When the target is gone, autozoom switches off and the present zoom becomes the
            // level to hold.
            if (autozoom)
            {
                autozoom = false;
                zoomLevelOffset = ZoomLevel;
            }
            targetLevel = zoomLevelOffset;
        }

		ZoomLevel = Mathf.MoveTowards(ZoomLevel, targetLevel, zoomSensitivity * Time.deltaTime);

        //also affect moveSpeed
        moveSensitivity = 2.5f - zoomLevel;
	}
	
	public void EditRotation(float value)
	{
		if (canRotate)
		{
			Rotation += value * rotationSensitivity;
		}
		else
		{
			Debug.Log("can't rotate :(");
		}
	}
	
	public void EditZoomLevel(float value)
	{
		if (canZoom)
		{
            if (autozoom && (target != null))
            {
                // While following a target the offset is a reduction in -1..0. Otherwise it is the
                // absolute level in 0..1.
                zoomLevelOffset = Mathf.Clamp(zoomLevelOffset + (value*zoomSensitivity), -1, 0);
            }
            else
            {
                zoomLevelOffset = Mathf.Clamp(zoomLevelOffset + (value*zoomSensitivity), 0, 1);
            }
		}
		else
		{
			Debug.Log("can't zoom :(");
		}
	}
	
	public void EditPosition(Vector3 value)
	{
		if (canMove)
		{
			// The step is scaled by 15, by the zoom- and FOV-based speed and by moveSensitivity. A
			// step that would leave Bounds is dropped entirely, and an accepted manual move ends
			// following.
			value *= 15;
			value *= heightDependantMoveSpeed;

            value *= moveSensitivity;

			if (Bounds.Contains(transform.position + value))
			{
				transform.position += value;
				UpdateFrustum();

                if (autozoom)
                {
                    zoomLevelOffset = ZoomLevel;
                }
                autoFollow = false;
                autozoom = false;
			}
		}
		else
		{
			Debug.Log("can't move :(");
		}
	}
	
	private void UpdateCameraPosition()
	{
		camera.transform.localPosition = Vector3.Lerp(LocalTopPosition, LocalBotPosition, ZoomLevel);
		
		UpdateCameraRotation();
		// For example, at zoom 0 with a 60° field of view this is 2*2*tan(30°), about 2.31.
		heightDependantMoveSpeed = 2 * (2 - ZoomLevel) * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
	}
	
	private void UpdateCameraRotation()
	{
		camera.transform.LookAt(transform);
		UpdateFrustum();
	}
	

	private void UpdateFrustum()
	{
	}
}
