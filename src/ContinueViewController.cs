/*
 * Runs a wipe on a reverse-sliced sprite: Show sizes the square sprite from the screen and grows
 * its border from zero to half the sprite's side over one second, and Hide shrinks it back to
 * zero. Update drives whichever animation is running, and each one calls its stored callback when
 * it ends.
 */
using UnityEngine;

public class ContinueViewController: MonoBehaviour, IGameOverlayView {
	
	private tk2dReverseSlicedSprite sprite;
	
	private readonly string TAG = "ContinueViewController";

	private float animationTime = 1f;
	
	private bool isShowAnimation;
	private bool isHideAnimation;
	private float animationTimer;

	private int endSize;

	private GameOverlayViewController.OverlayViewHandler showCallBack;
	private GameOverlayViewController.OverlayViewHandler hideCallBack;
	
	public void Build(IGameMain helper) {}
	
	void Awake () {
		sprite = this.gameObject.GetComponentInChildren<tk2dReverseSlicedSprite>();
	}
	
	// Use this for initialization
	void Start () {
	}
	
	void OnDestroy () {
		showCallBack = null;
		hideCallBack = null;
	}
	
	// Update is called once per frame
	void Update () {
		float time = Time.deltaTime;
		ShowAnimation ( time );
		HideAnimation ( time );
	}

	private void ShowAnimation( float deltaTime ) {
		if ( !isShowAnimation ) return;
		
		animationTimer += deltaTime;
		if ((animationTimer) < animationTime ) {
			float rad = Mathf.Sin( (90f * animationTimer / animationTime) * Mathf.Deg2Rad );
			// Same sine-then-smoothstep easing as an alpha fade, truncated to whole units; the
			// final frame sets endSize exactly so truncation leaves no gap.
			int ss = (int) Mathf.SmoothStep(0f, endSize, rad);
			sprite.SetBorderSize ( ss, ss, ss, ss );
		}
		else {
			sprite.SetBorderSize ( endSize, endSize, endSize, endSize );
			animationTimer = 0;
			isShowAnimation = false;
			
			if( showCallBack != null ) {
				showCallBack();
			}
		}
	}
	
	private void HideAnimation( float deltaTime ) {
		if ( !isHideAnimation ) return;
		
		animationTimer += deltaTime;
		if ((animationTimer) < animationTime ) {
			float rad = Mathf.Sin( (90f * animationTimer / animationTime) * Mathf.Deg2Rad );
			int ss = (int) Mathf.SmoothStep(endSize, 0f, rad);
			sprite.SetBorderSize ( ss, ss, ss, ss );
		}
		else {
			sprite.SetBorderSize ( 0, 0, 0, 0 );
			animationTimer = 0;
			isHideAnimation = false;
			
			if ( hideCallBack != null ) {
				hideCallBack();
			}
		}
	}
	
	public void Show( GameOverlayViewController.OverlayViewHandler callback, bool animated ) {
		if( isShowAnimation ) return;
		this.showCallBack = callback;

        // The side is four times the larger screen dimension, so for a 640 by 960 screen it is
        // 3840 and endSize becomes 1920.
        int viewSize = (int)(Mathf.Max( GameManager.Instance.GetScreen().y, GameManager.Instance.GetScreen().x ) * 4);
		endSize = viewSize / 2;
		sprite.dimensions = new Vector2 ( viewSize, viewSize );
		sprite.SetBorderSize ( 0, 0, 0, 0 );

		animationTimer = 0;
		isShowAnimation = true;
	}
	
	public void Hide( GameOverlayViewController.OverlayViewHandler callback ) {
		this.hideCallBack = callback;
		// Cancels any running Show, so its callback does not fire once hiding starts.
		isShowAnimation = false;
		animationTimer = 0f;
		isHideAnimation = true;
	}
}
