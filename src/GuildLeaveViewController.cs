/*
 * Shows a screen for leaving the current guild. Start builds the header, passes the fixed
 * slidePrefabs to the slide controller, snaps them to their hidden position, and makes the fade
 * object transparent. Initialize slides and fades everything in, and Finish slides and fades it
 * out. ButtonMessage asks for confirmation and sends a leave request. Success replaces the
 * navigation root with the new-guild view. GuildHasGone and GuildUserLeaveFailed clear the request
 * state and pop to the root, and other errors offer a retry.
 */
using System;
using UnityEngine;

public class GuildLeaveViewController
	: UIViewController
{
	private const string TAG = "GuildLeaveViewController";

#region SERIALIZE
	
	public GameObject headerPrefab;
	
	/// <summary>
	/// Used as the slide cells in place of scroll-list cells; Show and Hide always start from index
	/// 0.
	/// </summary>
	public GameObject[] slidePrefabs;

	/// <summary>
	/// Holds the AlphaAnimationController that is faded in and out, instead of a component on this
	/// object.
	/// </summary>
	public GameObject alphaAnimationObj;
	
#endregion
	
#region MEMBER
	
	private ContentsHeaderViewController headerView;

    private AlphaAnimationController alphaAnimation;

	private UISlideAnimController mSlideAnimController;
	
#endregion

#region MONOBEHAVIOUR_METHODS
	
	protected override void Awake(){
		base.Awake();
		
		// コンポーネントへの参照を取得する
		mSlideAnimController = GetComponent<UISlideAnimController>();
        alphaAnimation = alphaAnimationObj.GetComponent<AlphaAnimationController> ();
	}
	
	protected override void Start()
	{
		CreateHeader ();
		
		// リストのスライドイン・スライドアウトアニメーションの設定
		mSlideAnimController.SetCell(slidePrefabs);
		// 退出させておく
		mSlideAnimController.Hide (0, false, null);

        alphaAnimation.SetAlpha(0);
		
		base.Start();
	}
	
#endregion
	
#region PREFAB_COMPONENT
	
	private void CreateHeader()
	{
		GameObject headerObject = Instantiate(headerPrefab) as GameObject;
		
		// ペアレントオブジェクトへの追加
		headerObject.transform.parent = gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;
		
		headerView = headerObject.GetComponent<ContentsHeaderViewController>();
		// The header is given null rather than this view, which does not implement
		// IContentsHeaderView.
		headerView.Build (null, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_gkr");
		headerView.SetOffset(-50, 290);
	}
	
#endregion
	
#region MENU
	
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

        headerView.Show (animated);
		// リストのスライドインアニメーション
		mSlideAnimController.Show (0, animated, delegate(){
			FinishShowAnimation();
		});

        alphaAnimation.StartAppear (null);
	}
	
	protected override void Finish(bool animated)
	{	
		base.Finish (animated);
		
		if (headerView != null) {
			headerView.Hide(animated);
		}
		
		// リストのスライドアウトアニメーション
		mSlideAnimController.Hide (0, animated, delegate(){
			FinishHideAnimation();
		});

        alphaAnimation.StartDisappear (null);
	}
	
#endregion
	
#region MENU_SELECTOR
	
	/// <summary>
	/// The index argument is never read, so every button behaves the same way. Input is ignored
	/// while animating.
	/// </summary>
	private void ButtonMessage(int index)
	{
		if (IsAnimation())
			return;

        DialogManager.Instance.ShowMenuDialog(StringUtility.GUILD_LEAVE_DIALOG_TITLE, StringUtility.GUILD_LEAVE_DIALOG_EXPLAIN, StringUtility.GUILD_LEAVE_DIALOG_YES, StringUtility.BACK,
                                              new Action(() => {
            // A self-referencing delegate, so the retry dialog can rerun the leave request with
            // retry set to true.
            System.Action<bool> attempt = null;
            attempt = (bool retry) => {
                DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
                GuildManager.Instance.RequestGuildLeave(delegate(){
                    DialogManager.Instance.Hide(delegate(){
                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_LEAVE_SUCCESS, StringUtility.YES,
                                              delegate(){
                                                  // After a successful leave, the new-guild view
                                                  // becomes the navigation root.
                                                  GameObject obj = MenuFactory.Instance.CreateGuildNewView();
                                                  GuildNewViewController viewCtrl = obj.GetComponent<GuildNewViewController>();
                                                  // 親が変更されるので、戻れないようにターゲット指定
                                                  navigation.ChangeRootViewController(viewCtrl, Vector3.zero, true);

                    }, true);
                    });
                }, delegate(WWW_ERROR_CODE errorCode) {
                            DialogManager.Instance.Hide(delegate(){
                                // Both known failure codes clear the request state, show their own
                                // message, and return to the navigation root.
                                if(errorCode == WWW_ERROR_CODE.GuildHasGone)
                                {
                                    WWWManager.Instance.Clear ();
                                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_HAS_GONE, StringUtility.YES, delegate() {
                                        navigation.PopToRootViewController(true);
                                    }, true);
                                }
                                else  if(errorCode == WWW_ERROR_CODE.GuildUserLeaveFailed)
                                {
                                    WWWManager.Instance.Clear ();
                                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_LEAVE_FAILURE, StringUtility.YES, delegate() {
                                        navigation.PopToRootViewController(true);
                                    }, true);
                                }
                                else
                                {
                                    // Any other error offers a retry. Cancel has no callback, so
                                    // the player stays on this screen.
                                    DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate() {
                                        attempt(true);
                                    }, null, true);
                                }
                            });
                }, retry);
            };
            attempt (false);
		                                              }), true);
	}
	
#endregion
}
