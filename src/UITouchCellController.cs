using UnityEngine;
using System.Collections;

public class UITouchCellController : UITouchController
{
    static string TAG = "UITouchController";

    public string	selectMessage		= string.Empty;
    public string	longSelectMessage	= string.Empty;
    private float	longSelectTime		= 0.3f;
	public Camera	viewCamera;
	private	BoxCollider	cellCollider;
	public GameObject	targetObject;
	private	float		startTime;
	public System.Func<Vector2, bool>	IsEnableSelect;

	private	void OnEnable()
	{
		buttonDown = false;
	}

	private	void Start()
	{
		if (viewCamera == null) {
			Transform objTransform;
			// Walks up the parents to the first object with a camera. If none is found, it falls
			// back to tk2dCamera, then tk2dCustomCamera, then Camera.main.
			for (objTransform=transform; objTransform && objTransform.camera==null; objTransform=objTransform.parent) ;
			if (objTransform && objTransform.camera!=null) {
				viewCamera = objTransform.camera;
			}
            if (viewCamera == null && tk2dCamera.inst)
				viewCamera = tk2dCamera.inst.mainCamera;
            if (viewCamera == null && tk2dCustomCamera.inst)
				viewCamera = tk2dCustomCamera.inst.mainCamera;
            if (viewCamera == null)
				viewCamera = Camera.main;
		}

		cellCollider = gameObject.GetComponentInChildren<BoxCollider>();
	}

	private	IEnumerator	coHandleButtonPress()
	{
		buttonDown = true;
		bool buttonPressed = true;

		startTime = Time.time;
		while (Input.GetMouseButton(0)) {
			Ray	ray = viewCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit	hitInfo;
			bool	colliderHit = cellCollider.Raycast(ray, out hitInfo, 1e8f);

			// Leaving the collider cancels the press until the button is released.
			if (buttonPressed && colliderHit==false)
				buttonPressed = false;

			if (buttonPressed && Time.time-startTime>longSelectTime) {
				if (targetObject!=null && longSelectMessage.Length>0) {
					PlayTypeSE();
					targetObject.SendMessage(longSelectMessage, gameObject);
				}
				buttonPressed = false;
			}

			yield return 0;
		}

		// A release sends selectMessage only if the press was not cancelled or already used for a
		// long press.
		if (buttonPressed && targetObject!=null && selectMessage.Length>0) {
			PlayTypeSE();
			targetObject.SendMessage(selectMessage, gameObject);
		}
		buttonDown = false;
	}

	private	void Update()
	{
		if (false==IsTouchOK()) return;

		if (buttonDown==false && Input.GetMouseButtonDown(0)) {
			// layer check
			if (((1<<gameObject.layer) & viewCamera.cullingMask)==0) {
				return;
			}
			// additional enable function
			if (IsEnableSelect!=null && IsEnableSelect(Input.mousePosition)==false) {
				return;
			}

			Ray	ray		= viewCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hitInfo;
			if (cellCollider.Raycast(ray, out hitInfo, 1e8f) && !Physics.Raycast(ray, hitInfo.distance-0.01f)) {
				StartCoroutine( coHandleButtonPress() );
			}
		}
	}
}
