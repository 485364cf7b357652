/*
 * Flies a child camera named "Main Camera" with the movement and rotation input axes while
 * switchControlls is true. During that time it turns off the cscr_InputManager on this object and
 * the shared cscr_CameraContainer, and it turns them back on otherwise.
 */
using UnityEngine;

public class CinematicCameraMovement : MonoBehaviour
{
	public static bool cinameticCamera;

	private Transform cam;


	public float speed = 2f;
	public float rotateSpeed = 2f;
	
	private bool switchControlls = false;

	float xRotation = 0f;
	float yRotation = 0f;

	void Start()
	{
			// The loop stops at the first direct child named "Main Camera". A non-matching child
			// seen before it only resets cam to null, so cam stays null only when no child
			// matches.
			foreach (Transform child in (transform))
			{
				if(child.name == "Main Camera")
				{
				cam = child;
				break;
				}
				else{
				cam = null;
				}
			}
		}

	void Update()
	{
		if (switchControlls == true)
		{
			float x = Input.GetAxis("Horizontal");
			float z = Input.GetAxis("Vertical");
			cam.transform.Translate(new Vector3(x * speed, 0, z * speed));

			float rX = Input.GetAxis("RotateVertical");
			float rY = Input.GetAxis("RotateHorizontal");

			xRotation = xRotation + rX * rotateSpeed;
			yRotation = yRotation + rY * rotateSpeed;

			Quaternion desiredRotation = Quaternion.Euler(xRotation, yRotation, 0);
			// Using Time.deltaTime as the Slerp fraction eases the camera toward the accumulated
			// angles instead of snapping to them.
			cam.transform.rotation = Quaternion.Slerp(cam.transform.rotation, desiredRotation, Time.deltaTime);

			gameObject.GetComponent<cscr_InputManager>().enabled = false;
			cscr_CameraContainer.MainCameraContainer.enabled = false;
		}
		else{
			gameObject.GetComponent<cscr_InputManager>().enabled = true;
			cscr_CameraContainer.MainCameraContainer.enabled = true;
		}
	}
}
