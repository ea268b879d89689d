/*
 * Shows a page of guild rankings in one of two modes: Self, which requests page 0, and Top, which
 * starts at page 1. Self mode is offered only when HasMyRanking finds the player in a ranked
 * guild; otherwise the header has no change button and the view stays in Top mode. RefreshList
 * drives every load: it sends a request that can be retried, uses the server's page number and
 * page size to set the prev and next buttons, rebuilds the cells, slides them in and unlocks
 * scrolling. Paging and mode switches first slide the old cells out and then refresh; a failed
 * load either pops the view or shows an empty-list notice.
 */
using UnityEngine;
using System;

/// <summary>
/// ギルドランキング一覧画面.
/// </summary>
public class GuildRankingListViewController : UIViewController, IContentsHeaderView
{
	// クラス名.
	const string TAG = "GuildRankingListViewController";

	private enum Mode
	{
		Self, // 自分.
		Top, // TOP100.
	}

	// ヘッダー.
	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;

	public GameObject listViewObj;
	private RankingListViewController listView;
	public GameObject noticeLabelObj;
	private UIShadowTextController noticeLabel;
	public GameObject noteLabelObj;
	private UIShadowTextController noteLabel;

	// アニメーション用の変数
	private AlphaAnimationController alphaAnimation;

	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;

	private Mode mode;
	/// <summary>
	/// The page to request next; after each load it is replaced by the page the server reports.
	/// </summary>
	private int currentPage;

	// ヘッダーオブジェクト.
	private GameObject headerObject;

	/// <summary>
	/// 初期化される前の処理
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		this.mScrollController = this.GetComponentInChildren<UIScrollViewController>();
		this.mSlideAnimController = this.GetComponent<UISlideAnimController>();

		// 表示部品取得
		this.listView = this.listViewObj.GetComponent<RankingListViewController>();
		this.noticeLabel = this.noticeLabelObj.GetComponent<UIShadowTextController>();
		this.noteLabel = this.noteLabelObj.GetComponent<UIShadowTextController>();

		// アニメーション用
		this.alphaAnimation = this.GetComponent<AlphaAnimationController>();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Start()
	{
		// 自分のランキングが決まっている場合
		if(this.HasMyRanking())
		{
			// Self starts at page 0 and Top at page 1; ChangeList uses the same pairs.
			this.currentPage = 0;
			this.mode = Mode.Self;
		}
		else
		{
			this.currentPage = 1;
			this.mode = Mode.Top;
		}

		this.mSlideAnimController.Hide(0, false, null);
		this.listView.onNext = this.OnNext;
		this.listView.onPrev = this.OnPrev;
		this.noticeLabelObj.SetActive(false);
		this.noteLabel.Text = string.Empty;

		// The list starts fully transparent, and StartAppear in Initialize fades it in.
		this.alphaAnimation.SetAlpha(0f);

		base.Start();
	}

	// 初期化される時の処理.
	protected override void Initialize (int arg, bool animated)
	{
		// スーパー.
		base.Initialize(arg, animated);

		// ヘッダー生成.
		CreateHeader();

		// 自分のランキングが決まっていない場合
		if(! this.HasMyRanking() && this.mode == Mode.Self)
		{
			// HasMyRanking is checked again here because Initialize can run after Start, when the
			// guild state may have changed.
			this.currentPage = 1;
			this.mode = Mode.Top;
		}

		// Scrolling stays locked until the list has slid in.
		this.mScrollController.OnLock();

		// An animated entry reloads from the server, and if the retry dialog's failure action
		// runs, the view pops itself. A non-animated entry reuses the cells already built and
		// slides them in from the current top index.
		if(animated)
		{
			this.RefreshList(() =>
			{
				headerView.Show(animated);
				FinishShowAnimation();
			},() =>
			{
				FinishShowAnimation();
				navigation.PopViewController(true, 1);
			});
		}
		else
		{
			headerView.Show(animated);
			this.mSlideAnimController.Show(this.mScrollController.GetShowTopIndex(), animated,
			() =>
			{
				mScrollController.OffLock();
				FinishShowAnimation();
			});
		}

		alphaAnimation.StartAppear();
	}

	// 終了する時の処理.
	protected override void Finish (bool animated)
	{
		// スーパー.
		base.Finish (animated);
		this.mScrollController.Stop();
		this.mScrollController.OnLock();

		if(headerView != null)
		{
			headerView.Hide(animated);
		}

		this.alphaAnimation.StartDisappear();

		// hidedCallBack unlocks scrolling and ends the hide once the cells are out of view.
		this.mSlideAnimController.Hide(this.mScrollController.GetShowTopIndex(), animated, this.hidedCallBack);
	}

	/// <summary>
	/// 非表示が完了した際のコールバック
	/// </summary>
	private void hidedCallBack()
	{
		this.mScrollController.OffLock();
		this.FinishHideAnimation();
	}

	// ヘッダー生成.
	void CreateHeader()
	{
		if(headerObject != null)
		{
			return;
		}

		// 生成.
		headerObject = Instantiate(headerPrefab) as GameObject;
		headerObject.transform.parent = gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;

		// 表示内容を設定.
		headerView = headerObject.GetComponent<ContentsHeaderViewController>();
		// 自分のランキングが決まっている場合はボタン表記
		if(this.HasMyRanking())
		{
			// Only with a ranking of its own does the header get a Static change button, whose
			// sprite matches the current mode.
			headerView.Build(this, ContentsHeaderViewController.ChangeType.Static);
			this.SetButton(mode);
		}
		else
		{
			headerView.Build(this, ContentsHeaderViewController.ChangeType.None);
		}
		headerView.SetOffset(-50f, 290f);
	}

	// リスト生成(通信終了後の情報設定)
	void CreateList(GuildGetRankingResultModel model)
	{
		// 初期化
		this.mScrollController.Initialize();

		// セルを作成する.
		MenuFactory menuFactory = MenuFactory.Instance;
		// Each cell's prefab is chosen from the entry's rank through CreateGuildRankingListItem.
		foreach(GuildRankingListModel data in model.ranking)
		{
			// 生成.
			GameObject obj = menuFactory.CreateGuildRankingListItem(data.rank);
			GuildRankingListItemController cont = obj.GetComponent<GuildRankingListItemController>();
			cont.Setup(data);

			// 追加.
			UIScrollCellController cell = obj.GetComponent<UIScrollCellController>();
			this.AddList(cell);
		}


		// 生成したセルをスライドアニメコントローラに登録
		this.mSlideAnimController.SetCell(this.mScrollController.CellArray);

		// 検索数が0の場合はラベルを表示
		if(this.mScrollController.CellArray.Count == 0)
		{
			// An empty page shows the notice label.
			this.noticeLabelObj.SetActive(true);
			this.noticeLabel.Text = StringUtility.RANKING_LIST_EMPTY;
		}
	}

	// リスト追加.
	void AddList(UIScrollCellController cell)
	{
		cell.gameObject.transform.parent = gameObject.transform;
		cell.targetObject = gameObject;
		this.mScrollController.AddCell(cell);
	}

	/// <summary>
	/// メニューリストセルメッセージ
	/// </summary>
	public void RecievedCellMessage(GameObject obj)
	{
		// Taps and long presses on ranking cells do nothing beyond this animation guard.
		if(IsAnimation())
		{
			return;
		}
	}

	/// <summary>
	/// メニューリストセル長押しメッセージ
	/// </summary>
	public void RecievedCellLongMessage(GameObject obj)
	{
		if(IsAnimation())
		{
			return;
		}
	}

	/// <summary>
	/// 切り替えボタンが押されたメッセージ
	/// </summary>
	public void ChangeMessage()
	{
		if(IsAnimation())
		{
			return;
		}

		// 自分のランキングが取得できていない場合はTOPのみ
		if(mode == Mode.Top && ! this.HasMyRanking())
		{
			// Without a ranking of its own, the Top list cannot switch to Self; switching away
			// from Self is still allowed.
			return;
		}

		this.ChangeList();
	}

	/// <summary>
	/// TOPボタンが押されたメッセージ
	/// </summary>
	public void TopMessage()
	{
		if(IsAnimation())
		{
			return;
		}

		this.mScrollController.Top(true);
	}

	/// <summary>
	/// 次ページへのメッセージ
	/// </summary>
	private void OnNext()
	{
		if(IsAnimation())
		{
			return;
		}
		// 次ページ表示
		if(! this.listView.NextButton)
		{
			// Next works only while listView.NextButton is on, and RefreshList sets that flag
			// after each load.
			return;
		}

		// The page number moves before the request is sent. The cells hide from the current top
		// index and then reload, and the lock set just after the hide starts is released by
		// RefreshList once the new cells have slid in.
		++this.currentPage;
		this.mScrollController.Stop();
		this.mSlideAnimController.Hide(this.mScrollController.GetShowTopIndex(), true, () =>
		{
			this.RefreshList(null, () =>
			{
				this.noticeLabelObj.SetActive(true);
				this.noticeLabel.Text = StringUtility.RANKING_LIST_EMPTY;
			});
		});
		this.mScrollController.OnLock();
	}

	/// <summary>
	/// 前ページへのメッセージ
	/// </summary>
	private void OnPrev()
	{
		if(IsAnimation())
		{
			return;
		}
		// 前ページ表示
		if(! this.listView.PrevButton)
		{
			return;
		}

		// Works the same way as OnNext, one page back; PrevButton is off on page 1, so this never
		// goes below page 1.
		--this.currentPage;
		this.mScrollController.Stop();
		this.mSlideAnimController.Hide(this.mScrollController.GetShowTopIndex(), true, () =>
		{
			this.RefreshList(null, () =>
			{
				this.noticeLabelObj.SetActive(true);
				this.noticeLabel.Text = StringUtility.RANKING_LIST_EMPTY;
			});
		});
		this.mScrollController.OnLock();
	}

	/// <summary>
	/// 切り替えボタン表示設定.
	/// </summary>
	private void SetButton(Mode _mode)
	{
		// 切り替えボタン画像.
		// [自分の / トップランキング]
		string[] changeBtAssetPath = new string[]{
			"mbr_b_jibun",
			"mbr_b_jyoi",
		};
		// The array is indexed by the mode's integer value: Self (0) picks the first sprite and
		// Top (1) the second.
		headerView.SetChangeButtonSprite(changeBtAssetPath[(int)_mode]);
	}

	/// <summary>
	/// 全体、個人切り替え
	/// </summary>
	private void ChangeList()
	{
		// (mode + 1) % 2 flips the mode: Self (0) becomes 1, which is Top, and Top (1) becomes 2 %
		// 2 = 0, which is Self. Each mode restarts at its own first page.
		this.mode = (Mode)(((int)mode + 1) % 2);
		if(this.mode == Mode.Self)
		{
			this.currentPage = 0;
		}
		else
		{
			this.currentPage = 1;
		}
		this.SetButton(this.mode);
		
		// 現在のフリックを止めてロックをかける
		this.mScrollController.Stop();
		this.mScrollController.OnLock();

		// The loading dialog is shown before the slide-out, so it also covers the wait for the
		// hide; RefreshList calls ShowLoadingDialog again and then Hide once the response arrives.
		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
		
		// 一時的に最初のセルへアニメーションさせる
		this.mSlideAnimController.Hide(this.mScrollController.GetShowTopIndex(), true, () =>
		{
			this.RefreshList(null, () =>
			{
				this.noticeLabelObj.SetActive(true);
				this.noticeLabel.Text = StringUtility.RANKING_LIST_EMPTY;
			});
		});
	}

	/// <summary>
	/// リスト表示情報をリロード
	/// </summary>
	/// <param name="whenEnd">リロード完了後のリスナー</param>
	/// <param name="whenFailed">失敗時のリスナー</param>
	private void RefreshList(Action whenEnd, Action whenFailed)
	{
		// The notice is hidden before each load; CreateList, or a whenFailed handler, may show it
		// again.
		this.noticeLabelObj.SetActive(false);

		// 通信失敗時にリトライするアクション
		Action<bool> attempt = null;
		attempt = (bool retry) =>
		{
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);

			// 通信を行う
			GuildManager.Instance.RequestGuildGetRanking(this.currentPage, (GuildGetRankingResultModel res) =>
			{
				// 読み込んだランキング区分によってタイトルとか文言を変更する
				this.UpdateHeaderTitle(res.totFlg);

				// The header title and note have already been updated from totFlg by this point;
				// the list itself is rebuilt only after the loading dialog hides.
				DialogManager.Instance.Hide(()=>
				{
					// The server's page replaces the requested one, so after a Self request for
					// page 0, Next and Prev step from the page that comes back. Prev is on only
					// above page 1: page 1 gives false and page 2 gives true.
					this.currentPage = res.sPage;
					// ボタンの表示
					this.listView.PrevButton = (1 < this.currentPage);
					// Next is offered only when this page came back full, per being the page size
					// reported by the server.
					this.listView.NextButton = (res.ranking.Length == res.per);

					// リスト再生成.
					this.CreateList(res);

					// スライドアニメコントローラを初期化
					this.mSlideAnimController.Hide(this.mScrollController.GetShowTopIndex(), false, null);
					// The cells were just hidden without animation, so showing from index 0 slides
					// the new cells in from the first one, whatever the old scroll position was.
					this.mSlideAnimController.Show(0, true,
					() =>
					{
						if(null != whenEnd)
						{
							whenEnd();
						}
						// フリック開始
						this.mScrollController.OffLock();
					});
				});
			},
			(WWW_ERROR_CODE errorCode) => 
			{
				DialogManager.Instance.Hide(() =>
				{
					DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode,
					() =>
					{
						// whenFailed is handed to the retry dialog next to the retry action: from
						// Initialize it pops the view, and from paging or a mode switch it shows
						// the empty-list notice.
						attempt(true);
					}, whenFailed);
				});
			}, retry);
		};
		attempt(false);
	}

	/// <summary>
	/// 自分のランキングは決まっているか
	/// </summary>
	/// <returns>trueならOK</returns>
	private bool HasMyRanking()
	{
		// ギルドに未加入の場合は自分のランキングなし
		if(! GuildManager.Instance.HasJoined)
		{
			// A ranking needs both guild membership and a non-zero Guild.rank; a rank of 0 counts
			// as unranked.
			return false;
		}
		
		// ランキング圏外の場合はTOPのみ
		if(GuildManager.Instance.Guild.rank == 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// ヘッダータイトルを更新
	/// </summary>
	/// <param name="totFlg">0:集計中、1:一時集計中、2:集計終了</param>
	private void UpdateHeaderTitle(int totFlg)
	{
		// For 0 the title stays the same and only the note depends on the battle period.
		if(totFlg == 0)
		{
			headerView.SetTilte("mbr_f_ran");
			if(UserManager.Instance.IsBattlePeriod())
			{
				this.noteLabel.Text = StringUtility.RANKING_NOTE;
			}
			// 報酬受け取り期間
			else
			{
				this.noteLabel.Text = StringUtility.RANKING_NOTE_NO_DATA;
			}
		}
		else if(totFlg == 1)
		{
			// 現在とイベント終了後は文言を変化させる
			if(UserManager.Instance.IsBattlePeriod())
			{
				// For 1, during the battle period the title and note match those of 0; outside it,
				// the second title and the totaling note are used.
				headerView.SetTilte("mbr_f_ran");
				this.noteLabel.Text = StringUtility.RANKING_NOTE;
			}
			else
			{
				headerView.SetTilte("mbr_f_ran2");
				this.noteLabel.Text = StringUtility.RANKING_NOTE_TOTALING;
			}
		}
		else if(totFlg == 2)
		{
			headerView.SetTilte("mbr_f_ran2");
			this.noteLabel.Text = StringUtility.RANKING_NOTE_FINISHED;
		}
		// 999 = 「集計中にエラー発生」
		else if(totFlg == 999)
		{
			headerView.SetTilte("mbr_f_ran");
			this.noteLabel.Text = StringUtility.RANKING_NOTE_ERROR;
		}
		else
		{
			// Any unknown value is logged as an error and falls back to the first title with an
			// empty note.
			Debug.LogError("totFlg error:" + totFlg);
			headerView.SetTilte("mbr_f_ran");
			this.noteLabel.Text = string.Empty;
		}
	}
}
