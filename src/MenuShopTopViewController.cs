/*
 * Builds the shop's top menu and runs the three flows its buttons start. Start creates a header,
 * hands the button prefabs to the slide animator and hides them at once, so that Initialize and
 * Finish can later slide the header and buttons in and out. Each of those slides ends by reporting
 * through FinishShowAnimation or FinishHideAnimation. A button press arrives as an index in
 * RecievedMessage and leads to the stone shop behind an age check, to stamina recovery by seed
 * item or stone, or to monster box extension. Both server flows show a loading dialog and call
 * MenuManager. They hide that dialog before any result, clear WWWManager on the known error codes
 * and retry through a self-calling attempt delegate.
 */
using UnityEngine;

public class MenuShopTopViewController : UIViewController
{
	const string TAG = "MenuShopTopViewController";

	/// Visible
	public GameObject headerPrefab;
	ContentsHeaderViewController headerView;
	public GameObject ShopStonePrefab;
	public GameObject[] buttonPrefabs;

	/// <summary>
	/// Fetched from this same GameObject in Awake, and used by Start, Initialize and Finish, so the
	/// component must be present before any of them run.
	/// </summary>
	UISlideAnimController mSlideAnimController;

	#region private method
	protected override void Awake()
	{
		base.Awake();
		mSlideAnimController = GetComponent<UISlideAnimController>();
	}

	/// <summary>
	/// The header must exist before Initialize shows it. Hide(0,false) puts the button cells in
	/// their hidden state with no animation, so the later Show(0, animated, ...) has somewhere to
	/// slide them from. base.Start runs after both are set up.
	/// </summary>
	protected override void Start()
	{
		//ヘッダーを作る
		CreateHeader();
		
		//ボタンをセットする
		SetButtons();
		
		// 表示時のスライドアニメーション
		mSlideAnimController.Hide(0,false);
		
		base.Start();
	}

	//ヘッダーを生成
	void CreateHeader()
	{
		// The header is parented to this view at its local origin, and SetOffset then moves it to
		// its final place.
		var obj = Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;

		// build
		headerView = obj.GetComponent<ContentsHeaderViewController>();
		headerView.Build();

		// position
		headerView.SetOffset(-50, 290);

		// text
		headerView.SetTilte("ms_f_shp");

	}
	
	//ボタンを生成
	void SetButtons()
	{
		//B01用に一時退避
		mSlideAnimController.SetCell(buttonPrefabs);
	}
	#endregion
	
	#region override
	/// <summary>
	/// headerView is used with no null check here, so this relies on Start having already run
	/// CreateHeader.
	/// </summary>
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		// header
		headerView.Show(animated);
		mSlideAnimController.Show(0, animated, showedCallback);
	}
	
	/// <summary>
	/// The null check lets Finish run even when Start has not yet created the header. The slide-out
	/// still runs and still reports completion through hidedCallBack.
	/// </summary>
	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		
		// header
		if (headerView != null)
		{
			headerView.Hide(animated);
		}

		mSlideAnimController.Hide(0, animated, hidedCallBack);
	}
	
	void showedCallback()
	{
		FinishShowAnimation();
	}
	
	void hidedCallBack()
	{
		FinishHideAnimation();
	}
	
	// 各ボタンタッチ時処理
	public void RecievedMessage(int index)
	{
		// Taps are ignored while a show or hide slide is running.
		if (IsAnimation())
		{
			return;
		}
		
		// The array's order fixes the meaning of the button index: 0 opens the stone shop check, 1
		// opens stamina and 2 opens the box extension. Any other index throws
		// IndexOutOfRangeException.
		MenuUnitTopViewHandler[] handlers =
		{
			this.ConfirmShopStoneView,
			this.CreateShopStaminaView,
			this.CreateShopExtraBoxView,
		};
		
		handlers[index]();
	}

	delegate void MenuUnitTopViewHandler();
	#endregion
	
	#region private method
	//ストーンへの年齢確認用ダイアログを用意する
	void ConfirmShopStoneView()
	{
		// The first two callbacks of ShowPurchaseDialog open a further confirmation and set
		// AgeType (Under16 or Under20) only when that is accepted. The third callback sets Over20
		// and opens the shop with no extra confirmation.
		DialogManager.Instance.ShowPurchaseDialog(()=>{
			DialogManager.Instance.ShowMenuDialog(
				StringUtility.PUCHASE_CONFIRM_TITLE,
				StringUtility.PUCHASE_CONFIRM_EXPLAIN,
				StringUtility.YES,
				StringUtility.NO,
				()=>{
					MenuManager.Instance.AgeType = GameUtility.AgeType.Under16;
					CreateShopStoneView();
				});
		}, ()=>{
			DialogManager.Instance.ShowMenuDialog(
				StringUtility.PUCHASE_CONFIRM_TITLE,
				StringUtility.PUCHASE_CONFIRM_EXPLAIN,
				StringUtility.YES,
				StringUtility.NO,
				()=>{
					MenuManager.Instance.AgeType = GameUtility.AgeType.Under20;
					CreateShopStoneView();
				});
		}, ()=>{
			MenuManager.Instance.AgeType = GameUtility.AgeType.Over20;
			CreateShopStoneView();
		});
	}
	
	//ストーンショップビューを生成する
	void CreateShopStoneView()
	{
		// The new view is pushed onto the shared navigation stack with animation and no completion
		// callback.
		var obj = Instantiate(ShopStonePrefab) as GameObject;
		var ctrl = obj.GetComponent<UIViewController>();

		// change view
		navigation.PushViewController(ctrl, Vector3.zero, true, null);
	}
	
	//スタミナ回復アクション(ストーン or ドーピングの種)
	void RequestRecoverStamina(bool useDrug)
	{	
		// attempt is declared as null first so that the lambda can refer to itself. The retry
		// dialog calls attempt(true), which reposts the same request with the retry flag set.
		System.Action<bool> attempt = null;
		attempt = (retry) =>
		{
			// loading
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
			
			// API
			MenuManager.Instance.RequestRecoverStamina(useDrug, ()=>
			{
				// retry処理中のloadingが一瞬表示されるので
				DialogManager.Instance.Hide(()=>{
					// api success
					DialogManager.Instance.ShowSimpleDialog(
						StringUtility.STAMINA_RECOVER_SUCCESS,
						StringUtility.YES);
					
				});
			}, (errorCode)=>{
				// retry処理中のloadingが一瞬表示されるので
				DialogManager.Instance.Hide(()=>{
					// The three known error codes clear WWWManager and show a fixed message, which
					// ends the flow. Any other code falls through to the retry dialog.
					if (errorCode == WWW_ERROR_CODE.RecoverStaminaLackOfMstone) {
						// MSTONE AR
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(
							StringUtility.ERROR_LACK_OF_MSTONE,
							StringUtility.YES);
						
					} else if (errorCode == WWW_ERROR_CODE.RecoverStaminaLackOfDrug) {
						// DRUG AR
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(
							StringUtility.ERROR_LACK_OF_DRUG,
							StringUtility.YES);
					} else if (errorCode == WWW_ERROR_CODE.RecoverStaminaFull) {
						// 回復量が多すぎてオーバーフロー
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(
							StringUtility.STAMINA_RECOVER_ERROR_FULL,
							StringUtility.YES);
					} else {
						// COMMUNICATION ERR
						var explain = StringUtility.COMMUNICATION_RETRY;
						DialogManager.Instance.ShowRetryDialog(
							StringUtility.ERROR_COMMUNICATION_TITLE,
							explain,
							errorCode,
							()=>{
								attempt(true);
							});
					}
				});
			}, retry);
		};

		// 開始
		attempt(false);  
	}
	
	//スタミナショップビューを生成する
	void CreateShopStaminaView()
	{
		// When stamina is full, only this dialog is shown and the recover dialog below is not opened.
		if (UserManager.Instance.IsStaminaMax())
		{
			// When stamina is already full, only this message appears and no request is made.
			DialogManager.Instance.ShowSimpleDialog(
				StringUtility.STAMINA_RECOVER_ERROR_FULL,
				StringUtility.OK);
			return;
		}
		// The explanation text is filled with the stone cost and the seed count from
		// GetStaDrugInView.
		var explain = string.Format(StringUtility.STAMINA_RECOVER_EXPLAIN, GameUtility.COST_RECOVER_STAMINA_STONE, UserManager.Instance.GetStaDrugInView());
		// The back button gets a null callback. The drug and stone callbacks both go to
		// RequestRecoverStamina and differ only in useDrug.
		DialogManager.Instance.Show3ButtonDialog(
			StringUtility.STAMINA_RECOVER_TITLE, 
			explain,
			StringUtility.BACK, 
			StringUtility.DRUG_NAME, 
			StringUtility.STONE_NAME,
			true,
			UserManager.Instance.StaDrugConsumable(),// 種アイテムが消費可能かを判定する
			true,
			null,
			()=>{
				//スタミナドーピングの種
				this.RequestRecoverStamina(true);
			},()=>{
				//マスタストーン
				if (UserManager.Instance.StoneConsumable(GameUtility.COST_RECOVER_STAMINA_STONE))
				{
					// Stones are checked on the client first. When there are too few, a yes/no
					// dialog offers to buy more, and accepting goes into the same age-check flow
					// as the stone button.
					this.RequestRecoverStamina(false);
				}
				else
				{
					DialogManager.Instance.ShowYesNoDialog(
						StringUtility.DIALOG_LACK_OF_MSTONE_TITLE, 
						StringUtility.DIALOG_LACK_OF_MSTONE_EXPLAIN, 
						StringUtility.PURCHASE_MSTONE_YES, 
						StringUtility.NO, 
						()=>{
							ConfirmShopStoneView();
						},
						null,
						true);
					
				}
			});
	}
	
	//モンスターボックス拡張ビューを生成する
	void CreateShopExtraBoxView()
	{
		// 拡張できるか
		if (GameUtility.EXT_MONSTER_BOX_LIMIT <= UserManager.Instance.GetMonMax())
		{
			// err 2: 上限
			DialogManager.Instance.ShowSimpleDialog(
				StringUtility.ERROR_MONSTER_BOX_LIMIT,
				StringUtility.YES);
			return;
		}
		else if(UserManager.Instance.StoneConsumable(GameUtility.COST_EXT_MONSTER_BOX_STONE) == false)
		{
			// err 3: MSTONE不足
			DialogManager.Instance.ShowSimpleDialog(
				StringUtility.ERROR_LACK_OF_MSTONE,
				StringUtility.YES);
			return;
		}


		// dialog
		var explain = string.Format(StringUtility.BOX_EXTEND_EXPLAIN, GameUtility.COST_EXT_MONSTER_BOX_STONE, GameUtility.EXT_MONSTER_BOX_NUM, UserManager.Instance.GetMonMax());

		// Unlike the stamina flow, attempt reopens the confirmation dialog. A retry therefore asks
		// the user to confirm again before it resends with retry set to true.
		System.Action<bool> attempt = null;
		attempt = (retry) =>
		{
			DialogManager.Instance.ShowMenuDialog(
				StringUtility.BOX_EXTEND_TITLE, 
				explain,
				StringUtility.YES, 
				StringUtility.NO,
				()=>{
					// 拡張を決定した
					
					// loading
					DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);

					// API
					MenuManager.Instance.RequestExtMonsterBox((res)=>{
						// retry処理中のloadingが一瞬表示されるので
						DialogManager.Instance.Hide(()=>{
							// GetMonMax is read inside the success callback, after the response
							// arrives, rather than from the earlier explain text.
							DialogManager.Instance.ShowSimpleDialog(
								string.Format(StringUtility.BOX_EXTEND_SUCCESS, UserManager.Instance.GetMonMax()),
								StringUtility.YES);
						});
					}, (errorCode)=>{
						// retry処理中のloadingが一瞬表示されるので
						DialogManager.Instance.Hide(()=>{
							// A lack of stones or the box limit clears WWWManager and ends with a
							// message. Any other code offers a retry.
							if (errorCode == WWW_ERROR_CODE.ExtendBoxLackOfMstone)
							{
								// ERR 1: MSTONE足りないよ
								WWWManager.Instance.Clear();
								DialogManager.Instance.ShowSimpleDialog(
									StringUtility.ERROR_LACK_OF_MSTONE,
									StringUtility.YES);
							}
							else if (errorCode == WWW_ERROR_CODE.ExtendBoxLimit)
							{
								// ERR 2: BOX拡張上限に達している
								WWWManager.Instance.Clear();
								DialogManager.Instance.ShowSimpleDialog(
									StringUtility.ERROR_MONSTER_BOX_LIMIT,
									StringUtility.YES);
							}
							else
							{
								// ERR 3: 通信エラー
								var retryExplain = StringUtility.COMMUNICATION_RETRY;
								DialogManager.Instance.ShowRetryDialog(
									StringUtility.ERROR_COMMUNICATION_TITLE,
									retryExplain,
									errorCode,
									()=>{
										attempt(true);
									});
							}
						});
							
					}, retry);
				}, true);
		};

		// 開始
		attempt(false);
	}
	#endregion
}
