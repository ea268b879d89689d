/*
 * A Unity card view that draws one game unit from a GameUnitModel: the face icon, the skill
 * counter or "go" marker, the skill-ready blink, the leader-skill badge, the dead tint and a
 * shake. Awake caches components, and Build then binds the model and callbacks. Show or Continue
 * reset the visuals through Initialize. Each frame, Update raycasts touches into a press coroutine
 * that fires the skill callback, polls the leader badge, advances every timer-driven animation and
 * copies skill points and death from the model. Stop and StopToPlay gate the wait and ready
 * effects, and Hide fades the card out after a delay.
 */
using System;
using System.Collections;
using UnityEngine;
using static GameUtility;
public class UnitViewController : UITouchController
{
	public enum UnitViewState
	{
		Normal,
		Selected,
		Dead
	}
	
	private readonly string TAG = "UnitViewController";
	private int viewIndex;
	public int ViewIndex{ get{ return viewIndex; } }
	public GameObject		Anchor;
	
	public GameObject unitIcon;
	private tk2dCustomSprite unitSprite;
	
	public GameObject SkillTextObj;
	private tk2dTextMesh skillText;
	
	public GameObject LeaderSkillObj;
	public GameObject LeaderSkillIcon;
	private tk2dSprite leaderSkillIconSprite;
	public GameObject LeaderSkillMask;
	private tk2dSprite leaderSkillMaskSprite;
	private tk2dSprite[] leaderSkillSprites;
	
	public GameObject maskIcon;
	private tk2dSlicedSprite maskSprite;
	
	public GameObject skillReadyIcon;
	private tk2dCustomSprite skillReadySprite;
		
	public GameObject goText;
	private tk2dSprite goTextSprite;
	
	public GameObject SkillFrame;
	
	/// <summary>
	/// Filled once in Awake without inactive children, so objects that are inactive at that moment
	/// are never faded by SetAlpha.
	/// </summary>
	private tk2dBaseSprite[] sprites;
	private tk2dTextMesh[] texts;
	
	private GameUnitModel model;
	private int skillPoint;
	private float showAnimationTime = 0.3f;
	private Vector3 defaultPosition = Vector3.zero;
	private float hideAnimationTime = 0.3f;
	private float deadAnimationTime = 0.3f;
	private float leaderSkillAnimationTime = 0.3f;
	/// <summary>
	/// Dims the face to 30% grey and keeps it opaque.
	/// </summary>
	private Color deadColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
	private readonly float shakeAnimationTime = 0.2f;
	/// <summary>
	/// Number of vertical bounces in one shake, with each bounce lower than the one before.
	/// </summary>
	private readonly int maxShakeCount = 2;
	
	public int Uid{ get{ return model.Uid; }} 
	public int Id{ get{ return model.Id; } }
	public int Cost{ get{ return model.Cost; } }
	public int Skill{ get{ return model.Skill; } }
	public int Status{ get{ return model.Status; } }
	GameUtility.UnitStand Stand{ get{ return model.Stand; } }
	
	public int SkillPoint
	{
		get{ return skillPoint; }
		// Runs only when the value changes and clamps negatives to 0. A positive value shows the
		// number and hides the go marker, and zero does the reverse. For example, setting -3 while
		// the counter shows 2 stores 0 and shows the go marker.
		set
		{
			if(skillPoint != value)
			{
				skillPoint = value;
				
				if(skillPoint < 0)
					skillPoint = 0;
				
				if(skillPoint > 0)
				{
					if(!SkillTextObj.activeSelf)
						SkillTextObj.SetActive(true);
					if(goText.activeSelf)
						goText.SetActive(false);
					
					skillText.text = skillPoint.ToString();
					skillText.Commit();
				}
				else
				{
					if(SkillTextObj.activeSelf)
						SkillTextObj.SetActive(false);
					if(!goText.activeSelf)
						goText.SetActive(true);
				}
			}
		}
	}
	
	public int SkillReady{ get{ return model.SkillReady; } }
	public int SkillTurn{ get{ return model.SkillTurn; } }
	/// <summary>
	/// True when the unit has a skill, the counter has reached zero and the model is not yet ready;
	/// this drives the pulsing mask.
	/// </summary>
	public bool SkillWaiting{ get{ return Skill != 0 && skillPoint == 0 && SkillReady == 0; } }
	
	private UnitViewState state;
	public UnitViewState State{ get{ return state; } }
	
	private float skillReadyTopBlinkTime;
	/// <summary>
	/// Set from outside and used directly as vertex colour values in SkillReadyAnimation, the top
	/// pair for this one and the bottom pair for the next.
	/// </summary>
	public float SkillReadyTopBlinkTime
	{
		set{ skillReadyTopBlinkTime = value;}
	}
	
	private float skillReadyBottomBlinkTime;
	public float SkillReadyBottomBlinkTime
	{
		set{ skillReadyBottomBlinkTime = value;}
	}
					                     
	/// <summary>
	/// Needs Awake to have run first. The clip rect's y comes from BfY in hundredths, so BfY 25
	/// gives 0.25. Units with a skill start their counter at SkillTurn through the setter, which
	/// toggles the text and the go marker.
	/// </summary>
	public void Build(GameUnitModel model, int index, Action<UnitViewController> skillCallBack,
	                 Action _showleaderSkill, Action _hideLeaderSkill)
	{
		this.model = model;
		viewIndex = index;
		unitSprite.SetSprite(UnitFactory.Instance.GetUnitIconSprite(model.Id), model.FaceFileName);
		var rect = unitSprite.ClipRect;
		unitSprite.ClipRect = new Rect(rect.x, model.BfY/100f, rect.width,rect.height);
		unitSprite.Commit();
		
		onSkill = skillCallBack;
		showLeaderSkill = _showleaderSkill;
		hideLeaderSkill = _hideLeaderSkill;
		
		if(Skill != 0)
			SkillPoint = SkillTurn;
	}
	
	/// <summary>
	/// Resets buttonDown because Unity stops coroutines when the object is deactivated, and a stuck
	/// true would block every later press. If the card was stopped, it also clears the mask and
	/// ready effects again.
	/// </summary>
	void OnEnable() 
	{
		buttonDown = false;
		
		if(isStop) 
			StopAction();
	}
	
	void Awake()
	{
		unitSprite = unitIcon.GetComponent<tk2dCustomSprite>();
		maskSprite = maskIcon.GetComponent<tk2dSlicedSprite>();
		skillText = SkillTextObj.GetComponent<tk2dTextMesh>();
		skillReadySprite = skillReadyIcon.GetComponent<tk2dCustomSprite>();
		goTextSprite = goText.GetComponent<tk2dSprite>();
		
		leaderSkillSprites = LeaderSkillObj.GetComponentsInChildren<tk2dSprite>();
		leaderSkillIconSprite = LeaderSkillIcon.GetComponent<tk2dSprite>();
		leaderSkillMaskSprite = LeaderSkillMask.GetComponent<tk2dSprite>();
		
		sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>();
		texts = gameObject.GetComponentsInChildren<tk2dTextMesh>();
		// Both stay hidden until SkillPoint decides which one to show.
		SkillTextObj.SetActive(false);
		goText.SetActive(false);
		
		
	}
	
	/// <summary>
	/// Leaves every sprite at alpha 0, so the caller must raise it, as Show and Continue do.
	/// </summary>
	void Initialize()
	{
		maskIcon.SetActive(false);
		skillReadyIcon.SetActive(false);
		unitSprite.color = Color.white;
		state = UnitViewState.Normal;
		
		SkillFrame.SetActive(Skill != 0);
		
		SetAlpha(0f);
	}
	
	void Start()
	{		
		// Uses the nearest ancestor that has a camera, and falls back to the main camera.
		if(viewCamera == null) 
		{
			for(Transform t = transform; t; t = t.parent) 
			{
				if(t.camera != null) 
				{
					viewCamera = t.camera;
					break;
				}
			}
			
			if(viewCamera == null)	
				viewCamera = Camera.main;
		}
		
		boxCollider = gameObject.GetComponent<BoxCollider>();
		leaderSkillCollider = LeaderSkillObj.GetComponent<BoxCollider>();
		
		// GetComponentsInChildren includes this component, so the card locks itself as well.
		UITouchController[] buttons = gameObject.GetComponentsInChildren<UITouchController>();
		foreach(UITouchController button in buttons)
			button.OnLock();
	}
	
	/// <summary>
	/// A press fires onSkill once at most, and only for a living unit whose model reports a skill.
	/// buttonDown then stays true while the mouse is held, polled every 0.1 s, so holding never
	/// refires it.
	/// </summary>
	IEnumerator coHandleButtonPress()
	{
		buttonDown = true;
		
		if(!model.Dead && model.HasSkill())
			onSkill(this);
		
		if(gameObject.activeSelf)			
			yield return StartCoroutine(LocalWaitForSeconds(pressedWaitTime));
		while(Input.GetMouseButton(0)) 
		{
			if(gameObject.activeSelf)
				yield return StartCoroutine(LocalWaitForSeconds(0.1f));
		}
		
		buttonDown = false;
	}

	private BoxCollider boxCollider;
	public Camera viewCamera;
	
	private BoxCollider leaderSkillCollider;
	
	void Update() 
	{
		if(IsTouchOK() && !isLock)
		{
			// Touches are ignored while the card's layer is not in the camera's culling mask.
			if((viewCamera.cullingMask & (1 << gameObject.layer)) == 0)
				return;
			
			// Fires only on the frame the button goes down. The second raycast stops 0.01 short of
			// the hit, so it detects any collider in front of the card without hitting the card
			// itself.
			if(Input.GetMouseButtonDown(0) && boxCollider != null && !buttonDown) 
			{
				var ray = viewCamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit hitInfo;
				if(boxCollider.Raycast(ray, out hitInfo, 100000000f) &&
				   !Physics.Raycast(ray, hitInfo.distance - 0.01f)) 
					StartCoroutine(coHandleButtonPress());
			}
			CheckLeaderSkill(true);
		}
		else
			CheckLeaderSkill(false);
		
		// Animations and model sync run even while touch is locked.
		var deltaTime = Time.deltaTime;
		ShowAnimation(deltaTime);
		HideAnimation(deltaTime);
		SkillWaitAnimation(deltaTime);
		SkillReadyAnimation(deltaTime);
		LeaderSkillAnimation(deltaTime);
		DeadAnimation(deltaTime);
		ShakeAnimation(deltaTime);
		
		UpdateSKill();
		OnDead(true);
		
		// The model's critical flag is consumed here: it starts one shake and is cleared.
		if(model.IsCriticalOn)
		{
			OnShake();
			model.IsCriticalOn = false;
		}
		
	}
	
	
	/// <summary>
	/// With isOn true, the badge panel opens every frame the badge is held and is never closed.
	/// With isOn false, it closes once the badge is no longer held. As a result, a panel opened
	/// while touch is allowed stays open until touch becomes disallowed.
	/// </summary>
	void CheckLeaderSkill(bool isOn)
	{
		bool onLeaderSkill = false;
		if(Input.GetMouseButton(0) && leaderSkillCollider != null)
		{
			var ray = viewCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hitInfo;
			if(leaderSkillCollider.Raycast(ray, out hitInfo, 100000000f) &&
			   !Physics.Raycast(ray, hitInfo.distance - 0.01f)) 
				onLeaderSkill = true;
		}
		
		if(isOn)
		{
			if(onLeaderSkill)
			{
				showLeaderSkill();
				isShowLeaderSkill = true;
			}
		}
		else
		{
			if(!onLeaderSkill)
			{
				if(isShowLeaderSkill)
					hideLeaderSkill();
				isShowLeaderSkill = false;
			}
		}
	}
	
	void UpdateSKill()
	{
		// Skill points are copied only after the show animation ends.
		if(showed && Skill != 0)
			SkillPoint = model.SkillPoint;
		
		bool isStaticLeaderSkill = false;
		// If the unit's side has a static leader skill, only the leader shows the badge, with
		// ico_lskill03. Otherwise, any unit holding a leader buff shows it with ico_lskill01. The
		// icon is set only when the badge is switched on.
		if(model.Stand == UnitStand.Player)
			isStaticLeaderSkill = GamePlayManager.Instance.Player.IsStaticLeaderSkill;
		else
			isStaticLeaderSkill = GamePlayManager.Instance.Enemy.IsStaticLeaderSkill;
		
		bool onLeaderBuff = false;
		if(isStaticLeaderSkill)
		{
			if(model.Leader)
			{
				if(!LeaderSkillObj.activeSelf)
				{
					LeaderSkillObj.SetActive(true);
					leaderSkillIconSprite.spriteId = leaderSkillIconSprite.GetSpriteIdByName("ico_lskill03");
				}

				onLeaderBuff = true;
			}
			else
			{
				if(LeaderSkillObj.activeSelf)
					LeaderSkillObj.SetActive(false);
			}
		}
		else
		{
			if(model.HasLeaderSkillBuff())
			{
				if(!LeaderSkillObj.activeSelf)
				{
					LeaderSkillObj.SetActive(true);
					leaderSkillIconSprite.spriteId = leaderSkillIconSprite.GetSpriteIdByName("ico_lskill01");
				}
				
				onLeaderBuff = true;
			}
			else
			{
				if(LeaderSkillObj.activeSelf)
					LeaderSkillObj.SetActive(false);
			}
		}
		
		
		
		// Starts a pulse when the model flags one and none is running; otherwise it keeps the mask
		// transparent.
		if(onLeaderBuff && !isLeaderSkillAnimation)
		{
			if(model.IsLeaderSkillOn)
			{
				leaderSkillAnimationTimer = 0f;
				isLeaderSkillAnimation = true;
			}
			else
				leaderSkillMaskSprite.color = new Color(1f, 1f, 1f, 0f);
		}
	}
	
	private bool isDeadAnimation;
	private float deadAnimationTimer;
	/// <summary>
	/// Applies only once and only after the card is shown, so a death that happens during the show
	/// animation waits until the animation ends. Show passes false to tint the card at once.
	/// </summary>
	void OnDead(bool animated)
	{
		if(!model.Dead)
			return;
		
		if(state == UnitViewState.Dead)
			return;
		
		if(!showed)
			return;
		
		state = UnitViewState.Dead;
		StopAction();
		
		if(animated)
		{
			deadAnimationTimer = 0f;
			isDeadAnimation = true;
		}
		else
			unitSprite.color = deadColor;
	}
	
	private bool isLeaderSkillAnimation;
	private float leaderSkillAnimationTimer;
	private bool isShowLeaderSkill;
	/// <summary>
	/// t = sin(180° · timer / 0.3) rises from 0 to 1 and back. At 0.15 s, t = 1, so the mask is
	/// opaque and the badge sprites are scaled to 1.4. At the end, it clears model.IsLeaderSkillOn
	/// so UpdateSKill does not restart the pulse.
	/// </summary>
	void LeaderSkillAnimation(float delaTime)
	{
		if(!isLeaderSkillAnimation || !LeaderSkillObj.activeSelf)
			return;
		
		leaderSkillAnimationTimer += delaTime;
		if(leaderSkillAnimationTimer < leaderSkillAnimationTime)
		{
			var t = Mathf.Sin((180f*leaderSkillAnimationTimer)/leaderSkillAnimationTime*MathUtil.Deg2Rad);
			var s = Mathf.Lerp(1f, 1.4f, t);
			leaderSkillMaskSprite.color = new Color(1f, 1f, 1f, t);
			foreach(var sp in  leaderSkillSprites)
				sp.scale = Vector3.one * s;
		}
		else
		{
			leaderSkillMaskSprite.color = new Color(1f, 1f, 1f, 0f);
			foreach(var sp in  leaderSkillSprites)
				sp.scale = Vector3.one;
			
			model.IsLeaderSkillOn = false;
			leaderSkillAnimationTimer = 0f;
			isLeaderSkillAnimation = false;
		}
	}
	
	/// <summary>
	/// A quarter-sine ease-out that slides in from 100 units away, below for the player and above
	/// otherwise. At 0.15 s, t = sin 45° ≈ 0.707, so the offset is about 29.3. Finishing re-enables
	/// effects and marks the card shown.
	/// </summary>
	void ShowAnimation(float deltaTime)
	{
		if(!isShowAnimation)
			return;
		
		showAnimationTimer += deltaTime;
		
		if(showAnimationTimer < showAnimationTime)
		{
			var t = Mathf.Sin((90f*showAnimationTimer)/showAnimationTime*MathUtil.Deg2Rad);
			var pos = (1f-t)*100f;
			if(Stand == UnitStand.Player)
				pos *=-1f;
			
			gameObject.transform.localPosition = new Vector3(defaultPosition.x, defaultPosition.y+pos , defaultPosition.z);
			SetAlpha(t);
		}
		else
		{
			gameObject.transform.localPosition = defaultPosition;
			SetAlpha(1f);
			StopToPlay();
			showed = true;
			showAnimationTimer = 0f;
			isShowAnimation = false;
		}
	}
	
	/// <summary>
	/// The fade uses the same quarter-sine curve, and the callback runs only after alpha reaches 0.
	/// </summary>
	void HideAnimation(float deltaTime)
	{
		if(!isHideAnimation)
			return;
		
		hideAnimationTimer += deltaTime;
		
		if(hideAnimationTimer < hideAnimationTime)
		{
			var t = Mathf.Sin((90f*hideAnimationTimer)/hideAnimationTime*MathUtil.Deg2Rad);
			SetAlpha(1f-t);
		}
		else
		{
			SetAlpha(0f);
			hideAnimationTimer = 0f;
			isHideAnimation = false;
			if(hideCallBack != null)
				hideCallBack(this);
		}
	}
	
	void SkillWaitAnimation(float deltaTime)
	{
		if(!SkillWaiting || model.Dead || isStop)
		{
			if(maskIcon.activeSelf)
				maskIcon.SetActive(false);
			return;
		}
		
		if(!maskIcon.activeSelf)
			maskIcon.SetActive(true);
		
		var frequency = 1.5f;
		var amplitude = 0.2f;
		
		// Alpha swings between 0 and 0.4 with a period of about 0.667 s. The go marker grows only
		// during the positive half of the cosine, up to a scale of 1.2.
		var alpha = (Mathf.Cos(Time.time*Mathf.PI*2f*frequency) * amplitude) + amplitude;
		maskSprite.color = new Color(1f,1f,1f,alpha);
		
		if(goText.activeSelf)
		{
			var goScale = Mathf.Cos(Time.time*Mathf.PI*2f*frequency);
			if(goScale > 0f)
				goTextSprite.transform.localScale = new Vector3(amplitude*goScale+1f, amplitude*goScale+1f, 1f);
			else
				goTextSprite.transform.localScale = Vector3.one;
		}
	}
	
	void SkillReadyAnimation(float deltaTime)
	{
		// Hidden while the model is not ready, the unit is dead or the card is stopped. Otherwise,
		// the vertex colours are rebuilt each frame from the externally set blink values.
		if(SkillReady < 1 || model.Dead || isStop)
		{
			if(skillReadyIcon.activeSelf)
				skillReadyIcon.SetActive(false);
			
			return;
		}
		
		if(!skillReadyIcon.activeSelf)
			skillReadyIcon.SetActive(true);
		
		var colors= new Color[] {
			new Color(skillReadyBottomBlinkTime, skillReadyBottomBlinkTime, skillReadyBottomBlinkTime, skillReadyBottomBlinkTime), 
			new Color(skillReadyBottomBlinkTime, skillReadyBottomBlinkTime, skillReadyBottomBlinkTime, skillReadyBottomBlinkTime), 
			new Color(skillReadyTopBlinkTime, skillReadyTopBlinkTime, skillReadyTopBlinkTime, skillReadyTopBlinkTime),
			new Color(skillReadyTopBlinkTime, skillReadyTopBlinkTime, skillReadyTopBlinkTime, skillReadyTopBlinkTime), };
	
    	skillReadySprite.quadVertexColors = colors;
    	skillReadySprite.Commit();
	}
	
	/// <summary>
	/// Eases the face from white to deadColor over 0.3 s with the quarter-sine curve.
	/// </summary>
	void DeadAnimation(float deltaTime)
	{
		if(!isDeadAnimation)
			return;
		
		deadAnimationTimer += deltaTime;
		if(deadAnimationTimer < deadAnimationTime)
		{
			var t = Mathf.Sin((90f*deadAnimationTimer)/deadAnimationTime*MathUtil.Deg2Rad);
			unitSprite.color = Color.Lerp(Color.white, deadColor, t);
		}
		else
		{
			unitSprite.color = deadColor;
			deadAnimationTimer = 0f;
			isDeadAnimation = false;
		}
		
	}
	
	private bool onShake;
	private float shakeAnimationTimer;
	private float shakeWAnimationTimer;
	private int shakeCount;
	void ShakeAnimation(float deltaTime)
	{
		if(!onShake)
			return;
		
		shakeWAnimationTimer += deltaTime;
		// The horizontal wobble spans all bounces: 1440° over 0.2 × 2 = 0.4 s gives four swings of
		// ±5.
		var w = Mathf.Sin((1440f*shakeWAnimationTimer)/ (shakeAnimationTime*maxShakeCount) *MathUtil.Deg2Rad );
		var x = w * 5f;
		
		shakeAnimationTimer += deltaTime;
		if(shakeAnimationTimer < shakeAnimationTime)
		{
			// Each bounce is one full sine cycle with a height of 10 × shakeCount, so 20 and then
			// 10. Time past the end of a bounce is dropped when the timer resets.
			var t = Mathf.Sin((360f*shakeAnimationTimer)/shakeAnimationTime*MathUtil.Deg2Rad);
			var y = 10f * shakeCount * t;
			Anchor.transform.localPosition = new Vector3(x, y, 0f);
		}
		else
		{
			shakeCount--;
			if(shakeCount > 0)
			{
				shakeAnimationTimer = 0f;
			}
			else
			{
				Anchor.transform.localPosition = Vector3.zero;
				shakeWAnimationTimer = 0f;
				shakeAnimationTimer = 0f;
				onShake = false;
			}
		}
	}
	
	/// <summary>
	/// Shows the card at once without re-reading the resting position or syncing the model, and
	/// re-enables effects.
	/// </summary>
	public void Continue()
	{
		Initialize();
		SetAlpha(1f);
		StopToPlay();
		showed = true;
	}
	
	private bool isShowAnimation;
	private float showAnimationTimer;
	private bool showed;
	public void Show(bool animated)
	{
		Initialize();
		
		// The current position becomes the resting point that ShowAnimation returns to.
		defaultPosition = gameObject.transform.localPosition;
		if(animated)
		{
			Stop();
			
			showed = false;
			showAnimationTimer = 0f;
			isShowAnimation = true;
		}
		else
		{
			showed = true;
			SetAlpha(1f);
			
			UpdateSKill();
			OnDead(false);
		}
	}
	
	private bool isHideAnimation;
	private float hideAnimationTimer;
	/// <summary>
	/// Always stops effects. Only the animated path starts the fade, by method name after
	/// delayTime, and calls m. The instant path hides the card without any callback.
	/// </summary>
	public void Hide(float delayTime, bool animated, Action<UnitViewController> m)
	{
		Stop();
		
		if(animated)
		{
			hideCallBack = m;
			Invoke("HideAfterDelay", delayTime);
		}
		else
		{
			SetAlpha(0f);
		}
	}
	
	private void HideAfterDelay()
	{
		hideAnimationTimer = 0f;
		isHideAnimation = true;
	}
	
	
	/// <summary>
	/// Inactive objects are skipped, so an object activated later keeps its own alpha.
	/// </summary>
	public void SetAlpha(float alpha)
	{
		foreach(var s in sprites)
		{
			if(!s.gameObject.activeSelf)
				continue;
			
			var color = s.color;
			s.color = new Color(color.r, color.g, color.b, alpha);
		}
		
		foreach(var t in texts)
		{
			if(!t.gameObject.activeSelf)
				continue;
			
			var color = t.color;
			t.color = new Color(color.r, color.g, color.b, alpha);
			t.Commit();
		}
	}

	/// <summary>
	/// While set, the wait and ready effects stay off. Stop, Hide and an animated Show set it;
	/// StopToPlay, the end of ShowAnimation and Continue clear it.
	/// </summary>
	bool isStop;
	
	public void Stop()
	{
		isStop = true;
		StopAction();
	}
	
	public void StopToPlay()
	{
		isStop = false;
	}
	
	void StopAction()
	{
		// Colours are cleared before deactivation, so both effects start transparent when they are
		// next switched on.
		if(maskIcon.activeSelf)
			maskSprite.color = new Color(1f,1f,1f,0f);
		
		maskIcon.SetActive(false);
		
		if(skillReadyIcon.activeSelf)
		{
			var colors= new Color[] {
			new Color(1f, 1f, 1f, 0f), 
			new Color(1f, 1f, 1f, 0f), 
			new Color(1f, 1f, 1f, 0f),
			new Color(1f, 1f, 1f, 0f), };
			
	    	skillReadySprite.quadVertexColors = colors;
	    	skillReadySprite.Commit();
			
			skillReadyIcon.SetActive(false);
		}	
	}

	Action<UnitViewController> onSkill;
	Action<UnitViewController> hideCallBack;
	
	
	
	public void OnActive()
	{
		// ShakeAnimation also writes Anchor and ends at zero, which cancels this raise.
		Anchor.transform.localPosition = new Vector3(0f, 10f, 0f);
	}
	
	public void OffActive()
	{
		Anchor.transform.localPosition = Vector3.zero;
	}
	
	public void ShowTutorialSkillReadyArrow()
	{
		GameManager.Instance.CreateTutorialArrow(GameUtility.Dir.Top, SkillTextObj.transform, 20f, false);
	}
	
	public void ShowTutorialSkillArrow()
	{
		GameManager.Instance.CreateTutorialArrow(GameUtility.Dir.Top, maskIcon.transform, false);
	}
	
	public void OnShake()
	{
		// A shake that is already running is not restarted.
		if(onShake)
			return;
		
		shakeAnimationTimer = 0f;
		shakeWAnimationTimer = 0f;
		shakeCount = maxShakeCount;
		onShake = true;
	}
	
	private Action showLeaderSkill;
	private Action hideLeaderSkill;
}
