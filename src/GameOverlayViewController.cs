/*
 * Hosts at most one overlay view at a time (results, continue, boss warning or menus) and dims the
 * screen behind most of them with a mask. Show loads the view's prefab by name, parents it here,
 * calls Build and then Show, and remembers it as activeView. Hide asks the view to hide and starts
 * the mask fade-out. DidHide then destroys the view and calls the caller's callback. Update drives
 * both mask fades from one shared timer over 0.2 s, and Reset removes everything at once without
 * callbacks.
 */
using UnityEngine;

using Game.Battle;

using System;
using static Constant;
using Game;
using Message;


/// <summary>
/// ゲームオーバーレイビューコントローラー.
/// </summary>
public class GameOverlayViewController : MonoBehaviour
{
	// フェード用のマスク
	public GameObject mask;
	/// <summary>
	/// Stretched to the full screen size in Start.
	/// </summary>
	private tk2dSlicedSprite maskSprite;
	
	//----------------------------------------------------------
	// 
	// 変数
	// 
	//----------------------------------------------------------

	private GameObject activeView;	//!< 使用中のインスタンス

	private bool isMaskShow;
	private bool isMaskHide;
	/// <summary>
	/// Shared by the fade-in and fade-out, and reset to 0 whenever either one starts or ends.
	/// </summary>
	private float animationTimer;
	private readonly float animationTime = 0.2f;

	private Color defaultColor;

	private OverlayViewHandler showCallBack;
	private OverlayViewHandler hideCallBack;

	protected string prefabPath = "Prefabs/Game/OverlayView/";
	/// <summary>
	/// Indexed by (int)OverlayView, so the entries must stay in the same order as the enum.
	/// </summary>
	private readonly string[] OverlayViewName = {
		"ResultView",
		"BattleResultView",
		"ContinueView",
		"BossWarningView",
		"GameMenu",
		"GameBattleMenu"
	};

	// view enum
	public enum OverlayView
	{
		Result,
		BattleResult,
		Continue,
		BossWarning,
		Menu,
		BattleMenu
	}

	public delegate void OverlayViewHandler();
	
	//----------------------------------------------------------
	// 
	// Unity interface
	// 
	//----------------------------------------------------------
	private void OnDestroy()
	{
		if (activeView != null)
		{
			GameObject.Destroy(activeView);
			activeView = null;
		}

		showCallBack = null;
		hideCallBack = null;
	}

	private void Awake()
	{
		maskSprite = mask.GetComponent<tk2dSlicedSprite>();
	}

	private void Start()
	{
		maskSprite.dimensions = new Vector2(GameManager.Instance.GetScreen().x, GameManager.Instance.GetScreen().y);
		// The sprite's colour at start is the fully shown target; both fades scale only its alpha.
		defaultColor = maskSprite.color;
		mask.SetActive(false);
	}
	
	private void Update()
	{
		float deltaTime = Time.deltaTime;
		MaskShowAnimation(deltaTime);
		MaskHideAnimation(deltaTime);
	}

	private void MaskShowAnimation(float deltaTime)
	{
		if(isMaskShow == false)
		{
			return;
		}

		animationTimer +=  Time.deltaTime;
		if(animationTimer < animationTime)
		{
			// The alpha ease follows sin(90°·t/T): at t = 0.1 of 0.2 s it reaches sin 45° ≈ 0.71
			// of the default alpha.
			float s = Mathf.Sin(90 * animationTimer / animationTime * Mathf.Deg2Rad);
			maskSprite.color = new Color(defaultColor.r, defaultColor.g, defaultColor.b, defaultColor.a * s);
		}
		else
		{
			// When the fade ends, the colour snaps to the exact default, so frame timing cannot
			// leave it short.
			maskSprite.color = defaultColor;
			animationTimer = 0;
			isMaskShow = false;
		}
	}

	private void MaskHideAnimation(float deltaTime)
	{
		if(isMaskHide == false)
		{
			return;
		}
		
		animationTimer +=  Time.deltaTime;
		if(animationTimer < animationTime)
		{
			float s = Mathf.Sin(90 * animationTimer / animationTime * Mathf.Deg2Rad);
			// Mirrors the fade-in with 1 − s: halfway through, alpha is about 0.29 of the default.
			maskSprite.color = new Color(defaultColor.r, defaultColor.g, defaultColor.b, defaultColor.a * (1f - s));
		}
		else
		{
			maskSprite.color = new Color(defaultColor.r, defaultColor.g, defaultColor.b, 0f);
			animationTimer = 0;
			isMaskHide = false;
			// The mask is deactivated only once the fade-out has finished.
			mask.SetActive(false);
		}
	}
	
	//----------------------------------------------------------
	// 
	// Public
	// 
	//----------------------------------------------------------
	/// <summary>
	/// Show the view of the given type.
	/// </summary>
	/// <param name='v'>View.</param>
	public void Show(OverlayView v, IGameMain helper, OverlayViewHandler callback, bool animated = true)
	{
		// A Show made while a view is active is ignored, and its callback is dropped.
		if(activeView != null)
		{
			return;
		}
		
		showCallBack = callback;
		
		// Continue is the only view shown without the mask.
		if(v == OverlayView.Result    ||
		   v == OverlayView.BattleResult    ||
		   v == OverlayView.BossWarning ||
		   v == OverlayView.Menu        ||
		   v == OverlayView.BattleMenu)
		{
			ShowMask(animated);
		}
		
		UnityEngine.Object prefab = Resources.Load(prefabPath + OverlayViewName[(int)v]);
		GameObject obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		
		IGameOverlayView viewCom  = obj.GetComponent(typeof(IGameOverlayView)) as IGameOverlayView;

		viewCom.Build(helper);
		// DidShow forwards to the stored callback once the view reports that its show has
		// finished.
		viewCom.Show(DidShow, animated);

		activeView = obj;
	}
	
	private void DidShow()
	{
		if(showCallBack != null)
		{
			showCallBack();
		}
	}
	
	/// <summary>
	/// Hides the menu.
	/// </summary>
	public void Hide(OverlayViewHandler callback)
	{
		if(activeView == null)
		{
			return;
		}
		
		hideCallBack = callback;
		
		IGameOverlayView viewCom  = activeView.GetComponent(typeof(IGameOverlayView)) as IGameOverlayView;
		viewCom.Hide(DidHide);
		
		// The mask fades only when it is active, so views such as Continue, which never turned it
		// on, skip this.
		if(mask.activeSelf == true)
		{
			animationTimer = 0;
			isMaskHide = true;
		}
	}
	
	private void DidHide()
	{
		// activeView is cleared before the callback, so the callback can Show another view
		// straight away.
		GameObject.Destroy(activeView);
		activeView = null;
		
		if(hideCallBack != null)
		{
			hideCallBack();
		}
	}
	
	/// <summary>
	/// Shows the mask.
	/// </summary>
	private void ShowMask(bool animated = true)
	{
		mask.SetActive(true);
		isMaskHide = false;

		if (animated)
		{
			// An animated show starts from alpha 0 and fades in. Otherwise it appears at the
			// default colour at once.
			maskSprite.color = new Color(defaultColor.r, defaultColor.g, defaultColor.b, 0);
			animationTimer = 0;
			isMaskShow = true;
		}
		else 
		{
			maskSprite.color = defaultColor;
			animationTimer = 0;
			isMaskShow = false;
		}
	}

	/// <summary>
	/// Tears down at once: any active view is destroyed, no callbacks run, and the mask is reset to
	/// its default colour and hidden.
	/// </summary>
	public void Reset()
	{
		if(activeView != null)
		{
			GameObject.Destroy(activeView);
			activeView = null;
		}

		if(mask.activeSelf == true)
		{
			maskSprite.color = defaultColor;
			mask.SetActive(false);
		}
	}
}
