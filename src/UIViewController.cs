/*
 * Base for screen controllers with optional show and hide animations. Show and Hide store a
 * completion delegate and call the subclass hook. They then either finish at once or set a flag
 * that makes Update call ShowAnimation or HideAnimation every frame. This continues until the
 * subclass calls the matching Finish method, which clears the flag and fires the delegate once.
 */
using UnityEngine;

public abstract class UIViewController : MonoBehaviour {
	
	// アニメーションの処理を行う場合にtrueを表す
	protected bool isShowAnimation = false;
	protected bool isHideAnimation = false;

	// アニメーションを終えるまでの時間差
	protected float animationTimer = 0;

	// 表示用デリゲート
	public delegate void ShowDelegate ();
	protected ShowDelegate showDelegate = null;
	
	// 非表示用デリゲート
	public delegate void HideDelegate ();
	protected HideDelegate hideDelegate = null;

	/// <summary>
	/// Set by either Finish method. Show and Hide clear it before calling the hook, so a subclass
	/// that finishes inside Initialize or Finish skips the default handling that follows.
	/// </summary>
	private bool finishAnimation = false;

	protected UINavigationController navigation = null;
	
	public UINavigationController Navigation {
		get {return navigation;}
		set {navigation = value;}
	}
	
	protected virtual void Initialize(int arg, bool animated) {}
	protected virtual void Finish(bool animated) {}


	/// <summary>
	/// <para>Awake時に呼ばれるメソッド</para>
	/// MonoBehaviourのAwakeメソッド処理を呼び出すための処理
	/// </summary>
	protected virtual void Awake () {}
	/// <summary>
	/// <para>開始時に呼ばれるメソッド</para>
	/// MonoBehaviourのStartメソッド処理を呼び出すための処理
	/// </summary>
	protected virtual void Start () {}
	
	/// <summary>
	/// <para>更新時に呼ばれるメソッド</para>
	/// 
	/// UIViewController（View の UITabViewControllerの子供）のアニメーションフラグによるUpdateを検知する
	/// 
	/// MonoBehaviourのUpdateメソッド処理を呼び出すための処理
	/// </summary>
	protected virtual void Update () {
		float dt = Time.deltaTime;

		// アニメーション中のフラグ
		if(isShowAnimation)	ShowAnimation(dt);
		if(isHideAnimation)	HideAnimation(dt);
	}
	
	protected virtual void ShowAnimation(float deltaTime) {}
	protected virtual void FinishShowAnimation() {
		animationTimer = 0;
		isShowAnimation = false;
		finishAnimation = true;
		// The delegate is cleared after firing, so a second finish call does not run it again.
		if(showDelegate != null) {
			showDelegate();
			showDelegate = null;
		}
	}
	
	protected virtual void HideAnimation(float deltaTime) {}
	protected virtual void FinishHideAnimation() {
		animationTimer = 0;
		isHideAnimation = false;
		finishAnimation = true;
		if(hideDelegate != null) {
			hideDelegate();
			hideDelegate = null;
		}
	}
	
	public void Show(int arg, bool animated, ShowDelegate m) {		
		showDelegate = m;
		finishAnimation = false;
		Initialize(arg, animated);
		if(finishAnimation) return;
		// A non-animated show completes synchronously, so the delegate runs before Show returns.
		if(animated) {
			animationTimer = 0;
			isShowAnimation = true;
		} else {
			FinishShowAnimation();
		}
	}
	public void Hide(bool animated, HideDelegate m) {
		hideDelegate = m;
		finishAnimation = false;
		Finish(animated);
		if(finishAnimation) return;
		if(animated) {
			animationTimer = 0;
			isHideAnimation = true;
		} else {
			FinishHideAnimation();
		}
	}
	
	/// <summary>
	/// <para>アニメーション判定メソッド</para>
	/// 表示・非表示のアニメーション中かどうかを判定する
	/// </summary>
	/// <returns></returns>
	public virtual bool IsAnimation() {
		if(isShowAnimation || isHideAnimation) return true;
		return false;
	}
	
	/// <summary>
	/// The base version does nothing and reports true; subclasses may override it to step back
	/// through their own screens.
	/// </summary>
	public virtual bool BackMessage(bool goToTop = false) {
		return true;
	}
}
