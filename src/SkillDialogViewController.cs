/*
 * Modal dialog for one skill. Show fills in the skill's name and comment from MasterManager,
 * stores the yes, no and cancel callbacks, picks the yes-button sprite from the skill's state, and
 * fades the dialog in. Update turns a tap on the yes or no collider into a coroutine that runs the
 * matching callback and calls Hide, which fades out and deactivates the object. buttonDown is set
 * on a press and cleared only when the fade-out ends, so further taps are ignored until then.
 * Tutorial steps hook into Show and the button handlers.
 */
using UnityEngine;
using System;
using System.Collections;

public class SkillDialogViewController : UITouchController
{
	public GameObject titleObject;
	private UIShadowTextController title;
	public GameObject commentObject;
	private tk2dTextMesh comment;
	private tk2dTextMesh[] textMeshs;
	private tk2dBaseSprite[] sprites;

	public GameObject yesButton;
	private tk2dBaseSprite yesButtonSprite;
	public GameObject noButton;
	public	Camera viewCamera;
	private BoxCollider yesCollider;
	private BoxCollider noCollider;

	private bool isWaiting;
	private bool skillReady;

	private	bool	isShowAnimation;
	private bool	isHideAnimation;
	private float	animationTimer;
	private float	animationTime = 0.3f;

	private System.Action onYes;
	private System.Action onNo;
	private System.Action onCancel;

	private readonly string TAG = "SkillDialogViewController";

	// Use this for initialization
	void Awake ()
	{
		title = titleObject.GetComponent<UIShadowTextController>();
		comment = commentObject.GetComponent<tk2dTextMesh>();
		textMeshs = gameObject.GetComponentsInChildren<tk2dTextMesh>();
		sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>();

		yesCollider = yesButton.GetComponent<BoxCollider>();
		noCollider = noButton.GetComponent<BoxCollider>();
		yesButtonSprite = yesButton.GetComponent<tk2dBaseSprite>();
		
	}
	
	// Use this for initialization
	void Start ()
	{
		// Without an assigned camera, the nearest ancestor that has a camera is used, and
		// Camera.main is the fallback.
		if(viewCamera == null)
		{
			Transform	par = transform;
			while(par != null && par.camera == null)	par = par.parent;

			if(par != null && par.camera != null)
			{
				viewCamera = par.camera;
			}
			if(viewCamera == null)
			{
				viewCamera = Camera.main;
			}
		}
	}



	private IEnumerator coHandleYesButtonPress()
	{
		// In the SkillReady2 tutorial step, the arrow that Show's tutorial callback placed on the
		// yes button is removed once yes is pressed.
		if(GameManager.Instance.IsPlayTutorial && GamePlayManager.Instance.Tutorial == GamePlayManager.TutorialState.SkillReady2)
		{
			GameManager.Instance.DestroyTutorialArrow();
		}
		buttonDown = true;

		onYes();
		Hide();

		yield return 0;
	}

	private IEnumerator coHandleNoButtonPress()
	{
		// During the SkillReady2 tutorial step the no button does nothing, so yes is the only way
		// forward.
		if(GameManager.Instance.IsPlayTutorial && GamePlayManager.Instance.Tutorial == GamePlayManager.TutorialState.SkillReady2)
		{
			yield break;
		}
		buttonDown = true;
		
		onNo();
		Hide();
		
		yield return 0;
	}

	private IEnumerator coHandleCancelButtonPress()
	{
		buttonDown = true;
		onCancel();
		Hide();

		yield return 0;
	}

	// Update is called once per frame
	void Update ()
	{
		if (IsTouchOK() && !buttonDown && Input.GetMouseButtonDown(0))
		{
			// Taps are skipped when the camera's culling mask does not include the dialog's layer.
			if(((1 << gameObject.layer) & viewCamera.cullingMask) == 0)	return;

			Ray ray = viewCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			
			// What the yes button fires depends on Show's flags: waiting gives onYes, ready gives
			// onCancel, and with neither flag set the yes button does nothing.
			if(isWaiting)
			{
				if (yesCollider.Raycast(ray, out hit, 100000000f))
				{
					// The press counts only if Physics.Raycast finds nothing up to just short of
					// the button, so any collider in front of it takes the tap instead.
					if(!Physics.Raycast(ray, hit.distance-0.01f)) {
						StartCoroutine(coHandleYesButtonPress());
					}
				}
			}else if(skillReady)
			{
				if (yesCollider.Raycast(ray, out hit, 100000000f))
				{
					if(!Physics.Raycast(ray, hit.distance-0.01f)) {
						StartCoroutine(coHandleCancelButtonPress());
					}
				}
			}

			// The no button is tested on every tap, whatever the state.
			if (noCollider.Raycast(ray, out hit, 100000000f))
			{
				if(!Physics.Raycast(ray, hit.distance-0.01f)) {
					StartCoroutine(coHandleNoButtonPress());
				}
			}
		}



		float	deltaTime = Time.deltaTime;
		
		ShowAnimation(deltaTime);
		HideAnimation(deltaTime);
	}

	private void ShowAnimation(float deltaTime)
	{
		if(!isShowAnimation)	return;
		
		animationTimer += deltaTime;
		if(animationTimer < animationTime)
		{
			//	表示アニメーション(α)
			float	factor = Mathf.Sin(Mathf.PI * 0.5f * animationTimer / animationTime);
			float	alpha = Mathf.Lerp(0f, 1f, factor);

			SetAlpha(alpha);
		}else
		{
			SetAlpha(1f);

			isShowAnimation = false;
		}
	}

	private void HideAnimation(float deltaTime)
	{
		if(!isHideAnimation)	return;
		
		animationTimer += deltaTime;
		if(animationTimer < animationTime)
		{
			//	非表示アニメーション(α)
			float	factor = Mathf.Sin(Mathf.PI * 0.5f * animationTimer / animationTime);
			float	alpha = Mathf.Lerp(1f, 0f, factor);
			
			SetAlpha(alpha);
		}else
		{
			SetAlpha(0f);
			
			isHideAnimation = false;
			buttonDown = false;
			gameObject.SetActive(false);
		}
	}

	private void SetAlpha(float alpha)
	{
		foreach(var obj in sprites)
		{
			Color	c = obj.color;
			obj.color = new Color(c.r, c.g, c.b, alpha);
		}
		foreach(var obj in textMeshs)
		{
			Color	c = obj.color;
			obj.color = new Color(c.r, c.g, c.b, alpha);

			// Commit rebuilds the tk2d text mesh so that the new color is shown.
			obj.Commit();
		}

	}

	public void Show(int skill, bool SkillWaiting, bool SkillReady, Action yes, Action no, Action cancel)
	{
		gameObject.SetActive(true);
		
		isWaiting = SkillWaiting;
		skillReady = SkillReady;

		if (isWaiting)
		{
			// Waiting uses button_01, ready uses button_04, and any other state uses button_02.
			// This follows the same order of precedence as the tap handling in Update.
			yesButtonSprite.spriteId = yesButtonSprite.GetSpriteIdByName("button_01");
		}
		else if(skillReady)
		{
			yesButtonSprite.spriteId = yesButtonSprite.GetSpriteIdByName("button_04");
		}else
		{
			yesButtonSprite.spriteId = yesButtonSprite.GetSpriteIdByName("button_02");
		}
		
		onYes = yes;
		onNo = no;
		onCancel = cancel;
		
		var model = MasterManager.Instance.GetSkill(skill);
		title.Text = model.name;
		SetComment(model.comment);

		// Alpha starts at 0 so that ShowAnimation fades in from fully transparent.
		SetAlpha(0f);

		// In the SkillReady tutorial step, with the skill waiting, a tutorial dialog appears. Its
		// callback moves the tutorial to SkillReady2 and points an arrow at the yes button.
		if(GameManager.Instance.IsPlayTutorial && GamePlayManager.Instance.Tutorial == GamePlayManager.TutorialState.SkillReady && isWaiting)
		{
			GameManager.Instance.DestroyTutorialArrow();
			DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_2_1_3, GameUtility.TutorialPosition.GameLower, () => {
				GamePlayManager.Instance.Tutorial = GamePlayManager.TutorialState.SkillReady2;
				GameManager.Instance.CreateTutorialArrow(GameUtility.Dir.Top, yesButton.transform, new Vector3(-25f, 0f, -1f), false);
			}, false);
		}
		
		animationTimer = 0f;
		isShowAnimation = true;
	}
	
	private void SetComment(string msg)
	{
		comment.text = msg;
		comment.Commit();
	}

	public void Hide()
	{
		// Show and Hide share animationTimer, and each resets it.
		animationTimer = 0f;
		isHideAnimation = true;
	}
}
