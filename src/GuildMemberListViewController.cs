/*
 * Lists the guild's members. Initialize creates the header once, locks the scroll list and fetches
 * every member from the server. On success it builds one cell per member, fills in the member
 * count text, and then slides and fades the list in. If the guild no longer exists or the retry is
 * abandoned, the screen ends its show state and pops itself. Tapping a member pushes a player
 * detail view, and Finish locks the list and plays the hide and fade out.
 */
using UnityEngine;
using System;

public class GuildMemberListViewController : UIViewController, IContentsHeaderView {
	// コンテンツヘッダ
	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;
	private const string TAG = "GuildMemberListViewController";
	public GameObject listViewObj;
	private SimpleListViewController listView;
	public string textBoxTitle = string.Empty;
	public string textBoxLabelFormat = string.Empty;
	public GameObject playerDetailPrefab;
	public GameObject alphaAnimationObj;
	private AlphaAnimationController alphaAnimation;

	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;
	
	/// <summary>
	/// Non-null once the header exists; CreateHeader checks it so a repeated Initialize does not
	/// add a second header.
	/// </summary>
	GameObject headerObject;

	protected override void Awake() {
		base.Awake();
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		listView = listViewObj.GetComponent<SimpleListViewController>();
		alphaAnimation = alphaAnimationObj.GetComponent<AlphaAnimationController>();
	}
	
	protected override void Start() {
		base.Start();
		// The screen starts invisible until the member request succeeds and StartAppear runs.
		alphaAnimation.SetAlpha(0f);


	}

	private void CreateHeader() {
		if(headerObject != null) {
			return;
		}
		headerObject = Instantiate((UnityEngine.Object)headerPrefab) as GameObject;
		headerObject.transform.parent = gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;
		headerView = headerObject.GetComponent<ContentsHeaderViewController>();
		headerView.Build(this, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_glm");
		headerView.SetOffset(-50f, 290f);
	}
	
	private void CreateMembers() {
		// Resets the scroll list before adding cells; each member from GuildManager gets one cell
		// set up from its model.
		mScrollController.Initialize();
		MenuFactory factory = MenuFactory.Instance;
		GuildMemberListModel memberModel = GuildManager.Instance.Members;
		foreach (GuildMemberModel member in memberModel.MemberArray) {
			// Item
			GameObject itemObj = factory.CreateGuildMemberListItem();
			// Setting
			GuildMemberItemController controller = itemObj.GetComponent<GuildMemberItemController>();
			controller.Setup(member);
			// ScrollController
			UIScrollCellController cellController = itemObj.GetComponent<UIScrollCellController>();
			AddList(cellController);
		}
		mSlideAnimController.SetCell(mScrollController.CellArray);
		// 即非表示
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
		GuildModel guild = GuildManager.Instance.Guild;
		// The label format takes the member count and the guild maximum; for example, a format of
		// "{0}/{1}" with 12 members and a maximum of 30 gives "12/30".
		listView.SetupTextBox( textBoxTitle , string.Format(textBoxLabelFormat, memberModel.Count, guild.maxMCnt) );
	}
	
	private void AddList(UIScrollCellController cell) {
		cell.gameObject.transform.parent = gameObject.transform;
		cell.targetObject = gameObject;
		mScrollController.AddCell(cell);
	}
	
	protected override void Initialize(int arg, bool animated) {
		base.Initialize(arg, animated);
		CreateHeader();
		mScrollController.OnLock();
		headerView.Show(animated);
		Action<bool> attempt = null;
		attempt = delegate(bool retry) {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
			// Cells are built only inside the success path, after the loading dialog has been
			// hidden.
			GuildManager.Instance.RequestGuildGetMembersAll(delegate(GuildGetMembersResultModel res){
				DialogManager.Instance.Hide(delegate(){
					CreateMembers();
					mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, showedCallback);
					alphaAnimation.StartAppear(null);
					return;
				});
				return;
			}, delegate(WWW_ERROR_CODE errorCode){
				DialogManager.Instance.Hide(delegate(){
					// GuildHasGone is not retried; WWWManager is cleared and the screen closes
					// after the message.
					if(errorCode == WWW_ERROR_CODE.GuildHasGone){
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(
							StringUtility.GUILD_HAS_GONE,
							StringUtility.YES,
							delegate(){
								// FinishShowAnimation is called directly here because
								// showedCallback, which normally calls it, never runs when no list
								// is shown.
								FinishShowAnimation();
								navigation.PopViewController();
							}, true);
					}else{
						// Other errors offer a retry that reruns attempt with retry true. Giving
						// up also ends the show state and pops the screen.
						DialogManager.Instance.ShowRetryDialog(
							StringUtility.ERROR_COMMUNICATION_TITLE,
							StringUtility.COMMUNICATION_RETRY,
							errorCode,
							delegate(){
							attempt.Invoke(true);
							return;
						},
							delegate(){
							FinishShowAnimation();
							navigation.PopViewController();
						},
							false);
					}
					return;
				});
				return;
			},
			retry);
			return;
		};
		attempt.Invoke(false);
	}
	
	protected override void Finish(bool animated) {
		base.Finish(animated);
		mScrollController.Stop();
		mScrollController.OnLock();
		if (headerView != null) {
			headerView.Hide(animated);
		}
		alphaAnimation.StartDisappear(null);
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallBack);
	}

	private void showedCallback() {
		mScrollController.OffLock();
		FinishShowAnimation();
	}
	
	private void hidedCallBack() {
		mScrollController.OffLock();
		FinishHideAnimation();
	}

	public void RecievedCellMessage(GameObject obj) {
		if(IsAnimation()) return;
		MenuManager.Instance.PlaySeDecide();
		GuildMemberItemController itemController = obj.GetComponent<GuildMemberItemController>();
		// Builds a player detail view from the tapped member's model and pushes it; taps during an
		// animation were already ignored above.
		GameObject playerDetailController = MenuFactory.Instance.CreatePlayerDetailView(itemController.Model);
		UIViewController viewController = playerDetailController.GetComponent<UIViewController>();
		navigation.PushViewController(viewController, Vector3.zero, true);
	}
	
	public void RecievedCellLongMessage(GameObject obj) {
		if(IsAnimation()) return;
	}

	public void ChangeMessage() {
	}
	public void TopMessage() {
		if(IsAnimation()) return;
		mScrollController.Top();
	}

	private void ChangeListShowCallBack() {
		mScrollController.OffLock();
	}

}
