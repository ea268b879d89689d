/*
 * Drives the guild management menu. Start builds a header and one list cell per entry in menus,
 * then hides them at once. Initialize shows the current acceptance mode and fetches pending join
 * requests; once they arrive, it enables or disables cells by member count and then slides and
 * fades the list in. Cell taps reach RecievedCellMessage, which opens the name-change or dissolve
 * dialogs or pushes the entry's view, while the individual and auto buttons switch the acceptance
 * mode on the server. Each server call runs through a self-referencing attempt delegate so a retry
 * dialog can start it again with retry set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GuildManageViewController : UIViewController, IContentsHeaderView {
	// コンテンツヘッダ
	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;

	// コンフィグタイトル
	public GameObject configureLabelObj;
	private UIShadowTextController configureLabel;
	public GameObject individualButtonObj;
	private tk2dSprite individualButton;
	public GameObject autoButtonObj;
	private tk2dSprite autoButton;

	/// <summary>
	/// One inspector-configured menu entry. Its position in menus becomes the index given to the
	/// cell in CreateMenu, which is how RecievedCellMessage maps a tapped cell back to its entry.
	/// </summary>
	[System.Serializable]
	public class Menu {
		public Type type;
		public GameObject viewPrefab = null;
		private bool _enable = true;
		
		public string title { get {
			// Titles are picked by the numeric enum value, so this array must list them in the
			// same order as Type; a Type value with no matching title throws
			// IndexOutOfRangeException. The Acception entry is a template that RefreshGuildRequest
			// later fills with the request count.
			string[] titles = {
				StringUtility.GUILD_ACCEPTION_TITLE_TMPL,
				StringUtility.GUILD_MANAGE_INVITATION_LIST,
				StringUtility.GUILD_MANAGE_INVITATION,
				StringUtility.GUILD_MANAGE_KICKING,
				StringUtility.GUILD_MANAGE_NAMECHANGE,
				StringUtility.GUILD_MANAGE_DISSOLUTION,
				StringUtility.GUILD_MANAGE_MASTER_CHANGE
			};
			return titles[(int)type];
		}
		}
		public bool enable {
			set { _enable = value; }
			get { return _enable; }
		}
	}

	/// <summary>
	/// Values run from Acception 0 to MasterChange 6 and index the titles array. Initialize also
	/// addresses cells 3, 5 and 6 directly, and these only line up with Kicking, Dissolution and
	/// MasterChange when menus lists one entry per type in this order.
	/// </summary>
	public enum Type {
		Acception,
		InvitationList,
		Invitation,
	
		Kicking,
		NameChange,
		Dissolution,
		MasterChange,
	}
	public Menu[] menus; // (type,title,ViewPrefab)

	private const string TAG = "GuildManageViewController";
	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;

	// フェード
	public GameObject[] alphaAnimationObjs;
	/// <summary>
	/// Duration of the fade in and fade out applied to everything collected from
	/// alphaAnimationObjs.
	/// </summary>
	private const float SpriteAppearProductionTime = 0.1f;	// sec
	private const float SpriteDisappearProductionTime = 0.1f;	// sec
	private List<tk2dBaseSprite> alphaAnimationSprites = new List<tk2dBaseSprite>();
	private List<tk2dTextMesh> alphaAnimationTexts = new List<tk2dTextMesh>();

	protected override void Awake() {
		base.Awake();
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		configureLabel = configureLabelObj.GetComponent<UIShadowTextController>();
		individualButton = individualButtonObj.GetComponent<tk2dSprite>();
		autoButton = autoButtonObj.GetComponent<tk2dSprite>();

		// 対象スプライトをリスト内に保存
		foreach (GameObject obj in alphaAnimationObjs) {		
			// Every sprite and text mesh under each object is collected once here, so SetAlpha can
			// fade them without searching again; components added later are not faded.
			foreach (tk2dBaseSprite sprite in obj.GetComponentsInChildren<tk2dBaseSprite>()) {
				alphaAnimationSprites.Add(sprite);			
			}
			foreach (tk2dTextMesh text in obj.GetComponentsInChildren<tk2dTextMesh>()) {
				alphaAnimationTexts.Add(text);			
			}		
		}
	}

	protected override void Start() {
		// The header and cells must exist first, because the hide call below acts on the cells
		// that CreateMenu registers with the slide animation.
		CreateHeader();
		CreateMenu();
		// 即非表示
		mSlideAnimController.Hide(0, false, null);
		// The screen stays invisible until Initialize starts the fade in.
		SetAlpha(0f);
		base.Start();
	}

	private void CreateHeader() {
		GameObject headerObject = Instantiate((UnityEngine.Object)headerPrefab) as GameObject;
		headerObject.transform.parent = gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;
		headerView = headerObject.GetComponent<ContentsHeaderViewController>();
		headerView.Build(this, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_gkr");
		headerView.SetOffset(-50f, 290f);
	}

	private void CreateMenu() {
		// Resets the scroll list before cells are added. Each cell is made from the shared
		// list-item prefab and receives the menu index i, which later identifies the tapped entry.
		mScrollController.Initialize();
		MenuFactory factory = MenuFactory.Instance;
		GuildMemberListModel memberModel = GuildManager.Instance.Members;
		for (int i = 0; i < menus.Length; ++i) {
			Menu menu = menus[i];
			// Item
			GameObject itemObj = factory.CreateCommonListItem();

			// Setting
			CommonListItemController listItem = itemObj.GetComponent<CommonListItemController>();
			listItem.Setup(menu.title, CommonListItemController.Size.Medium, i);
			// The inspector flag sets both the look and whether the cell reacts. Initialize and
			// RefreshGuildRequest later overwrite this for cells 0, 3, 5 and 6.
			listItem.SetEnable(menu.enable);
			// Disable
			UIScrollCellController cell = itemObj.GetComponent<UIScrollCellController>();
			cell.Disabled = !menu.enable;
			// ScrollController
			AddList(cell);
		}
		// 即非表示対象を追加
		mSlideAnimController.SetCell(mScrollController.CellArray);
	}

	/// <summary>
	/// Parents the cell under this view and sets this view as its targetObject before registering
	/// it with the scroll list.
	/// </summary>
	private void AddList(UIScrollCellController cell) {
		cell.gameObject.transform.parent = gameObject.transform;
		cell.targetObject = gameObject;
		mScrollController.AddCell(cell);
	}

	protected override void Initialize(int arg, bool animated) {
		base.Initialize(arg, animated);
		// A nonzero auto field means automatic acceptance; this sets isAuto, the button sprites
		// and the label before the list appears.
		SetAcceptionMode(GuildManager.Instance.Guild.auto != 0);
		// Stays locked until showedCallback runs after the slide-in.
		mScrollController.OnLock();
		headerView.Show(animated);
		RefreshGuildRequest(delegate() {
			// Dissolution (cell 5) is enabled only when the guild has exactly one member, while
			// MasterChange (cell 6) and Kicking (cell 3) are enabled for any other count. For
			// example, mCnt 4 disables dissolve and enables the other two. RecievedCellMessage
			// repeats these member checks on tap.
			GameObject item = mScrollController.CellArray[5] as GameObject;
			CommonListItemController listItem = item.GetComponent<CommonListItemController>();
			bool enable = GuildManager.Instance.Guild.mCnt == 1;
			listItem.SetEnable(enable);
			UIScrollCellController cell = item.GetComponent<UIScrollCellController>();
			cell.Disabled = !enable;
		
			item = mScrollController.CellArray[6] as GameObject;
			listItem = item.GetComponent<CommonListItemController>();
			enable = GuildManager.Instance.Guild.mCnt != 1;
			listItem.SetEnable(enable);
			cell = item.GetComponent<UIScrollCellController>();
			cell.Disabled = !enable;

			item = mScrollController.CellArray[3] as GameObject;
			listItem = item.GetComponent<CommonListItemController>();
			enable = GuildManager.Instance.Guild.mCnt != 1;
			listItem.SetEnable(enable);
			cell = item.GetComponent<UIScrollCellController>();
			cell.Disabled = !enable;

			// The slide-in and fade start only after the request succeeds, so a failed request
			// leaves the list hidden.
			mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, showedCallback);
			StartCoroutine(SpriteAppearProduction());

		}, delegate() {
			// Passed to the retry dialog as its alternative to retrying; it closes this screen.
			navigation.PopViewController();
		});
	}

	protected override void Finish(bool animated) {
		base.Finish(animated);
		mScrollController.Stop();
		mScrollController.OnLock();
		if (headerView != null) {
			headerView.Hide(animated);
		}
		// Unity cannot start a coroutine on an inactive object, so the fade out is skipped when
		// this view is already deactivated.
		if (gameObject.activeInHierarchy == true) {
			StartCoroutine(SpriteDisappearProduction());
		}
		// hidedCallBack unlocks the scroll list and ends the hide state once the slide-out
		// completes.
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

	/// <summary>
	/// Fetches pending join requests and updates cell 0 (Acception). The cell is enabled only when
	/// at least one request exists, and its title is the template formatted with the count, so 3
	/// requests gives the template with 3. whenEnd may be null; whenFailed goes to the retry
	/// dialog.
	/// </summary>
	private void RefreshGuildRequest(Action whenEnd,
	                                 Action whenFailed) {
		Action<bool> attempt = null;
		// The delegate is first assigned null because a lambda cannot read a variable inside that
		// variable's own initializer. This lets the retry dialog call attempt again with retry
		// true.
		attempt = delegate(bool retry) {
			GuildManager.Instance.RequestGuildGetRequests(delegate(GuildGetRequestsResultModel res){
				DialogManager.Instance.Hide(delegate(){
					int count = res.users.Length;
					GameObject item = mScrollController.CellArray[0] as GameObject;
					CommonListItemController listItem = item.GetComponent<CommonListItemController>();
					bool enable = 0 < count;
					listItem.SetEnable(enable);
					// Gives the cell GuildManager's notification count method as its updater.
					listItem.SetNotificationUpdater(GuildManager.Instance.GetNotificationCount);
					listItem.Title = string.Format(StringUtility.GUILD_ACCEPTION_TITLE_TMPL, count);
					UIScrollCellController cell = item.GetComponent<UIScrollCellController>();
					cell.Disabled = !enable;
					if(whenEnd != null)
						whenEnd.Invoke();
					return;
				});
				return;
			}, delegate(WWW_ERROR_CODE errorCode){
				DialogManager.Instance.Hide(delegate(){
					DialogManager.Instance.ShowRetryDialog(
						StringUtility.ERROR_COMMUNICATION_TITLE,
						StringUtility.COMMUNICATION_RETRY,
						errorCode,
						delegate(){
						attempt.Invoke(true);
						return;
					},
						whenFailed, true);
					return;
				});
				return;
			},
				delegate(){
				// The third callback shows the loading dialog; the success and error paths both
				// hide it before doing anything else.
				DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
				return;
			},  retry, 0f);
			return;
		};
		attempt.Invoke(false);
	}

	/// <summary>
	/// Tap handler for menu cells, ignored while a show or hide animation runs. The cell's Index is
	/// its position in menus.
	/// </summary>
	public void RecievedCellMessage(GameObject obj) {
		if(IsAnimation()) return;
		CommonListItemController listItem = obj.GetComponent<CommonListItemController>();
		int index = listItem.Index;
		Menu menu = menus[index];
		if(menu.type == Type.NameChange) {
			DialogManager.Instance.ShowGuildNameDialog(
				StringUtility.GUILD_CHANGE_NAME_TITLE,
				StringUtility.GUILD_CHANGE_NAME_EXPLAIN,
				StringUtility.GUILD_CHANGE_NAME_YES,
				StringUtility.BACK,
				delegate(string guildName){
					// The rename request is sent only after the name dialog returns a name.
					// Success just shows a confirmation, and a retry resends the same name.
					Action<bool> attempt = null;
					attempt = delegate(bool retry) {
						DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
						GuildManager.Instance.RequestGuildChangeName(guildName, delegate(){
							DialogManager.Instance.Hide(delegate(){
								DialogManager.Instance.ShowSimpleDialog(
									StringUtility.GUILD_NAME_CHANGE_SUCCESS,
									StringUtility.YES,
									null, true);
								return;
							});
							return;
						}, delegate(WWW_ERROR_CODE errorCode){
							DialogManager.Instance.Hide(delegate(){
								DialogManager.Instance.ShowRetryDialog(
									StringUtility.ERROR_COMMUNICATION_TITLE,
									StringUtility.COMMUNICATION_RETRY,
									errorCode,
									delegate(){
										attempt.Invoke(true);
										return;
									},
									null, true);
								return;
							});
							return;
						}, retry);
						return;
					}; 
					attempt.Invoke(false);	
					return;
				}, true);
		} else if(menu.type == Type.Dissolution) {
			// Dissolving requires the guild to be down to one member, matching the cell state set
			// in Initialize; with 2 or more members the tap does nothing.
			if(1 < GuildManager.Instance.Guild.mCnt) {
				return;
			}
			DialogManager.Instance.ShowMenuDialog(
				StringUtility.GUILD_DISSOLVE_TITLE,
				StringUtility.GUILD_DISSOLVE_EXPLAIN,
				StringUtility.YES,
				StringUtility.NO,
				delegate(){
					Action<bool> attempt = null;
					attempt = delegate(bool retry) {
						DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
						GuildManager.Instance.RequestGuildDissolve(delegate(){
							DialogManager.Instance.Hide(delegate(){
								DialogManager.Instance.ShowSimpleDialog(
									StringUtility.GUILD_DISSOLVE_SUCCESS,
									StringUtility.YES,
									delegate(){
										GameObject newViewObject = MenuFactory.Instance.CreateGuildNewView();
										UIViewController newViewController = newViewObject.GetComponent<UIViewController>();
										// After a dissolve the navigation root is replaced by the
										// new-guild view instead of popping back into guild
										// screens.
										navigation.ChangeRootViewController(newViewController, Vector3.zero, true);
										return;
									}, true);
								return;
							});
							return;
						}, delegate(WWW_ERROR_CODE errorCode){
							DialogManager.Instance.Hide(delegate(){	
								// This server-reported failure is not retried: WWWManager is
								// cleared, a failure message is shown and the screen closes. Other
								// errors offer a retry.
								if(errorCode == WWW_ERROR_CODE.GuildMasterDissolveFailed){
									WWWManager.Instance.Clear();
									DialogManager.Instance.ShowSimpleDialog(
										StringUtility.GUILD_DISSOLVE_FAILED,
										StringUtility.YES,
										delegate(){
											navigation.PopViewController();
											return;
										}, true);
								}else{
									DialogManager.Instance.ShowRetryDialog(
										StringUtility.ERROR_COMMUNICATION_TITLE,
										StringUtility.COMMUNICATION_RETRY,
										errorCode,
										delegate(){
										attempt.Invoke(true);
										return;
									},
										null, true);
								}
								return;
							});
							return;
						}, retry);
						return;
					}; 
					attempt.Invoke(false);
					return;
				}, true);
		} else if(menu.type == Type.Kicking ) {
			// Kicking and master change need at least one other member, so with mCnt 1 or 0 the
			// tap is ignored.
			if(GuildManager.Instance.Guild.mCnt <= 1) {
				return;
			}
			GameObject viewPrefab = menus[index].viewPrefab;
			CreateView(viewPrefab);
		} else if(menu.type == Type.MasterChange) {
			if(GuildManager.Instance.Guild.mCnt <= 1) {
				return;
			}
			GameObject viewPrefab = menus[index].viewPrefab;
			CreateView(viewPrefab);
		} else if(menu.type == Type.Acception) {
			// The cell is disabled when RefreshGuildRequest found no pending requests.
			if(!listItem.IsEnable) {
				return;
			}
			GameObject viewPrefab = menus[index].viewPrefab;
			CreateView(viewPrefab);
		} else if (menu.type == Type.Invitation) {
			// Invitation also stops with a message when the guild is full instead of opening its
			// view.
			if (!listItem.IsEnable) {
				return;
			} else if(GuildManager.Instance.Guild.IsMemberFull) {
				DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_MEMBER_FULL, StringUtility.YES, null, true);
				return;
			}
			GameObject viewPrefab = menus[index].viewPrefab;
			CreateView(viewPrefab);
		} else {
			// Any other entry, such as InvitationList, opens its view without checks.
			GameObject viewPrefab = menus[index].viewPrefab;
			CreateView(viewPrefab);
		}
	}

	public void RecievedCellLongMessage(GameObject obj) {
		if(IsAnimation()) return;
	}

	public void ChangeMessage() { }
	public void TopMessage() { 
		if(IsAnimation()) return;
		mScrollController.Top();
	}

	private void ChangeListShowCallBack() {
		mScrollController.OffLock();
	}

	private void SetAlpha(float alpha) {
		foreach(tk2dBaseSprite s in alphaAnimationSprites) {
			Color col = s.color;
			s.color = new Color(col.r, col.g, col.b, alpha);	
		}
		foreach(tk2dTextMesh t in alphaAnimationTexts) {
			Color col = t.color;
			t.color = new Color(col.r, col.g, col.b, alpha);	
			// A tk2d text mesh shows its new colour only after Commit rebuilds it; the sprites
			// above need no such call.
			t.Commit();
		}
	}
	

	/// <summary>
	/// Fades from 0 to 1 over SpriteAppearProductionTime. At 0.04 s per frame, alpha goes 0, 0.4,
	/// 0.8; then time reaches 0.12 and the loop ends. The final SetAlpha(1f) is needed because the
	/// last value inside the loop stays below 1.
	/// </summary>
	private IEnumerator SpriteAppearProduction(Action whenEnd = null) {
		float time = 0f;
		while(time < SpriteAppearProductionTime) {
			SetAlpha(time / SpriteAppearProductionTime);
			yield return null;
			time += Time.deltaTime;
		}
		SetAlpha(1f);
		if(whenEnd != null)
			whenEnd.Invoke();
	}
	
	private IEnumerator SpriteDisappearProduction(Action whenEnd = null) {
		float time = 0f;
		
		while(time < SpriteDisappearProductionTime) {	
			// Mirrors the appear fade: alpha is 1 on the first frame and falls toward 0, and
			// SetAlpha(0f) afterwards makes sure everything ends fully hidden.
			float alpha = 1f - time / SpriteDisappearProductionTime;			
			
			SetAlpha(alpha);
			
			yield return null;
			time += Time.deltaTime;
		}
		SetAlpha(0f);
		if(whenEnd != null)
			whenEnd.Invoke();
	}

	private void IndividualMessage(GameObject obj) {
		// A request is sent only when the mode actually changes. isAuto stays true until
		// Initialize sets it from the server.
		if(!isAuto) return;
		MenuManager.Instance.PlaySeDecide();
		GuildAutoRequest(false);
	}

	private void AutoMessage(GameObject obj) {
		if(isAuto) return;
		MenuManager.Instance.PlaySeDecide();
		GuildAutoRequest(true);
	}

	/// <summary>
	/// Asks the server to switch the acceptance mode; the local mode and buttons change only on
	/// success. On GuildAutoRequestFailed, WWWManager is cleared and, after the message, the
	/// request list is fetched again, leaving the screen if that fetch fails. Other errors offer a
	/// retry.
	/// </summary>
	private void GuildAutoRequest(bool _isAuto) {
		Action<bool> attempt = null;
		attempt = delegate(bool retry) {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
			GuildManager.Instance.RequestGuildAutoRequest(_isAuto, delegate(){
				DialogManager.Instance.Hide(delegate(){
					SetAcceptionMode(_isAuto);
					string mode = _isAuto ? StringUtility.GUILD_ACCEPT_AUTO : StringUtility.GUILD_ACCEPT_MANUAL;
					DialogManager.Instance.ShowSimpleDialog(
						string.Format(StringUtility.GUILD_ACCEPT_POLICY_CHANGED, mode),
						StringUtility.YES, null, true);
					return;
				});
				return;
			}, delegate(WWW_ERROR_CODE errorCode){
				DialogManager.Instance.Hide(delegate(){
					if(errorCode == WWW_ERROR_CODE.GuildAutoRequestFailed){
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(
							StringUtility.GUILD_AUTO_REQUEST_FAILED,
							StringUtility.OK,
							delegate(){
								RefreshGuildRequest(null, delegate(){
									navigation.PopViewController();
									return;
								});
								return;
							}, true);
					}else{
						DialogManager.Instance.ShowRetryDialog(
							StringUtility.ERROR_COMMUNICATION_TITLE,
							StringUtility.COMMUNICATION_RETRY,
							errorCode,
							delegate(){
							attempt.Invoke(true);
							return;
						},
							null, true);
					}
					return;
				});
				return;
			}, retry);
			return;
		};
		attempt.Invoke(false);
	}

	private void AcceptMessage(GameObject obj) {
	}
	
	private void RecruitListMessage(GameObject obj) {
	}
	
	private void RecruitMessage(GameObject obj) {
	}
	
	private void KickMessage(GameObject obj) {
	}

	private void ChangeNameMessage(GameObject obj) {
	}

	/// <summary>
	/// A menu entry without a prefab does nothing when tapped.
	/// </summary>
	private void CreateView(GameObject prefab) {
		if(prefab != null) {
			GameObject viewObject = Instantiate((UnityEngine.Object)prefab) as GameObject;
			viewObject.SetActive( false );
			UIViewController viewController = viewObject.GetComponent<UIViewController>();
			navigation.PushViewController(viewController, Vector3.zero, true);
		}
	}

	/// <summary>
	/// Current acceptance mode; only SetAcceptionMode writes it.
	/// </summary>
	private bool isAuto = true;

	/// <summary>
	/// Gives the two buttons opposite sprite variants for the chosen mode and rewrites the label
	/// with that mode's name.
	/// </summary>
	private void SetAcceptionMode(bool _isAuto) {
		this.isAuto = _isAuto;
		if(isAuto) {
			individualButton.spriteId = individualButton.GetSpriteIdByName("mbg_b_koberu_b");
			autoButton.spriteId = autoButton.GetSpriteIdByName("mbg_b_jidou_a");
			configureLabel.Text = string.Format(StringUtility.GUILD_ACCEPT_MODE, StringUtility.GUILD_ACCEPT_MODE_AUTO);
		} else {
			individualButton.spriteId = individualButton.GetSpriteIdByName("mbg_b_koberu_a");
			autoButton.spriteId = autoButton.GetSpriteIdByName("mbg_b_jidou_b");
			configureLabel.Text = string.Format(StringUtility.GUILD_ACCEPT_MODE, StringUtility.GUILD_ACCEPT_MODE_INDIVIDUAL);
		} 
	}
}
