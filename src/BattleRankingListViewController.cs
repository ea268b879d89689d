/*
 * Shows a paged battle ranking list fetched from the server, in one of two modes: around the
 * player's own rank (page 0) or from the top (page 1). Start picks the mode, builds the header and
 * wires the list view's next and previous callbacks. Initialize, ChangeList, OnNext and OnPrev
 * lock scrolling and hide the cells before RefreshList requests currentPage. RefreshList then
 * rebuilds the cells with CreateList, slides them in and unlocks scrolling. Each reply replaces
 * currentPage with the server's page and sets which paging buttons are enabled, and a failed
 * request offers a retry dialog.
 */
using UnityEngine;
using System;

public class BattleRankingListViewController : UIViewController, IContentsHeaderView
{
	private const string TAG = "BattleRankingListViewController";

	/// <summary>
	/// The integer values matter: ChangeList flips the mode with (mode + 1) % 2, and SetButton uses
	/// the value as an array index.
	/// </summary>
	private enum Mode
	{
		Self = 0,
		Top
	}

	#region delegate

	#endregion

	#region prefab variables

	public GameObject headerPrefab = null;

	#endregion

	#region instance variables

	private ContentsHeaderViewController headerView;
	public GameObject listViewObj = null;
	private RankingListViewController listView;
	public GameObject noticeLabelObj = null;
	private UIShadowTextController noticeLabel;
	public GameObject noteLabelObj = null;
	private UIShadowTextController noteLabel;
	private AlphaAnimationController alphaAnimation = null;
	private UIScrollViewController mScrollController = null;
	private UISlideAnimController mSlideAnimController = null;

	private Mode mode = Mode.Self;
	/// <summary>
	/// Sent as the page to RequestBattleGetRanking. It is set to 0 for Self and 1 for Top, moved by
	/// one when paging, and overwritten by res.sPage after each successful reply.
	/// </summary>
	private int currentPage = 0;

	#endregion

	#region event handler

	#endregion

	#region public method

	#endregion

	#region private method

	#endregion

	#region Life cycle

	/// <summary>
	/// listViewObj, noticeLabelObj and noteLabelObj must be assigned, because GetComponent is
	/// called on them directly.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake ();

		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();

		listView = listViewObj.GetComponent<RankingListViewController>();
		noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();
		noteLabel = noteLabelObj.GetComponent<UIShadowTextController>();

		alphaAnimation = GetComponent<AlphaAnimationController>();
	}

	// Use this for initialization
	protected override void Start ()
	{
		// 自分のランキングを見れるかどうかで最初のモードを決める
		if (HasMyRanking())
		{
			// 自分があるなら
			currentPage = 0;
			mode = Mode.Self;
		}
		else
		{
			// 無いなら
			currentPage = 1;
			mode = Mode.Top;
		}

		CreateHeader();

		listView.onNext = OnNext;
		listView.onPrev = OnPrev;

		// The cells start hidden and the view fully transparent, so nothing is visible until
		// Initialize runs its show animation and StartAppear.
		mSlideAnimController.Hide(0, false, null);
		noticeLabelObj.SetActive(false);
		noteLabel.Text = string.Empty;

		alphaAnimation.SetAlpha(0.0f);
		
		base.Start ();
	}
	
	#endregion

	#region override method

	/// <summary>
	/// The animated path fetches fresh data. The header appears only after a successful load. If
	/// loading fails and the user declines the retry, the show animation is finished and this view
	/// is popped. The non-animated path reuses the existing cells from the current top index.
	/// </summary>
	protected override void Initialize (int arg, bool animated)
	{
		base.Initialize(arg, animated);

		// 終期に差し迫っている場合モードをTopに切り替える（Selfが消されているかもしれないので）
		if (HasMyRanking() == false && mode == Mode.Self)
		{
			currentPage = 1;
			mode = Mode.Top;
		}

		// アニメーション中はスクロールできないようにする
		mScrollController.OnLock();
		
		if (animated)
		{
			RefreshList(
				delegate {
					headerView.Show(animated);
					FinishShowAnimation();
				},
				delegate {
					FinishShowAnimation();
					navigation.PopViewController(true, 1);
				}
			);
		}
		else
		{
			headerView.Show(animated);
			mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, delegate() {
				showedCallback();
			});
		}
		
		alphaAnimation.StartAppear(null);
	}
	
	private void showedCallback()
	{
		mScrollController.OffLock();
		FinishShowAnimation();
	}
	
	protected override void Finish (bool animated)
	{
		base.Finish(animated);
		
		// スクロールできないようにする
		mScrollController.Stop();
		mScrollController.OnLock();
		
		if (headerView != null)
		{
			headerView.Hide(animated);
		}
		
		alphaAnimation.StartDisappear(null);
		
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallBack);
	}
	
	private void hidedCallBack()
	{
		// スクロールできるようにする
		mScrollController.OffLock();
		FinishHideAnimation();
	}

	/// <summary>
	/// The header starts with the same sprite as index 0 in SetButton.
	/// </summary>
	void CreateHeader ()
	{
		GameObject obj = Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;

		headerView = obj.GetComponent<ContentsHeaderViewController>();
		headerView.Build(this, ContentsHeaderViewController.ChangeType.Static);
		// 場所は人それぞれ
		headerView.SetOffset(-50.0f, 290f);
		headerView.SetChangeButtonSprite("mbr_b_jibun");
	}
	
	/// <summary>
	/// Resets the scroll controller, then builds one cell per ranking entry. The factory picks the
	/// item by the entry's rank. The finished cell array is handed to the slide controller so Show
	/// and Hide animate these cells.
	/// </summary>
	void CreateList (BattleGetRankingResultModel model)
	{
		mScrollController.Initialize();
		
		// ここで作る
		MenuFactory factory = MenuFactory.Instance;
		
		foreach (RankingUserModel data in model.ranking)
		{
			GameObject obj = factory.CreateBattleRankingListItem(data.rank);
			BattleRankingListItemController controller = obj.GetComponent<BattleRankingListItemController>();
			controller.Setup(data);
			
			UIScrollCellController cell = obj.GetComponent<UIScrollCellController>();
			AddList(cell);
		}
		
		mSlideAnimController.SetCell(mScrollController.CellArray);
		
		noticeLabelObj.SetActive(false);
		if (mScrollController.CellArray.Count == 0)
		{
			// 0件なら下に説明文を表示する
			noticeLabelObj.SetActive(true);
			noticeLabel.Text = StringUtility.RANKING_LIST_EMPTY;
		}
	}

	/// <summary>
	/// Parents the cell under this view and makes this object its target before registering it with
	/// the scroll controller.
	/// </summary>
	void AddList (UIScrollCellController cell)
	{
		cell.gameObject.transform.parent = gameObject.transform;
		cell.targetObject = gameObject;
		mScrollController.AddCell(cell);
	}
	
	public void RecievedCellMessage (GameObject obj)
	{
		if (IsAnimation())
		{
			return ;
		}
	}

	public void RecievedCellLongMessage (GameObject obj)
	{
		if (IsAnimation())
		{
			return ;
		}
	}

	/// <summary>
	/// In Top mode a press switches to Self. If the user has no rank, a dialog is shown and the
	/// mode stays Top.
	/// </summary>
	public void ChangeMessage ()
	{
		if (IsAnimation()) return ;
		
		MenuManager.Instance.PlaySeDecide();
		
		// 自分のランキングを表示しようとしてそれがなかったら
		if (mode == Mode.Top && !HasMyRanking())
		{
			DialogManager.Instance.ShowSimpleDialog(StringUtility.RANKING_MYRANK_NOT_FOUND, StringUtility.YES, null, true);
			return ;
		}
		
		ChangeList();
	}

	private void ChangeList ()
	{
		// Worked values: Self (0) becomes (0 + 1) % 2 = 1, which is Top, and Top (1) becomes 2 % 2
		// = 0, which is Self.
		mode = (Mode)(((int)mode + 1) % 2);
		
		if (mode == Mode.Self)
		{
			currentPage = 0;
		}
		else
		{
			currentPage = 1;
		}
		
		SetButton(mode);

		// 送信前にスクロールをロックする
		mScrollController.Stop();
		mScrollController.OnLock();
		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
		noticeLabelObj.SetActive(false);
		// The request starts only after the old cells finish sliding out. On failure, the empty
		// notice replaces the list.
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, delegate() {
			RefreshList(null, delegate {
				// Error時に空を表示する
				noticeLabelObj.SetActive(true);
				noticeLabel.Text = StringUtility.RANKING_LIST_EMPTY;
			});
		});
	}

	// 一番上に
	public void TopMessage ()
	{
		if (IsAnimation()) return ;
		
		mScrollController.Top(true);
	}
	
	// 一番上の戦績から１つ下にスライドさせ、新しいリストをスライドインする
	private void OnNext ()
	{
		if (IsAnimation()) return ;
		// NextButton was set by the last reply, so paging past a short page is refused here.
		if (!listView.NextButton) return ;
		
		// The page is advanced before the request. If the request fails and the retry is declined,
		// currentPage keeps the new value.
		currentPage++;
		
		// 送信前にスクロールをロックする
		mScrollController.Stop();
		noticeLabelObj.SetActive(false);
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, delegate() {
			RefreshList(null, delegate {
				// Error時に空を表示する
				noticeLabelObj.SetActive(true);
				noticeLabel.Text = StringUtility.RANKING_LIST_EMPTY;
			});
		});
		mScrollController.OnLock();
	}
	
	private void OnPrev ()
	{
		if (IsAnimation()) return ;
		if (!listView.PrevButton) return ;
		
		currentPage--;
		
		// 送信前にスクロールをロックする
		mScrollController.Stop();
		noticeLabelObj.SetActive(false);
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, delegate() {
			RefreshList(null, delegate {
				// Error時に空を表示する
				noticeLabelObj.SetActive(true);
				noticeLabel.Text = StringUtility.RANKING_LIST_EMPTY;
			});
		});
		mScrollController.OnLock();
	}

	/// <summary>
	/// attempt is declared before it is assigned so the retry delegate can call it again with retry
	/// set to true. That flag is passed through to RequestBattleGetRanking. A null result still
	/// runs whenEnd and unlocks scrolling after a no-data dialog. A declined retry runs only
	/// whenFailed.
	/// </summary>
	private void RefreshList (Action whenEnd, Action whenFailed)
	{
		Action<bool> attempt = null;
		attempt = delegate(bool retry) {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
	
			MenuManager.Instance.RequestBattleGetRanking(currentPage, delegate(BattleGetRankingResultModel res) {
				if (res != null)
					UpdateHeaderTitle(res.totFlg);
				DialogManager.Instance.Hide(delegate() {
					if (res != null)
					{
						currentPage = res.sPage;
						
						// Worked values: sPage 1 gives 1 < 1, which is false, so Previous is
						// disabled. sPage 3 enables it.
						listView.PrevButton = 1 < currentPage;
						// A full page, where the count equals res.per, is taken to mean more
						// pages may follow. A short page ends paging.
						listView.NextButton = res.ranking.Length == res.per;
						
						// リスト更新
						CreateList(res);
						// The old cells are hidden at once from the current top index. The new
						// cells then slide in starting at index 0.
						mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
						mSlideAnimController.Show(0, true, delegate() {
							if (whenEnd != null)
								whenEnd();
							mScrollController.OffLock();
						});
					}
					else
					{
						// 集計結果がなかった
						DialogManager.Instance.ShowSimpleDialog(StringUtility.RANKING_NO_DATA, StringUtility.CONFIRM, delegate() {
							if (whenEnd != null)
								whenEnd();
							mScrollController.OffLock();
						}, true);
					}
				});
			}, delegate(WWW_ERROR_CODE errorCode) {
				DialogManager.Instance.Hide(delegate() {
					DialogManager.Instance.ShowRetryDialog(
						StringUtility.ERROR_COMMUNICATION_TITLE,
						StringUtility.COMMUNICATION_RETRY,
						errorCode,
						delegate { // retry
							attempt(true);
						},
						whenFailed,
						true
					);
				});
			}, retry);
		};
		attempt(false);
	}

	/// <summary>
	/// Index 0 is used for Self and index 1 for Top, following the Mode values.
	/// </summary>
	private void SetButton (Mode _mode)
	{
		string[] adr = {
			"mbr_b_jibun",
			"mbr_b_jyoi"
		};
		headerView.SetChangeButtonSprite(adr[(int)_mode]);
	}

	bool HasMyRanking ()
	{
		// A bRank of zero is treated as the player having no ranking.
		return GuildManager.Instance.User.bRank != 0;
	}
	
	/// <summary>
	/// totFlg 1 shows the normal title during the battle period and the alternate title outside it.
	/// totFlg 2 always uses the alternate title. Unknown values are logged and the note is cleared.
	/// </summary>
	void UpdateHeaderTitle (int totFlg)
	{
		/*
		 * 0:通常
		 * 1:集計中
		 * 2:次回集計対象データなし
		 * 999:エラー
		 */
		if (totFlg == 0)
		{
			// 通常
			headerView.SetTilte("mbr_f_ran");
			
			if (UserManager.Instance.IsBattlePeriod())
			{
				noteLabel.Text = StringUtility.RANKING_NOTE;
			}
			else
			{
				noteLabel.Text = StringUtility.RANKING_NOTE_NO_DATA;
			}
			
			return ;
		}
		else if (totFlg == 1)
		{
			if (UserManager.Instance.IsBattlePeriod())
			{
				headerView.SetTilte("mbr_f_ran");
				noteLabel.Text = StringUtility.RANKING_NOTE;
			}
			else
			{
				// 集計中
				headerView.SetTilte("mbr_f_ran2");
				noteLabel.Text = StringUtility.RANKING_NOTE_TOTALING;
			}
			
			return ;
		}
		else if (totFlg == 2)
		{
			// 次回集計対象データなし
			headerView.SetTilte("mbr_f_ran2");
			noteLabel.Text = StringUtility.RANKING_NOTE_FINISHED;
			return ;
		}
		else if (totFlg == 999)
		{
			headerView.SetTilte("mbr_f_ran");
			noteLabel.Text = StringUtility.RANKING_NOTE_ERROR;
			return ;
		}
		else
		{
			// あり得ない
			Debug.LogError("totFlg error:" + totFlg);
			headerView.SetTilte("mbr_f_ran");
			noteLabel.Text = string.Empty;
		}
	}

	#endregion
}
