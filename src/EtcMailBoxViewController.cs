/*
 * Shows the mailbox as a slide-animated scroll list of mail items, newest first. On each
 * Initialize the mail list is refreshed through MenuManager.CheckMail and then rebuilt, and the
 * scroll view stays locked until the slide-in finishes. Tapping a mail opens its dialog. When the
 * dialog closes, an unclaimed bonus is requested from the server, with retry on communication
 * errors, and the mail is marked read. Reward units that are new are then shown one after another
 * as cut-in overlays before the battle-ticket tutorial check runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class EtcMailBoxViewController : UIViewController , IContentsHeaderView
{
	private const string TAG = "EtcMailBoxViewController";

	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;
	
	public GameObject noticeLabelObj;
	private UIShadowTextController noticeLabel;
	
	public GameObject unitGetCutInViewPrefab;
	private UnitGetCutinViewController unitGetCutInView;
	
	//スライドアニメ
	private UISlideAnimController mSlideAnimController;
	
	//リスト表示窓
	private UIScrollViewController mScrollController;
	
	private AlphaAnimationController alphaAnimation;		//フェードアニメ
	
	/// <summary>
	/// Created once in Init and used to load unit asset bundles for the reward cut-ins.
	/// </summary>
	private AssetBundleHelper assetHelper;
	
	private bool isInitialized;
	
	
	
	protected override void Awake()
	{
		base.Awake();
		
		mSlideAnimController = GetComponent<UISlideAnimController>();
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();
		alphaAnimation = GetComponent<AlphaAnimationController>();
	}
	
	private void Init()
	{
		CreateHeader();
		noticeLabelObj.SetActive(false);
		assetHelper = AssetBundleHelper.Create(gameObject);
	}
	
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		
		//最初の１回だけ処理を実行する
		if(!isInitialized)
		{
			Init();
			isInitialized = true;
		}
		// The header always appears with animation here, whatever the animated argument is.
		headerView.Show(true);
		// Locks scrolling so the list cannot be moved during the fade and slide; showedCallback
		// unlocks it.
		mScrollController.OnLock();
		alphaAnimation.StartAppear();
		
		//CreateItemsの前にCheckMail内でメールを更新するか、CreateItems後にRenewalMailIconを呼ぶ、
        //CreateItemsを呼ぶと、MenuManagerのメール数での取り扱いが消えるため、送信ボタンなどが取り残される
        MenuManager.Instance.CheckMail(() => {
			// The list is rebuilt only after the mail refresh has finished and the loading dialog
			// is hidden, so the cells reflect the updated mail count.
			DialogManager.Instance.Hide(() => {
            	CreateItems();
            	// Slides in from index 0; showedCallback runs when the animation completes.
            	mSlideAnimController.Show(0, true, showedCallback);
			});
		});
	}

	//完了してmScrollControllerのロック解除
	void showedCallback()
	{
		mScrollController.OffLock();
		FinishShowAnimation();
	}
	
	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		if(headerView != null) headerView.Hide(animated);
		alphaAnimation.StartDisappear();
		mScrollController.OnLock();
		// Slides out starting from the cell currently at the top of the scroll view, so the
		// visible cells are the ones that animate.
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallBack);
	}
	
	//完了してmScrollControllerのロック解除
	void hidedCallBack()
	{
		mScrollController.OffLock();
		FinishHideAnimation();
	}
	
	private void CreateHeader()
	{
		GameObject clone = Instantiate(headerPrefab) as GameObject;
		clone.transform.parent = gameObject.transform;
		clone.transform.localPosition = Vector3.zero;
		
		headerView = clone.GetComponent<ContentsHeaderViewController>();
		
		headerView.Build(this);
		headerView.SetTilte("meo_f_osb");
		
		headerView.SetOffset(-50, 290);
	}
	
	
	private void CreateItems()
	{
		// Resets the scroll view before cells are added, since this method runs on every
		// Initialize.
		mScrollController.Initialize();

		var listMail = MenuManager.Instance.Mails;
		MailModel[] mailArray = new MailModel[listMail.Count];
		listMail.Values.CopyTo(mailArray, 0);
		
		//ソート
	    var itemMailArrayList = new List<MailModel>(mailArray);
 		// Sorts by createdAt descending; each createdAt must parse as a long.
 		itemMailArrayList.Sort(delegate(MailModel a, MailModel b) {
	        // Compares b to a, so larger values come first: createdAt values 200 and 100 give the
	        // mail with 200 first. A value that does not parse makes long.Parse throw.
	        return long.Parse(b.mail.createdAt).CompareTo(long.Parse(a.mail.createdAt));
	    });

		foreach(MailModel mail in itemMailArrayList)
		{
			// Each sorted mail gets a new cell that is parented under this view and appended to
			// the scroll view in sort order.
			GameObject clone  = MenuFactory.Instance.CreateEtcMailItem();
			
			
			MailItemController cell = clone.GetComponent<MailItemController>();
			cell.Setup(mail);
			
			clone.transform.parent = gameObject.transform;
			
			UIScrollCellController cellController = clone.GetComponent<UIScrollCellController>();
			cellController.targetObject = gameObject;
			
			mScrollController.AddCell(cellController);
		}
		
		
		mSlideAnimController.SetCell(mScrollController.CellArray);
		// Places the new cells in their hidden positions so the later Show can slide them in.
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex());

		noticeLabelObj.SetActive(false);
		// With no mail the notice label shows the empty-list text; otherwise it stays hidden from
		// the line above.
		if(mScrollController.CellArray.Count == 0)
		{
			noticeLabelObj.SetActive(true);
			noticeLabel.Text = StringUtility.MAIL_LIST_EMPTY;
		}
	}
	
	private void RecievedMessage(GameObject obj)
	{
		if(IsAnimation())
		{
			return;
		}
		
		var ctrl = obj.GetComponent<MailItemController>();
		var mail = ctrl.GetModel();

		// The bonus handling runs in the callback that follows the mail dialog.
		DialogManager.Instance.ShowMailDialog(mail, delegate() {
			if (mail.HasBonus && !mail.HasReceived)
			{
				int unitCount = mail.BonusUnitCount;
				if (unitCount > 0)
				{
					int cur = UserManager.Instance.User.UnitCount;
					// Leaves room for every bonus unit: with MonMax 100 and 3 bonus units, max is
					// 97, so a user holding 98 units gets the box-limit dialog with 1 (98 - 97)
					// and no request is sent.
					int max = UserManager.Instance.User.MonMax - unitCount;	//モンスターを受け取れるかで警告を出す（ボックスモンスター用）
					if (cur > max)
					{
						DialogManager.Instance.ShowUnitBoxLimitDialog(cur - max, UnitBoxLimitType.Info);
						return;
					}
				}
				// Declared as null first so the delegate can call itself from the retry dialog;
				// retry is false on the first request and true on each retry.
				Action<bool> attempt = null;
				attempt = delegate(bool retry) {
					DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
					MenuManager.Instance.RequestBonusReceive(mail.mail.id, delegate(BonusReceiveResultModel res) {
						DialogManager.Instance.Hide(delegate() {
							// Marks the mail read once, clears the cell's new flag and saves it,
							// so a mail that was already read is not saved again.
							if (!mail.hasRead)
							{
								ctrl.IsNew = false;
								mail.hasRead = true;
								MenuManager.Instance.SaveMail(mail);
							}
							DialogManager.Instance.ShowSimpleDialog(StringUtility.MAIL_REWARD_RECEIVED, StringUtility.OK, delegate() {
                                // New units are shown only after the reward dialog is confirmed,
                                // and the tutorial check runs after the last unit.
                                ShowNewUnit(res.units, delegate(){
                                    MenuManager.Instance.CheckBattleTicketTutorial();
                                });
							});
						});
					}, delegate(WWW_ERROR_CODE errorCode) {
						DialogManager.Instance.Hide(delegate() {
							// These three bonus errors clear the pending request, mark the mail
							// read and show a message. They do not retry.
							if (errorCode == WWW_ERROR_CODE.MailBonusNoInformation) {
                                WWWManager.Instance.Clear();
								if (!mail.hasRead)
								{
									ctrl.IsNew = false;
									mail.hasRead = true;
									MenuManager.Instance.SaveMail(mail);
								}
								DialogManager.Instance.ShowSimpleDialog(StringUtility.MAIL_REWARD_RECEIVED, StringUtility.OK, null);
							} else if (errorCode == WWW_ERROR_CODE.MailBonusAlreadyReceived) {
                                WWWManager.Instance.Clear();
								if (!mail.hasRead)
								{
									ctrl.IsNew = false;
									mail.hasRead = true;
									MenuManager.Instance.SaveMail(mail);
								}
								DialogManager.Instance.ShowSimpleDialog(StringUtility.MAIL_BONUS_ALREADY_RECEIVED, StringUtility.OK, null);
							} else if (errorCode == WWW_ERROR_CODE.MailBonusAlreadyExpired) {
                                WWWManager.Instance.Clear();
								if (!mail.hasRead)
								{
									ctrl.IsNew = false;
									mail.hasRead = true;
									MenuManager.Instance.SaveMail(mail);
								}
								DialogManager.Instance.ShowSimpleDialog(StringUtility.MAIL_BONUS_ALREADY_EXPIRED, StringUtility.OK, null);
							} else if (errorCode == WWW_ERROR_CODE.StaminaDrugLimitOver) {
                                WWWManager.Instance.Clear();
								DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_DRUG_LIMIT, StringUtility.OK, null);
							} else {
								// Any other error offers a retry, which sends the same request
								// again with retry set to true.
								DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate() {
									attempt(true);
								});
							}
						});
					}, retry);
				};
				attempt(false);
			} else {
                // Mail with no bonus, or with a bonus already received, is only marked read.
                if (!mail.hasRead)
                {
                    ctrl.IsNew = false;
                    mail.hasRead = true;
                    MenuManager.Instance.SaveMail(mail);
                }
            }
		});
		
	}

	public void ChangeMessage()
	{
	}
	
	public void TopMessage()
	{
		if(IsAnimation())
		{
			return;
		}
		mScrollController.Top();
	}
	
	private GameObject CreateNewUnitInfo()
	{
		GameObject clone = Instantiate(unitGetCutInViewPrefab) as GameObject;
		// Overwrites unitGetCutInView each time, so the SetUp call that follows applies to the
		// clone just created.
		unitGetCutInView = clone.GetComponent<UnitGetCutinViewController>();
		return clone;
	}
	/// <summary>
	/// Walks through units one at a time. Only non-null units flagged IsNew get an overlay, and the
	/// next unit is taken only when that overlay's close callback fires. For example, units [new,
	/// old, new] give two overlays in turn and then whenEnd. A null or empty array calls whenEnd at
	/// once.
	/// </summary>
	private void ShowNewUnit(AddUnitModel[] units, Action whenEnd)
	{
		if (units == null || units.Length == 0) {
			if (whenEnd != null) {
				whenEnd();
			}
			return;
		}
		int cnt = 0;
		Action attempt = null;
		attempt = delegate() {
			// cnt equal to the array length means every unit has been handled, so whenEnd runs
			// once and the chain ends.
			if (cnt == units.Length) {
				if (whenEnd != null) {
					whenEnd();
				}
				return;
			}
			
			var unit = units[cnt];
			if (unit != null && unit.IsNew) {
				OverlayManager.Instance.ShowOverlay(delegate(Action<GameObject> start) {
					// The cut-in is created only after the unit's asset bundle has loaded, and
					// then it is handed to the overlay through start.
					assetHelper.LoadUnitAssetBundle(unit.mid, delegate(int mid) {
						GameUtility.Assert(mid == unit.mid, TAG, "incorrect");
						GameObject prefab = CreateNewUnitInfo();
						unitGetCutInView.SetUp(unit.muid, false, false);
						start(prefab);
					});
				}, delegate() {
					++cnt;
					attempt();
				});
			} else {
				++cnt;
				attempt();
			}
		};
		attempt();
	}
}
