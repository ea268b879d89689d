/*
 * Lists the user's units for selling. On the first Initialize it builds the header and one cell
 * per unit, then sorts the list. Tapping a cell adds it to or removes it from a selection of at
 * most 10. Each change updates the count, the running total price and the sell button. A long
 * press opens the unit's detail view, and closing it refreshes the cell's favorite and disabled
 * state. Selling asks for confirmation, posts the selected uids with retry, and then removes the
 * sold cells. Input stays locked from the start of each slide until its callback unlocks it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitSellListViewController : UIViewController
{
	/// <summary>
	/// Writing to this property enables the sell button, and false disables it.
	/// </summary>
	public bool ButtonEnable
	{
		set { sellButton.Disable = !value; }
	}

	const string TAG = "UnitBoxListViewController";

	/// Visible
	public GameObject headerPrefab;
	ContentsHeaderViewController headerView;

	public GameObject sortButtonObj;
	tk2dSprite sortButton;

	public GameObject sellButtonObj;
	tk2dUIButton sellButton;

	public GameObject ownedNumObj;
	UIShadowTextController ownedNum;

	public GameObject selectedNumObj;
	UIShadowTextController selectedNum;

	public GameObject sellPriceObj;
	UIShadowTextController sellPrice;

	public GameObject alphaAnimationObj;
	AlphaAnimationController alphaAnimation;

	// NOTE: created on awake
	UnitDetailViewDelegate unitDetailView;
	UIScrollViewController mScrollController;
	UISlideAnimController mSlideAnimController;

	/// <summary>
	/// selectedUnits, selectedCount and totalSellPrice change together in OnSelected and are reset
	/// together in Refresh.
	/// </summary>
	List<CommonUnitCellController> selectedUnits = new List<CommonUnitCellController>();
	int selectedCount;
	int totalSellPrice;

	int ownedCount;

	bool isInitialized = false;
	MenuFactory menuFactory;

	/// <summary>
	/// The sort type lives in MenuManager, so a sort chosen here is shared with any other view that
	/// reads it.
	/// </summary>
	GameUtility.SortType sortType
	{
		get { return MenuManager.Instance.SortType; }
		set { MenuManager.Instance.SortType = value; }
	}
	IComparer Sorter
	{
		get { return MenuManager.Instance.GetCommonUnitCellSorter(); }
	}

	protected override void Awake()
	{
		base.Awake();

		// get
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();

		sortButton = sortButtonObj.GetComponent<tk2dSprite>();
		sellButton = sellButtonObj.GetComponent<tk2dUIButton>();
		ownedNum = ownedNumObj.GetComponent<UIShadowTextController>();
		selectedNum = selectedNumObj.GetComponent<UIShadowTextController>();
		sellPrice = sellPriceObj.GetComponent<UIShadowTextController>();

		unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
		alphaAnimation = alphaAnimationObj.GetComponent<AlphaAnimationController>();

		menuFactory = MenuFactory.Instance;
	}

	/// <summary>
	/// Called once from the first Initialize. isInitialized is set first so that the SetOwnedCount
	/// calls in CreateUnits already write the owned text.
	/// </summary>
	void Init()
	{
		isInitialized = true;

		CreateHeader();
		CreateUnits();

		// Initialized
		mSlideAnimController.Hide(false);

		SetSelectedNum(0);
		SetSellPrice(0);
		SetOwnedCount(ownedCount);

		sellButton.Disable = true;
	}

	/// <summary>
	/// Returns every remaining cell to the factory through DestroyCell.
	/// </summary>
	void OnDestroy()
	{
		mSlideAnimController.SetAlpha(1f);

		foreach (GameObject cell in mScrollController.CellArray)
		{
			DestroyCell(cell);
		}
	}

	// ヘッダーを生成
	void CreateHeader()
	{
		var obj = Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;

		// build
		headerView = obj.GetComponent<ContentsHeaderViewController>();
		headerView.Build();

		// position
		headerView.SetOffset(-50, 290);

		// text
		headerView.SetTilte("mmh_f_mhr");
	}
	
	// モンスターリストを生成
	void CreateUnits()
	{
		// スクロールリストの初期化コンポジット
		mScrollController.Initialize();

		var table = UserManager.Instance.User.UnitTable;
		// One cell is made per UnitTable entry. CreateCell also sets each cell's favorite, label
		// and disabled state.
		foreach (DictionaryEntry entry in table)
		{
			int uid = (int)entry.Key;
			UnitModel model = (UnitModel)entry.Value;

			var cell = CreateCell(model);
			AddList(cell);
		}

		// The owned count is the number of entries in the table, and Sort then orders the cells
		// and refreshes them.
		SetOwnedCount(table.Count);
		Sort();
	}

	void AddList(GameObject obj)
	{
		var ctrl = obj.GetComponent<UIScrollCellController>();
		ctrl.targetObject = gameObject;
		mScrollController.AddCell(ctrl);
	}

	/// <summary>
	/// The scroll list stays locked until showedCallback unlocks it after the slide-in.
	/// </summary>
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		if (!isInitialized)
		{
			Init();
		}

		// input lock
		mScrollController.OnLock();

		// header
		headerView.Show(animated);
		mSlideAnimController.Show(animated, showedCallback);
		alphaAnimation.StartAppear(null);
	}

	/// <summary>
	/// Closes the detail view and stops scrolling before locking input, and hidedCallBack unlocks
	/// it afterwards.
	/// </summary>
	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		// detail
		unitDetailView.Close();
		
		// スクロール停止
		mScrollController.Stop();
		
		// input lock
		mScrollController.OnLock();
		
		// header
		if (headerView != null)
		{
			headerView.Hide(animated);
		}

		alphaAnimation.StartDisappear(null);

		mSlideAnimController.Hide(animated, hidedCallBack);
	}

	void showedCallback()
	{
		// input lock
		mScrollController.OffLock();

		FinishShowAnimation();
	}

	void hidedCallBack()
	{
		// input lock
		mScrollController.OffLock();

		FinishHideAnimation();
	}

	// Cellタッチイベント
	public void RecievedCellMessage(GameObject obj)
	{
		if (IsAnimation())
		{
			return;
		}

		if (unitDetailView.isOpen)
		{
			return;
		}

		// ユニットを取得
		var ctrl = obj.GetComponent<CommonUnitCellController>();
		if (ctrl != null)
		{
			var selected = !ctrl.Checked;

			// Decked and favorite units cannot be selected, and neither can an 11th unit. In each
			// case the cell shakes instead. With selectedCount at 10, tapping an unchecked cell
			// shakes, while tapping a checked one still deselects it.
			if (ctrl.DeckedMark || ctrl.Favorite ||
				(selected && 10 <= selectedCount))
			{
				var shaker = obj.GetComponent<UnitShaker>();
				if (shaker != null)
				{
					shaker.Shake();
				}
				return;
			}

			OnSelected(ctrl, selected);
		}
	}

	void OnSelected(CommonUnitCellController ctrl, bool selected)
	{
		if (selected)
		{
			MenuManager.Instance.PlaySeDecide();
			selectedUnits.Add(ctrl);
		}
		else
		{
			MenuManager.Instance.PlaySeCancel();
			selectedUnits.Remove(ctrl);
		}

		// 選択マークをセット
		ctrl.Checked = selected;
		// A checked cell is shown disabled, as is one that is favorite, decked or outside the
		// current filter.
		ctrl.Disabled = selected || ctrl.Favorite || ctrl.DeckedMark ||
				!GameUtility.IsFiltered(ctrl.unitModel, MenuManager.Instance.FilterFlag);

		// 選択数の更新
		var diff = selected ? 1 : -1;
		selectedCount += diff;
		SetSelectedNum(selectedCount);

		// 非表示ボタンを設定
		ButtonEnable = (selectedCount != 0);

		// 価格の更新
		SetSellPrice(totalSellPrice + diff * ctrl.unitModel.Sell);
	}

	void SetSelectedNum(int num)
	{
		// The "/10" matches the selection cap checked in RecievedCellMessage.
		selectedNum.Text = string.Format("{0}/10", num);
	}

	void SetSellPrice(int price)
	{
		totalSellPrice = price;
		sellPrice.Text = price.ToString();
	}

	void SetOwnedCount(int ownedCount_)
	{
		ownedCount = ownedCount_;

		if (isInitialized)
		{
			// The text is only written once Init has started.
			ownedNum.Text = string.Format("{0}/{1}", ownedCount, UserManager.Instance.GetMonMax());
		}
	}

	// Cellロングタッチイベント
	public void RecievedCellLongMessage(GameObject obj)
	{
		if (IsAnimation())
		{
			return;
		}

		// ユニットを取得
		var ctrl = obj.GetComponent<CommonUnitCellController>();
		if (ctrl != null)
		{
			// When the detail closes, a unit that became favorite while checked is deselected
			// first, so the count and price drop. The cell's state and label are then refreshed,
			// and the list is sorted again when it sorts by favorite.
			unitDetailView.Open(ctrl.unitModel, () =>
			{
				var fav = MenuManager.Instance.FavoriteUnitContains(ctrl.unitModel.Uid);
				if (fav && ctrl.Checked)
				{
					OnSelected(ctrl, false);
				}

				ctrl.Favorite = fav;
				ctrl.Disabled = ctrl.Checked || ctrl.Favorite || ctrl.DeckedMark ||
						!GameUtility.IsFiltered(ctrl.unitModel, MenuManager.Instance.FilterFlag);
			
				if (MenuManager.Instance.IsFavSort)
				{
					Sort();
				}

				GameUtility.SetUnitLabel(ctrl.Label, sortType, ctrl.unitModel);
			});
		}
	}

	public void TopMessage()
	{
		if (IsAnimation())
		{
			return;
		}

		if (unitDetailView.isOpen)
		{
			return;
		}

		mScrollController.Top(true);
	}

	public void SortMessage()
	{
		if (IsAnimation())
		{
			return;
		}

		if (unitDetailView.isOpen)
		{
			return;
		}

		DialogManager.Instance.ShowSortDialog(Sort);
	}

	void Sort()
	{
		// ボタン更新
		sortButton.spriteId = sortButton.GetSpriteIdByName(GameUtility.GetSortSpriteName(sortType));

		mScrollController.Sort(Sorter);
		// Each cell's favorite, label and disabled state are refreshed after reordering.
		foreach (GameObject obj in mScrollController.CellArray) OnModified(obj);
	}

	void OnModified(GameObject obj)
	{
		var ctrl = obj.GetComponent<CommonUnitCellController>();

		ctrl.Favorite = MenuManager.Instance.FavoriteUnitContains(ctrl.unitModel.Uid);
		GameUtility.SetUnitLabel(ctrl.Label, sortType, ctrl.unitModel);

		ctrl.Disabled = ctrl.Checked || ctrl.Favorite || ctrl.DeckedMark ||
				!GameUtility.IsFiltered(ctrl.unitModel, MenuManager.Instance.FilterFlag);
	}

	public void SellMessage()
	{
		if (IsAnimation())
		{
			return;
		}

		if (unitDetailView.isOpen)
		{
			return;
		}

		if (selectedCount == 0)
		{
			return;
		}

		MenuManager.Instance.PlaySeDecide();

		DialogManager.Instance.ShowMenuDialog(
			StringUtility.UNIT_SELL_DIALOG_TITLE,
			string.Format(StringUtility.UNIT_SELL_DIALOG_EXPLAIN, totalSellPrice, StringUtility.COIN_NAME),
			StringUtility.YES,
			StringUtility.NO,
			() =>
			{
				// The uids are gathered once at confirmation, so every retry resends the same
				// list.
				var requestParams = new SellRequestParams();
				requestParams.uids = new int[selectedUnits.Count];
				for (var i = 0; i < selectedUnits.Count; i++)
				{
					requestParams.uids[i] = selectedUnits[i].unitModel.Uid;
				}

				System.Action<bool> attempt = null;
				attempt = (retry) =>
				{
					// loading
					DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, true);

					// API
					MenuManager.Instance.RequestSell(requestParams, (res) =>
					{
						// retry処理中のloadingが一瞬表示されるので
						DialogManager.Instance.Hide(()=>{
							// sell
							Refresh();

							// dialog
							DialogManager.Instance.ShowSimpleDialog(
								StringUtility.UNIT_SELL_SUCCESS,
								StringUtility.YES);
						});
					}, (errorCode) =>
					{
						// retry処理中のloadingが一瞬表示されるので
						DialogManager.Instance.Hide(()=>{
							// SellFailed clears WWWManager, and its message sends the user to the
							// title scene. Any other error offers a retry.
							if (errorCode == WWW_ERROR_CODE.SellFailed)
							{
								// err-1: 存在しないUIDか、同じuidが混じっている。あり得ないよ
								WWWManager.Instance.Clear();
								DialogManager.Instance.ShowSimpleDialog(
									StringUtility.ERROR_FATAL_ERROR,
									StringUtility.YES,
									() =>
									{
										SceneManager.Instance.GoToTitle();
									});
							}
							else
							{
								// err-2: 通信エラー
								DialogManager.Instance.ShowRetryDialog(
									StringUtility.ERROR_COMMUNICATION_TITLE,
									StringUtility.COMMUNICATION_RETRY,
									errorCode,
									() =>
									{
										attempt(true);
									});
							}
						});
					}, retry);
				};

				// 開始
				attempt(false);
			});
	}

	/// <summary>
	/// Back only closes the detail view. What that view returns is what the caller sees.
	/// </summary>
	public override bool BackMessage(bool goToTop = false)
	{
		return unitDetailView.BackMessage();
	}

	/// <summary>
	/// The owned count must drop before selectedUnits.Clear runs, because the count uses the list's
	/// size. Each sold cell leaves CellArray before it is destroyed, and the rest are sorted again.
	/// </summary>
	void Refresh()
	{
		// 売却
		SetOwnedCount(ownedCount - selectedUnits.Count);

		/// delete cell from list
		foreach (var ctrl in selectedUnits)
		{
			mScrollController.CellArray.Remove(ctrl.gameObject);
			DestroyCell(ctrl.gameObject);
		}
		selectedUnits.Clear();
		mScrollController.Sort(Sorter);

		selectedCount = 0;
		ButtonEnable = false;
		SetSelectedNum(0);
		SetSellPrice(0);
	}

	/// <summary>
	/// Factory cells are set up from the model, and OnModified gives them their favorite, label and
	/// disabled state before they are added to the list.
	/// </summary>
	GameObject CreateCell(UnitModel model)
	{
		var obj = menuFactory.CreateCommonUnitCell();
		var ctrl = obj.GetComponent<CommonUnitCellController>();
		GameUtility.Assert(ctrl != null, TAG, "CommonUnitCellController not found!!");
		ctrl.Setup(model);

		// 派生情報を更新
		OnModified(obj);

		return obj;
	}

	void DestroyCell(GameObject obj)
	{
		// menuFactory is set in Awake, and a cell is only returned to the factory when it is
		// present.
		if (menuFactory != null)
		{
			menuFactory.DestroyCommonUnitCell(obj);
		}
	}
}
