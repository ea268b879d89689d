/*
 * A loading overlay that owns a loading animation child object and shows a message. The animation
 * is started on the first Update after each enable and stopped on disable. The message text is
 * copied onto the mesh every frame.
 */
using UnityEngine;

public class LoadingController : UIDialogViewController {
	private GameObject animObj;
	public GameObject MessageDetail;
	private tk2dTextMesh messageText;
	private string message = string.Empty;
	protected string PrefabPath = "Prefabs/Dialogs/Anim/";

	private bool init = false;

	public string Message { set { message = value; } }

	/// <summary>
	/// Sets a flag instead of starting the animation here, so that Update starts it on the next
	/// frame.
	/// </summary>
	void OnEnable() {
		init = true;
	}

	void OnDisable() {
		AnimationController loadingController = animObj.GetComponent<AnimationController>();
		loadingController.Stop();
	}

	/// <summary>
	/// Loads the LoadingAnim prefab from PrefabPath and parents it at this object's local origin.
	/// OnDisable and Update both depend on animObj existing.
	/// </summary>
	void Awake()
	{
		messageText = MessageDetail.GetComponent<tk2dTextMesh>();
		if (animObj == null) {
			animObj = GameObject.Instantiate(Resources.Load(PrefabPath + "LoadingAnim")) as GameObject;
			animObj.transform.parent = gameObject.transform;
			animObj.transform.localPosition = Vector3.zero;
		}
	}
	
	protected override void Start() {
		base.Start();
	}
	
	protected override void Update()
	{
		if (init) {
			AnimationController loadingController = animObj.GetComponent<AnimationController>();
			loadingController.Play(null, null);
			init = false;
		}

		// Copying every frame makes a Message set at any time show on the next frame.
		messageText.text = message;
		messageText.Commit();
		base.Update();
	}

	protected override void Remove()
	{
	}
}
