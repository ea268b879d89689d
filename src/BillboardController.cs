/*
 * Each frame copies the chosen camera's rotation, or the main camera's if none is set, onto this
 * object.
 */
using UnityEngine;

public class BillboardController : MonoBehaviour
{
	
	public Camera camera;
	
	private Transform cameraTransform;
			
	void Start ()
	{
		if(camera == null)
		{
			cameraTransform = Camera.main.transform;
		}
		else
		{
			cameraTransform = camera.transform;
		}
	}
	
	void Update ()
	{
		transform.rotation = cameraTransform.rotation;
	}
}
