/*
 * Shows a boss warning overlay: two text bars scroll in opposite directions while the child
 * sprites fade up to a capped alpha and an animation plays, then fade out on request. Show starts
 * the fade-in and sound; Update drives the scrolling and whichever fade flag is set; Hide stores a
 * callback that fires once the fade-out ends. Both fades share one timer, reset at each start.
 */
using UnityEngine;

public class BossWarningViewController: MonoBehaviour, IGameOverlayView {

	public AudioClip SE;
	public GameObject top;
    public GameObject bottom;
	
	/// <summary>
	/// All tk2dSprite children, collected once in Awake; SetSpriteAlpha tints every one white with
	/// the given alpha.
	/// </summary>
	private tk2dSprite[]	sprites;

	public GameObject AnimPrefab;
	public GameObject AnimRoot;
	private AnimationController anim;

	private readonly string TAG = "BossWarningViewController";

	private readonly float spriteMaxAlpha = 0.3f;
	private float animationTime = 0.2f;
	private readonly float textMoveSpeed = 2f;
	
	private bool isShowAnimation;
	private bool isHideAnimation;
	private float animationTimer;

	private GameOverlayViewController.OverlayViewHandler hideCallBack;
	
	public void Build(IGameMain helper) {}
	
	void Awake () {
		sprites = this.gameObject.GetComponentsInChildren<tk2dSprite> ();

		// The animation prefab is built once under AnimRoot and left inactive; the fade-in later
		// starts it through PlayToDisable.
		GameObject ins = Instantiate ( AnimPrefab ) as GameObject;
		ins.transform.parent = this.AnimRoot.transform;
		ins.transform.localPosition = Vector3.zero;
		anim = ins.GetComponentInChildren<AnimationController>();
		
		top.SetActive ( false );
        bottom.SetActive ( false );
		ins.SetActive ( false );
	}
	
	// Use this for initialization
	void Start () {
	}
	
	void OnDestroy () {
		hideCallBack = null;
	}
	
	// Update is called once per frame
	void Update () {
		float time = Time.deltaTime;
		TextAnimation ( time );
		ShowAnimation ( time );
		HideAnimation ( time );
	}

	/// <summary>
	/// Steps the bars by a fixed amount per frame, the top one to the right and the bottom one to
	/// the left.
	/// </summary>
	private void TextAnimation( float deltaTime ) {
		Vector3 p = top.transform.localPosition;
		top.transform.localPosition = new Vector3 ( p.x + textMoveSpeed, p.y, p.z );

		Vector3 p2 = bottom.transform.localPosition;
		bottom.transform.localPosition = new Vector3 ( p2.x - textMoveSpeed, p2.y, p2.z );
	}
	
	private void ShowAnimation( float deltaTime ) {
		if ( !isShowAnimation ) return;
		
		animationTimer += deltaTime;
		if ((animationTimer) < animationTime ) {
			// Sine easing of elapsed time, then smoothstep into alpha; with 0.2 s total, at 0.1 s
			// sin 45° ≈ 0.707 gives alpha ≈ 0.238 of the 0.3 maximum.
			float rad = Mathf.Sin( (90f * animationTimer / animationTime) * Mathf.Deg2Rad );
			float ss = Mathf.SmoothStep(0f, spriteMaxAlpha, rad);
			SetSpriteAlpha(ss);
		}
		else {
			SetSpriteAlpha(spriteMaxAlpha);
			animationTimer = 0;
			isShowAnimation = false;

			anim.PlayToDisable ();
		}
	}
	
	private void HideAnimation( float deltaTime ) {
		if ( !isHideAnimation ) return;
		
		animationTimer += deltaTime;
		if ((animationTimer) < animationTime ) {
			float rad = Mathf.Sin( (90f * animationTimer / animationTime) * Mathf.Deg2Rad );
			float ss = Mathf.SmoothStep(spriteMaxAlpha, 0f, rad);
			SetSpriteAlpha(ss);
		}
		else {
			SetSpriteAlpha(0f);
			animationTimer = 0;
			isHideAnimation = false;
			
			if ( hideCallBack != null ) {
				hideCallBack();
			}
		}
	}

	private void SetSpriteAlpha( float alpha ) {
		foreach( tk2dSprite s in sprites ) {
			s.color = new Color (1f, 1f, 1f, alpha);
		}
	}
	
	public void Show( GameOverlayViewController.OverlayViewHandler callback, bool animated ) {
		// A repeated Show during a running fade-in is ignored.
		if( isShowAnimation ) return;

		top.SetActive ( true );
        bottom.SetActive ( true );
		SetSpriteAlpha ( 0f );
		
		SoundManager.Instance.PlayOneShot(SE);
		
		animationTimer = 0;
		isShowAnimation = true;
	}
	
	public void Hide( GameOverlayViewController.OverlayViewHandler callback ) {
		this.hideCallBack = callback;
		animationTimer = 0f;
		isHideAnimation = true;
	}

	private void PlaySE( int cnt ) {
		float offset = 0.2f;
		for ( int i = 0; i < cnt; i++ ) {
			Invoke ( "PlaySEExec", offset + i * 1.2f );
		}
	}

	private void PlaySEExec() {
		SoundManager.Instance.PlayOneShot(SE);
	}
}
