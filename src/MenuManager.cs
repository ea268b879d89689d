/*
 * Holds menu-screen selection state, keeps player preferences in step with SaveManager, and sends
 * the menu's server requests. Each Request method sets whenSuccess and, when given,
 * failedCallBack, then either queues a WWWManager operation with this object as its delegate or
 * calls Retry. WWWSuccess consumes whenSuccess for a finished operation; that handler updates
 * UserManager and local state and stores the caller's callback in successCallback, which Complete
 * later runs or replaces with failedCallBack depending on the result. The object holds only one
 * set of these callbacks, so a new request overwrites any still pending. Around this sit a locally
 * saved mail box, favorite and NEW unit marks, extension tutorials chained through whenEnd
 * callbacks, and comparers for unit lists. OnInitialize must run first, because mailIndex and
 * readMails stay null until LoadMail runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メニュー画面の遷移管理を行うマネージャー.
/// </summary>
public class MenuManager : MonoBehaviour, WWWManagerDelegate, WWWOperationDelegate
{
	/// <summary>TAG. used when debug.</summary>
	private const string TAG = "MenuManager";

	/// <summary>シングルトン対応.</summary>
	private static MenuManager instance = null;
	/// <summary>
	/// Lookup order when no instance is cached: a root-level ManagerCollection object in the scene,
	/// then a ManagerCollection prefab loaded from Resources, then a new empty GameObject of that
	/// name. The component is then fetched from that object or added to it, so the first access can
	/// create scene objects.
	/// </summary>
	public static MenuManager Instance
	{
		get
		{
			if (instance == null)
			{
				// The leading slash limits the search to root-level objects, so a
				// ManagerCollection nested under another object is not found and a new one is
				// made.
				GameObject gm = GameObject.Find("/ManagerCollection");
				
				if(gm == null)
				{
					UnityEngine.Object prefab = Resources.Load("ManagerCollection");
					if(prefab)
					{
						gm = Instantiate(prefab) as GameObject;
					}
					
					// Covers both a missing prefab and an Instantiate result that is not a
					// GameObject, so gm is never null past this point.
					if(gm == null)
						gm = new GameObject("ManagerCollection");
				}
				
				if(gm)
				{
					// Unity's overridden null check treats a missing or destroyed component
					// as null, so a new one is added in that case.
					instance = gm.GetComponent<MenuManager>();
					if (instance == null) instance = gm.AddComponent<MenuManager>();
				}
			}
			return instance;
		}
	}

	// デバッグ用
	public bool clearPersonalDataOnLoad;

	// SE
	public AudioClip seDecide;
	public AudioClip seCancel;

	/// <summary>
	/// アプリケーションを終了しようとするときの処理.
    /// </summary>
	public void OnApplicationQuit()
	{
		// Dropping the static reference makes the next Instance access search again instead of
		// reusing this component.
		instance = null;
	}

	/// <summary>選択中の編成中のデッキインデックス.</summary>
	private int _selectedDeckIndex = -1;
	/// <summary>
	/// Starts at -1 until something assigns it. It is only held in memory and never saved.
	/// </summary>
	public int selectedDeckIndex
	{
		get
		{
			return _selectedDeckIndex;
		}
		set
		{
			_selectedDeckIndex = value;
		}
	}
	//編成中に詳細を見ていたユニットのID
	private int _compositionSelectedUserUnitId = -1;
	/// <summary>
	/// Starts at -1 and is held in memory only, so it is lost on restart.
	/// </summary>
	public int compositionSelectedUserUnitId
	{
		get
		{
			return _compositionSelectedUserUnitId;
		}
		set
		{
			_compositionSelectedUserUnitId = value;
		}
	}
	private int _evolutionSelectedUserUnitId = -1;
	/// <summary>
	/// Starts at -1 and is held in memory only, like compositeSelectedUserUnitId.
	/// </summary>
	public int evolutionSelectedUserUnitId
	{
		get
		{
			return _evolutionSelectedUserUnitId;
		}
		set
		{
			_evolutionSelectedUserUnitId = value;
		}
	}

	/// <summary>選択中の探検隊</summary>
	private int _selectedExploreIndex = -1;
	/// <summary>
	/// Saves on every assignment, even when the value is unchanged. It writes the same
	/// SaveExploreIndex slot as ExploreIndex, but the two are backed by separate fields, so setting
	/// one does not update the other in memory.
	/// </summary>
	public int selectedExpoloreIndex
	{
		get
		{
			return _selectedExploreIndex;
		}
		set
		{
			_selectedExploreIndex = value;
			SaveManager.Instance.SaveExploreIndex(value);
		}
	}
	/// <summary>選択中のデッキ上スロットの番号.</summary>
	private int selectedDeckSlot = -1;
	/// <summary>
	/// Held in memory only; -1 until set.
	/// </summary>
	public int SelectedDeckSlot
	{
		get
		{
			return selectedDeckSlot;
		}
		set
		{
			selectedDeckSlot = value;
		}
	}
	/// <summary>選択中のガチャID.</summary>
	private GameUtility.GachaId _gachaSelectedId;
	public GameUtility.GachaId gachaSelectedId
	{
		get
		{
			return _gachaSelectedId;
		}
		set
		{
			_gachaSelectedId = value;
		}
	}

	/// <summary>育成コンテンツ.</summary>
	private GameUtility.NurtureType _selectedNurtureType;
	public GameUtility.NurtureType selectedNurtureType
	{
		get
		{
			return _selectedNurtureType;
		}
		set
		{
			_selectedNurtureType = value;
		}
	}

	/// <summary>選択した進化年代.</summary>
	private GameUtility.AgeType ageType;
	public GameUtility.AgeType AgeType
	{
		get
		{
			return ageType;
		}
		set
		{
			ageType = value;
		}
	}

	/// <summary>合成リクエストのパラメータ.</summary>
	private CompositeRequestParams compositeRequest;
	public CompositeRequestParams CompositeRequest
	{
		get
		{
			return compositeRequest;
		}
		set
		{
			compositeRequest = value;
		}
	}

	/// <summary>合成前のユニット.</summary>
	private UnitModel compositePrevUnitModel;
	public UnitModel CompositePrevUnitModel
	{
		get
		{
			return compositePrevUnitModel;
		}
		set
		{
			// Stores the result of UnitModel.Clone instead of the given reference.
			// RequestComposite later changes the live unit's Exp, Lv and SLv in place, and a
			// stored reference would follow those changes.
			compositePrevUnitModel = UnitModel.Clone(value);
		}
	}

	/// <summary>合成の結果.</summary>
	private CompositeResultModel compositeResult;
	/// <summary>
	/// Filled by RequestComposite's success handler and read back by whoever shows the result.
	/// </summary>
	public CompositeResultModel CompositeResult
	{
		get
		{
			return compositeResult;
		}
		set
		{
			compositeResult = value;
		}
	}

	/// <summary>進化リクエストのパラメータ.</summary>
	private EvolutionRequestParams evolutionRequest;
	public EvolutionRequestParams EvolutionRequest
	{
		get
		{
			return evolutionRequest;
		}
		set
		{
			evolutionRequest = value;
		}
	}

	/// <summary>進化の結果.</summary>
	private EvolutionResultModel evolutionResult;
	public EvolutionResultModel EvolutionResult
	{
		get
		{
			return evolutionResult;
		}
		set
		{
			evolutionResult = value;
		}
	}

	/// <summary>進化前のユニットモデル.</summary>
	private UnitModel evolutionBaseUnit;
	/// <summary>
	/// RequestEvolution sets this to null before sending and fills it on success, so it stays null
	/// after a failed evolution.
	/// </summary>
	public UnitModel EvolutionBaseUnit
	{
		get
		{
			return evolutionBaseUnit;
		}
		set
		{
			evolutionBaseUnit = value;
		}
	}

	/// <summary>ガチャ実行の結果.</summary>
	private GachaRunResultModel gachaResult;
	public GachaRunResultModel GachaResult
	{
		get
		{
			return gachaResult;
		}
		set
		{
			gachaResult = value;
		}
	}

	/// <summary>ソートID.</summary>
	private GameUtility.SortType sortType;
	/// <summary>
	/// Saves only when the value changes, storing the enum as its int value. LoadSortType writes
	/// the field directly, so loading never triggers a save.
	/// </summary>
	public GameUtility.SortType SortType
	{
		get
		{
			return sortType;
		}
		set
		{
			if (sortType != value)
			{
				sortType = value;
				SaveManager.Instance.SaveSortType((int)sortType);
			}
		}
	}

	/// <summary>
	/// Num means no secondary sort key. GetUnitModelSorter skips a key equal to Num, and
	/// LoadSortType forces this to Num when it matches the primary key.
	/// </summary>
	private GameUtility.SortType sortType2 = GameUtility.SortType.Num;
	public GameUtility.SortType SortType2
	{
		get
		{
			return sortType2;
		}
		set
		{
			if (sortType2 != value)
			{
				sortType2 = value;
				SaveManager.Instance.SaveSortType2((int)sortType2);
			}
		}
	}

	/// <summary>
	/// True when either sort key is Fav, whichever slot holds it.
	/// </summary>
	public bool IsFavSort
	{
		get
		{
			return (sortType == GameUtility.SortType.Fav) || (sortType2 == GameUtility.SortType.Fav);
		}
	}

	/// <summary>フィルターのフラグ.</summary>
	private int filterFlag;
	/// <summary>
	/// Any nonzero value makes GetUnitModelSorter put a FilterSorter ahead of the sort keys; the
	/// flag is saved only when it changes.
	/// </summary>
	public int FilterFlag
	{
		get
		{
			return filterFlag;
		}
		set
		{
			if (filterFlag != value)
			{
				filterFlag = value;
				SaveManager.Instance.SaveFilterFlag(filterFlag);
			}
		}
	}

	/// <summary>
	/// Zero ticks is DateTime.MinValue. The value is saved and reloaded as a tick count by
	/// LoadNewsViewedAt.
	/// </summary>
	private DateTime newsViewedAt = new DateTime(0);

	public DateTime NewsViewedAt
	{
		get
		{
			return newsViewedAt;
		}
		set
		{
			// Saves on every assignment, unlike the neighbouring properties that save only on
			// change.
			newsViewedAt = value;
			SaveManager.Instance.SaveNewsViewedAt(newsViewedAt.Ticks);
		}
	}

	private int newsMessageHash = 0;
	/// <summary>
	/// Saved only when the new hash differs from the one held.
	/// </summary>
	public int NewsMessageHash
	{
		get
		{
			return newsMessageHash;
		}
		set
		{
			if (newsMessageHash != value)
			{
				newsMessageHash = value;
				SaveManager.Instance.SaveNewsMessageHash(newsMessageHash);
			}
		}
	}

	/// <summary>ログイン日数</summary>
	private int loginDays;
	/// <summary>
	/// CheckLoginBonus compares this with the server's LgCnt; writing through this setter saves at
	/// once, so the same count does not bring the bonus dialog back after a restart.
	/// </summary>
	public int LoginDays
	{
		get
		{
			return loginDays;
		}
		set
		{
			loginDays = value;
			SaveManager.Instance.SaveLoginDays(loginDays);
		}
	}

	/// <summary>IoEコレクションで最後に確認した受取可能なスレート報酬の数</summary>
	private int lastReceivableSlateReward;
	/// <summary>
	/// GetReceivableSlateRewardCount compares the current count with this value, so the badge hides
	/// a count the player has already seen.
	/// </summary>
	public int LastReceivableSlateReward
	{
		get
		{
			return lastReceivableSlateReward;
		}
		set
		{
			if (lastReceivableSlateReward != value)
			{
				lastReceivableSlateReward = value;
				SaveManager.Instance.SaveLastReceivableSlateReward(lastReceivableSlateReward);
			}
		}
	}

	/// <summary>受取可能なスレート報酬の数を別途確認することを表すフラグ</summary>
	private bool slateRewardCheckLater;
	/// <summary>
	/// When true, GetReceivableSlateRewardCount reports the raw count and CheckSlateReceivable
	/// skips its dialog while the count equals lastReceivableSlateReward.
	/// </summary>
	public bool SlateRewardCheckLater
	{
		get
		{
			return slateRewardCheckLater;
		}
		set
		{
			if (slateRewardCheckLater != value)
			{
				slateRewardCheckLater = value;
				SaveManager.Instance.SaveSlateRewardCheckLater(slateRewardCheckLater);
			}
		}
	}

	/// <summary>ダンジョンデータの再取得が必要かどうかのフラグ</summary>
	private bool needDungeonRefresh = false;
	/// <summary>
	/// Held in memory only; never saved or loaded here.
	/// </summary>
	public bool NeedDungeonRefresh
	{
		get
		{
			return needDungeonRefresh;
		}
		set
		{
			needDungeonRefresh = value;
		}
	}

	/// <summary>レビュー済みかどうか(常にtrue)</summary>
	public bool HasReviewed
	{
		get
		{
			return true;
		}
	}

	/// <summary>所持メールのインデックス.</summary>
	private List<int> mailIndex;
	/// <summary>
	/// Null until LoadMail runs. It holds the mail ids in the order they were added and is saved as
	/// a whole by SaveMailIndex.
	/// </summary>
	public List<int> MailIndex
	{
		get
		{
			return mailIndex;
		}
	}

	/// <summary>既読のメール.</summary>
	private List<int> readMails;
	/// <summary>
	/// Null until LoadMail runs. It holds ids marked read before their mail object was loaded;
	/// CheckReadMail and AddMail remove ids from it once the flag is moved onto the mail.
	/// </summary>
	public List<int> ReadMails
	{
		get
		{
			return readMails;
		}
	}

	/// <summary>所持メール</summary>
	private Dictionary<int, MailModel> mails = new Dictionary<int, MailModel>();
	/// <summary>
	/// Keyed by mail id; AddMail, LoadMail and DeleteMail keep it in step with mailIndex.
	/// </summary>
	public Dictionary<int, MailModel> Mails
	{
		get
		{
			return mails;
		}
	}

	/// <summary>ローカルセーブの最後にメールを確認した時刻.</summary>
	private DateTime lastMailCheckedAt = new DateTime(2013, 1, 1, 0, 0, 0);

	/// <summary>前回ログインボーナスを確認した時刻.</summary>
	private DateTime prevTime = new DateTime(2013, 1, 1, 0, 0, 0);

	/// <summary>ローカルセーブのメールのハッシュ.</summary>
	private int mailIndexHash;

	/// <summary>選択中の探検隊</summary>
	private int exploreIndex;
	/// <summary>
	/// Saved only on change, to the same slot that selectedExpoloreIndex writes.
	/// </summary>
	public int ExploreIndex
	{
		get
		{
			return exploreIndex;
		}
		set
		{
			if (exploreIndex != value)
			{
				exploreIndex = value;
				SaveManager.Instance.SaveExploreIndex(exploreIndex);
			}
		}
	}

	/// <summary>
	/// Rebuilt by LoadExplore with GameUtility.EXPLORE_NUM_MAX slots; slot i holds the saved state
	/// with seq i + 1 and can be null.
	/// </summary>
	private ExploreStateModel[] explore;
	public ExploreStateModel[] Explore
	{
		get
		{
			return explore;
		}
	}

	/// <summary>拡張チュートリアルのクリア済みフラグ.</summary>
	private int extTutorialFlag;
	/// <summary>
	/// A bit set with one bit per extension tutorial; SetExtTutorialCrear ORs bits in, and the
	/// value is saved only when it changes.
	/// </summary>
	public int ExtTutorialFlag
	{
		get
		{
			return extTutorialFlag;
		}
		set
		{
			if (extTutorialFlag != value)
			{
				extTutorialFlag = value;
				SaveManager.Instance.SaveExtTutorialFlag(extTutorialFlag);
			}
		}
	}

	/// <summary>VSチケット掛け数.</summary>
	private int vsTicketBet = 1;
	/// <summary>
	/// Starts at 1 until LoadVsTicketBet replaces it with the saved value; saved only on change.
	/// </summary>
	public int VsTicketBet
	{
		get
		{
			return vsTicketBet;
		}
		set
		{
			if (vsTicketBet != value)
			{
				vsTicketBet = value;
				SaveManager.Instance.SaveVsTicketBet(value);
			}
		}
	}
	
	/// <summary>初期化済みかどうか</summary>
	private bool initialized = false;
	
	/// <summary>WWW通信成功時のコールバック</summary>
	private Action<WWWOperation> whenSuccess = null;
	/// <summary>アプリ側通信成功時のコールバック</summary>
	private Action successCallback = null;
	/// <summary>WWW通信失敗時のコールバック</summary>
	private Action<WWW_ERROR_CODE> failedCallBack = null;

	/// <summary>課金完了ダイアログを順に表示する</summary>
	private System.Collections.IEnumerator ShowPurchaseCompleteDialog(List<PurchaseMstoneResultModel> list)
	{
		// 空になるまで表示
		while ( DialogManager.Instance.IsShowDialog ) { yield return null; }

		// The list must not be empty on entry, because list[0] is read with no check. The
		// coroutine first waits until no dialog is shown; the rest runs through dialog callbacks
		// after it ends. Each call removes the head and shows it, and the dialog's close callback
		// shows the next, so a list of three shows three dialogs one after another and is left
		// empty.
		Action show_dialog = null;
		show_dialog = () =>
		{
			// 先頭取得
			PurchaseMstoneResultModel rz = list[0];
			list.RemoveAt(0);
			ShowPuchaseDoneDialog(rz.mstone, rz.HasBonus, () =>
			{
				if ( 0 < list.Count )
					show_dialog();
			});
		};

		show_dialog();
	}

	/// <summary>初期化</summary>
	public void OnInitialize()
	{
		// Explore states are reloaded from the save on every call. Everything below the guard
		// loads only on the first call.
		LoadExplore();
		
		// 初回のみ
		if (initialized)
		{
			return;
		}

		// Each loader reads one value from SaveManager. LoadExploreIndex goes through the
		// selectedExpoloreIndex setter and so writes the loaded value straight back.
		LoadExploreIndex();
		LoadFavoriteUnit();
		LoadNewUnit();
		LoadSortType();
		LoadFilterFlag();
		LoadNewsViewedAt();
		LoadNewsMessageHash();
		LoadLoginDays();
		LoadLastReceivableSlateReward();
		LoadSlateRewardCheckLater();
		LoadMail();
		LoadExtTutorialFlag();
		LoadBpFever();
		LoadVsTicketBet();
		
		// Uses WWWManager's clock, the same one the login bonus check uses.
		prevTime = WWWManager.Instance.Now;

		initialized = true;
	}


	#region 通信時のコールバック(delegateで登録したもの。)
	/// <summary>フレームワーク通信成功時のinterface</summary>
	public void WWWSuccess(WWWOperation op)
	{
		// whenSuccess is copied and cleared before the call, so a handler that assigns a new
		// whenSuccess, as the tutorial path of RequestChangeName does, keeps that new handler.
		if (whenSuccess != null)
		{
			// WWW通信
			Action<WWWOperation> callback = whenSuccess;
			whenSuccess = null;
			callback(op);
		}
	}

	/// <summary>フレームワーク通信失敗時のinterface</summary>
	public void WWWFailed(WWWOperation op)
	{
	}

	/// <summary>フレームワーク通信キャンセル時のinterface</summary>
	public void WWWCancel(WWWOperation op)
	{
	}
	#endregion


	#region 通信前に呼ぶ関数

	/// <summary>
	/// コールバック関数をクリア
	/// </summary>
	private void ClearCallback()
	{
		whenSuccess = null;
		successCallback = null;
		failedCallBack = null;
	}
	#endregion



	#region 通信時のコールバック関数
	/// <summary>アプリ側の通信成功時完通知</summary>
	public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		if (rCode == WWW_RESULT.Success)
		{
			if (successCallback != null)
			{
				// The callback is taken out and the fields cleared before it runs, so a callback
				// that starts another request can register fresh callbacks without them being
				// wiped afterwards.
				Action callback = successCallback;
				ClearCallback();
				callback();
			}
		}
		else
		{
			// A failure also clears any pending successCallback. When failedCallBack is null
			// nothing is cleared on this path.
			if (failedCallBack != null)
			{
				Action<WWW_ERROR_CODE> callback = failedCallBack;
				ClearCallback();
				callback(errorCode);
			}
		}
	}
	#endregion



	#region OK
	/// <summary>ユーザー情報取得のAPIを送信する。</summary>
	public void RequestUserGet(Action<LoadUserModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;

		// As in every Request method, local state changes happen in whenSuccess, and the caller's
		// callback is only stored in successCallback; it runs later from Complete.
		this.whenSuccess = delegate (WWWOperation op)
		{
			LoadUserModel result = (LoadUserModel)op.GetVals();
			// The user model is updated before the info bar is redrawn, so the bar shows the new
			// values.
			UserManager.Instance.UpdateUser(result);

			GameManager gm = GameManager.Instance;
			gm.UpdateInfoBar();

			if (_whenSuccess != null)
			{
				this.successCallback = delegate()
				{
					_whenSuccess(result);
				};
			}
			
		};

		// エラーコード付きで失敗
		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				_whenFailed(errCode);
			};
		}

		// On retry no new operation is built; the freshly assigned callbacks are left for
		// WWWManager.Retry's run.
		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWUserOperation op1 = WWWManager.GetOperation<WWWUserOperation>(this);

			manager.SetOperation(op1);
			manager.StartOperations(this);
		}
	}

	/// <summary>攻撃、防御、HPを合成</summary>
	public void RequestComposite(CompositeRequestParams parameters,
								 Action<CompositeResultModel> _whenSuccess,
								 Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;

		// Stored before sending, so CompositeRequest holds the parameters even when the request
		// fails.
		compositeRequest = parameters;

		this.whenSuccess = delegate (WWWOperation op)
		{
			CompositeResultModel result = (CompositeResultModel)op.GetVals();
			compositeResult = result;

			UserManager e = UserManager.Instance;
			e.SetCoin(result.coin);
			// The base unit gets the reported gains added to its values: for example Exp 100 with
			// upExp 40 becomes 140. Sub1AttrValue and Sub2AttrValue are replaced outright.
			UnitModel baseUnit = e.User.GetUnit(parameters.baseUid);
			baseUnit.Exp += result.upExp;
			baseUnit.Lv += result.upLv;
			baseUnit.SLv += result.upSlv;
			baseUnit.Sub1AttrValue = result.sub1Attr;
			baseUnit.Sub2AttrValue = result.sub2Attr;

			// Every material unit is removed from the user's list; the base unit is kept.
			foreach (int eaten_uid in parameters.materialUids)
			{
				e.User.LostUnit(eaten_uid);
			}

			// Composing removes the NEW mark from the base unit and saves the change.
			NewUnitRemove(parameters.baseUid);

			if (_whenSuccess != null)
			{
				this.successCallback = delegate ()
				{
					_whenSuccess(result);
				};
			}
		};

		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWCompositeOperation op = WWWManager.GetOperation<WWWCompositeOperation>(this);
			op.SetParams(parameters);

			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}

	/// <summary>進化のAPIを送信する。</summary>
	public void RequestEvolution(EvolutionRequestParams parameters,
								 Action<EvolutionResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;

		evolutionRequest = parameters;
		// Cleared before sending, so a failed request leaves EvolutionBaseUnit null instead of
		// showing an earlier unit.
		evolutionBaseUnit = null;

		this.whenSuccess = delegate (WWWOperation op)
		{
			UserManager um = UserManager.Instance;
			UserModel u = um.User;
			EvolutionResultModel result = (EvolutionResultModel)op.GetVals();
			evolutionResult = result;
			// Read before LostUnit removes the base unit from the user's list below.
			evolutionBaseUnit = u.GetUnit(parameters.baseUid);

			// The favorite state is read before the old uid disappears, so it can be moved to the
			// new uid afterwards.
			bool isFav = FavoriteUnitContains(parameters.baseUid);

			um.SetCoin(result.coin);
			// The deck slot is switched to the new unit's uid before the old unit is removed, so
			// the deck never points at a missing unit.
			u.Deck.ReplaceUnit(parameters.baseUid, result.unit.muid);
			u.LostUnit(parameters.baseUid);

			foreach (int eaten_uid in parameters.materialUids)
			{
				u.LostUnit(eaten_uid);
			}

			UnitModel user = UnitModel.GetUnitModel(result.unit);
			u.AddUnit(user);
			// The new unit's master id is marked as obtained in the book.
			um.UpdateBook(result.unit.mid, GameUtility.BookStatus.Geted);
			if (isFav)
			{
				// The favorite follows the unit across the change of uid: the old uid is removed
				// and the new one added, each saving the list.
				FavoriteUnitRemove(parameters.baseUid);
				FavoriteUnitAdd(result.unit.muid);
			}

			if (_whenSuccess != null)
			{
				this.successCallback = delegate ()
				{
					_whenSuccess(result);
				};
			}
		};

		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWEvolutionOperation op = WWWManager.GetOperation<WWWEvolutionOperation>(this);
			op.SetParams(parameters);

			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}

	/// <summary>売却リクエストのAPIを送信する。</summary>
	public void RequestSell(SellRequestParams parameters,
							Action<SellResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;
		this.whenSuccess = delegate (WWWOperation op)
		{
			SellResultModel result = (SellResultModel)op.GetVals();
			
			UserManager.Instance.SetCoin(result.coin);

			// Each sold uid is removed after the coin total is set from the server's value.
			foreach (int sold_uid in parameters.uids)
			{
				UserManager.Instance.User.LostUnit(sold_uid);
			}

			if (_whenSuccess != null)
			{
				this.successCallback = delegate ()
				{
					_whenSuccess(result);
				};
			}
		};

		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWSellOperation op = WWWManager.GetOperation<WWWSellOperation>(this);
			op.SetParams(parameters);

			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}

	/// <summary>ガチャ実行のAPIを送信する。</summary>
	public void RequestGachaRun(GachaRunRequestParams parameters,
								Action<GachaRunResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;
		this.whenSuccess = delegate (WWWOperation op)
		{
			GachaRunResultModel result = (GachaRunResultModel)op.GetVals();
			gachaResult = result;

			UserManager e = UserManager.Instance;
			// Stone and point totals are replaced with the server's values, not reduced locally.
			e.SetStone(result.mstone);
			e.SetPoint(result.point);
			foreach (AddUnitModel unit in result.units)
			{
				// IsNew is read before UpdateBook marks the unit as obtained, so a first-ever unit
				// still reports as new.
				unit.IsNew = e.IsNewUnit(unit.mid);
				e.UpdateBook(unit.mid, GameUtility.BookStatus.Geted);
				e.User.AddUnit(unit);

				// Each pulled unit also gets a NEW mark, saved after every unit.
				NewUnitAdd(unit.muid);
			}

			if (_whenSuccess != null)
			{
				this.successCallback = delegate ()
				{
					_whenSuccess(result);
				};
			}
		};

		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWGachaRunOperation op = WWWManager.GetOperation<WWWGachaRunOperation>(this);
			op.SetParams(parameters);
			
			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}

	/// <summary>スタミナ回復のAPIを送信する。</summary>
	public void RequestRecoverStamina(bool useDrug, Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;

		this.whenSuccess = delegate (WWWOperation op)
		{
			UserManager.Instance.RecoverStamina();

			// The server is told which payment was used (1 for a drug, 0 for stones), and the
			// matching local resource is reduced to mirror it.
			if (useDrug)
			{
				UserManager.Instance.ConsumeStaDrug();
			}
			else
			{
				// Spends the fixed stone cost locally instead of reading a new total from the
				// response.
				UserManager.Instance.ConsumeStone(GameUtility.COST_RECOVER_STAMINA_STONE);
			}

			if (_whenSuccess != null)
			{
				this.successCallback = delegate ()
				{
					_whenSuccess();
				};
			}
		};

		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWRecoverStaminaOperation op = WWWManager.GetOperation<WWWRecoverStaminaOperation>(this);
			
			op.SetParameters(useDrug ? 1 : 0);
			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}

	/// <summary>モンスターボックスの拡張のAPIを送信する。</summary>
	public void RequestExtMonsterBox(Action<ExtMonsterBoxResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;

		this.whenSuccess = delegate (WWWOperation op)
		{
			ExtMonsterBoxResultModel result = (ExtMonsterBoxResultModel)op.GetVals();

			// The new box size comes from the server, while the stone cost is taken off locally at
			// a fixed amount.
			UserManager.Instance.SetMonMax(result.monMax);

			UserManager.Instance.ConsumeStone(GameUtility.COST_EXT_MONSTER_BOX_STONE);

			if (_whenSuccess != null)
			{
				this.successCallback = delegate ()
				{
					_whenSuccess(result);
				};
			}
		};

		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWExtMonsterBoxOperation op = WWWManager.GetOperation<WWWExtMonsterBoxOperation>(this);
			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}
	#endregion


	#region BattleTab
	/// <summary>ユーザーリストのAPIを送信する。</summary>
	public void RequestBattleGetUsers(Action<BattleGetUsersResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;

		this.whenSuccess = delegate (WWWOperation op)
		{
			// Nothing is stored locally; the list goes straight to the caller.
			BattleGetUsersResultModel result = (BattleGetUsersResultModel)op.GetVals();
			
			if (_whenSuccess != null)
			{
				this.successCallback = delegate ()
				{
					_whenSuccess(result);
				};
			}
		};

		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWBattleGetUsersOperation op = WWWManager.GetOperation<WWWBattleGetUsersOperation>(this);
			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}

	/// <summary>ランキングリストのAPIを送信する。</summary>
	public void RequestBattleGetRanking(int page, Action<BattleGetRankingResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;

		this.whenSuccess = delegate (WWWOperation op)
		{
			BattleGetRankingResultModel result = (BattleGetRankingResultModel)op.GetVals();
			
			if (_whenSuccess != null)
			{
				this.successCallback = delegate ()
				{
					_whenSuccess(result);
				};
			}
		};

		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWBattleGetRankingOperation op = WWWManager.GetOperation<WWWBattleGetRankingOperation>(this);
			// The page number is the only request parameter.
			op.SetParams(page);

			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}


	/// <summary>通信用のキャッシュレコード。</summary>
	private WWWCacheRecord cacheRequestBattleGetReward = new WWWCacheRecord();
	/// <summary>報酬取得のAPIを送信する</summary>
	public void RequestBattleGetReward(Action<BattleRewardResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		// While the cached result is valid, the callback runs at once with it and no request is
		// sent; the shared callback fields are left untouched and _whenFailed is never called on
		// this path.
		if (cacheRequestBattleGetReward.IsValid)
		{
			if (_whenSuccess != null)
			{
				BattleRewardResultModel result = cacheRequestBattleGetReward.cache as BattleRewardResultModel;
				_whenSuccess(result);
			}
			return;
		}

		WWWManager manager = WWWManager.Instance;

		this.whenSuccess = (WWWOperation op) =>
		{
			BattleRewardResultModel result = (BattleRewardResultModel)op.GetVals();
			
			// The result is cached for one minute by server time, so repeat calls in that minute
			// reuse it.
			cacheRequestBattleGetReward.Set(result, WWWManager.Instance.Now.AddMinutes((double)1));

			if (_whenSuccess != null)
			{
				this.successCallback = () =>
				{
					_whenSuccess(result);
				};
			}
		};

		if (_whenFailed != null)
		{
			this.failedCallBack = (WWW_ERROR_CODE errCode) =>
			{
				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWBattleGetRewardOperation op = WWWManager.GetOperation<WWWBattleGetRewardOperation>(this);

			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}
	#endregion



	#region 通信キャッシュ
	/// <summary>通信用のキャッシュレコード。</summary>
	private WWWCacheRecord cacheRequestClassGetReward = new WWWCacheRecord();
	/// <summary>College > クラス報酬取得のAPIを送信する</summary>
	public void RequestClassGetReward(Action<ClassRewardResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		// Same one-minute cache pattern as RequestBattleGetReward, with its own record.
		if (cacheRequestClassGetReward.IsValid)
		{
			if (_whenSuccess != null)
			{
				ClassRewardResultModel result = cacheRequestClassGetReward.cache as ClassRewardResultModel;
				_whenSuccess(result);
			}
			return;
		}

		WWWManager manager = WWWManager.Instance;

		this.whenSuccess = (WWWOperation op) =>
		{
			ClassRewardResultModel result = (ClassRewardResultModel)op.GetVals();
			
			// Caches the class reward for one minute of server time.
			cacheRequestClassGetReward.Set(result, WWWManager.Instance.Now.AddMinutes((double)1));

			if (_whenSuccess != null)
			{
				this.successCallback = () =>
				{
					_whenSuccess(result);
				};
			}
		};

		if (_whenFailed != null)
		{
			this.failedCallBack = (WWW_ERROR_CODE errCode) =>
			{
				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWClassGetRewardOperation op = WWWManager.GetOperation<WWWClassGetRewardOperation>(this);

			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}
	#endregion
	
	#region GuildTab


	/// <summary>通信用のキャッシュレコード。</summary>
	private WWWCacheRecord cacheRequestGuildGetReward = new WWWCacheRecord();
	/// <summary>報酬取得のAPIを送信する</summary>
	public void RequestGuildGetReward(Action<BattleRewardResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		// Uses its own cache record but the same result type as the battle reward.
		if (cacheRequestGuildGetReward.IsValid)
		{
			if (_whenSuccess != null)
			{
				BattleRewardResultModel result = cacheRequestGuildGetReward.cache as BattleRewardResultModel;
				_whenSuccess(result);
			}
			return;
		}

		WWWManager manager = WWWManager.Instance;

		this.whenSuccess = (WWWOperation op) =>
		{
			BattleRewardResultModel result = (BattleRewardResultModel)op.GetVals();
			
			// Caches the guild reward for one minute of server time.
			cacheRequestGuildGetReward.Set(result, WWWManager.Instance.Now.AddMinutes((double)1));

			if (_whenSuccess != null)
			{
				this.successCallback = () =>
				{
					_whenSuccess(result);
				};
			}
		};

		if (_whenFailed != null)
		{
			this.failedCallBack = (WWW_ERROR_CODE errCode) =>
			{
				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWGuildGetRewardOperation op = WWWManager.GetOperation<WWWGuildGetRewardOperation>(this);

			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}
	#endregion


	#region


	/// <summary>名前チェンジAPI送信。</summary>
	public void RequestChangeName(string name, Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;

		// 通信成功
		successCallback = delegate ()
		{
			UserManager.Instance.SetName(name);

			if (_whenSuccess != null)
			{
				_whenSuccess();
			}
		};

		// 通信失敗/エラーコード
		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				_whenFailed(errCode);
			};
		}
		
		// チュートリアル中はユーザ取得をしたり、リトライしたりする
		bool tut = GameManager.Instance.IsPlayTutorial;
		// During the tutorial the batch also logs in and fetches the user, so whenSuccess must
		// handle several operations.
		if (tut)
		{
			Action<WWWOperation> when_success = null;
			// The handler registers itself again after each use; since WWWSuccess clears
			// whenSuccess before calling, this keeps a handler in place for every later operation
			// in the batch. Results that are not a LoadUserModel give null from the as-cast and
			// are skipped.
			when_success = (WWWOperation op) =>
			{
				LoadUserModel user = op.GetVals() as LoadUserModel;
				if (user != null)
				{
					UserManager.Instance.UpdateUser(user);
				}

				// 続くオペレーション用に再登録
				this.whenSuccess = when_success;
			};

			// アプリコールバック用コールバック
			this.whenSuccess = when_success;
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWChangeNameOperation op = WWWManager.GetOperation<WWWChangeNameOperation>(this);
			op.SetParams(name);

			manager.SetOperation(op);

			// Queued order is name change, then login, then user fetch. The login operation takes
			// the manager itself as its delegate instead of this object.
			if (tut)
			{
				WWWLoginOperation op1 = WWWManager.GetOperation<WWWLoginOperation>(manager);
				manager.SetOperation(op1);

				WWWUserOperation op2 = WWWManager.GetOperation<WWWUserOperation>(this);
				manager.SetOperation(op2);
			}

			manager.StartOperations(this);
		}
	}
	#endregion



	#region メール
	/// <summary>通信用のキャッシュレコード。</summary>
	private WWWCacheRecord<string> cacheRequestUserGetMails = new WWWCacheRecord<string>();
	
	/// <summary>メール一覧を取得する。</summary>
	public void RequestUserGetMails(UserGetMailsRequestParams parameters,
									Action<UserGetMailsResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, Action whenStart,
									float timeout, bool retry)
	{
		// The cache is keyed by the request's start time and page size. A repeat request with the
		// same ones inside the cache window gets the stored result.
		if (cacheRequestUserGetMails.IsValid(parameters.GetTime() + "/" + parameters.limit))
		{
			// On a cache hit the callback runs at once and whenStart is not called, so no loading
			// dialog appears.
			if (_whenSuccess != null)
			{
				UserGetMailsResultModel result = cacheRequestUserGetMails.cache as UserGetMailsResultModel;
				_whenSuccess(result);
			}
			return;
		}

		WWWManager manager = WWWManager.Instance;

		this.whenSuccess = delegate (WWWOperation op)
		{
			UserGetMailsResultModel result = (UserGetMailsResultModel)op.GetVals();

			// The key must be built the same way as in the check above, or stored results would
			// never match.
			cacheRequestUserGetMails.Set(parameters.GetTime() + "/" + parameters.limit, result, WWWManager.Instance.Now.AddMinutes((double)GameUtility.CACHE_TIME_MAIL));

			if (_whenSuccess != null)
			{
				this.successCallback = delegate ()
				{
					_whenSuccess(result);
				};
			}
		};

		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				_whenFailed(errCode);
			};
		}

		// リトライ時はスキップ
		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			// 前処理
			if (whenStart != null)
			{
				whenStart();
			}
			
			WWWUserGetMailsOperation op = WWWManager.GetOperation<WWWUserGetMailsOperation>(this);
			op.SetParams(parameters);
			// A timeout of zero or less keeps the operation's own default.
			if (0 < timeout) op.Timeout = timeout;

			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}
	
	/// <summary>ボーナス受取のAPIを送信する</summary>
	public void RequestBonusReceive(int mailId, Action<BonusReceiveResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;
		this.whenSuccess = delegate (WWWOperation op)
		{
			BonusReceiveResultModel result = (BonusReceiveResultModel)op.GetVals();
			UserManager um = UserManager.Instance;
			UserModel u = um.User;
			um.SetCoin(result.coin);
			um.SetPoint(result.point);
			um.SetStone(result.mstone);
			um.SetVsTicket(result.bTicket);
			um.User.StaDrug = result.staDrug;
			if (result.units != null)
			{
				// AddUnit comes before the IsNew check here, the reverse of RequestGachaRun; IsNew
				// is still read before UpdateBook marks the unit obtained.
				foreach (AddUnitModel unit in result.units)
				{
					u.AddUnit(unit);
					unit.IsNew = um.IsNewUnit(unit.mid);
					um.UpdateBook(unit.mid, GameUtility.BookStatus.Geted);
					NewUnitAdd(unit.muid);
				}
			}
			if (mails.ContainsKey(mailId))
			{
				// After a successful claim the stored mail is marked offered = 1 and saved, if it
				// is still in the box.
				mails[mailId].mail.offered = 1;
				SaveMail(mails[mailId]);
			}
			if (_whenSuccess != null)
			{
				this.successCallback = delegate ()
				{
					_whenSuccess(result);
				};
			}
		};
		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				// The server's reply is mirrored locally: already received gives offered = 1,
				// expired gives offered = 2. This only happens when a failure callback was passed,
				// since the handler exists only then.
				if (errCode == WWW_ERROR_CODE.MailBonusAlreadyReceived)
				{
					if (mails.ContainsKey(mailId))
					{
						mails[mailId].mail.offered = 1;
						SaveMail(mails[mailId]);
					}
				}
				else if (errCode == WWW_ERROR_CODE.MailBonusAlreadyExpired)
				{
					if (mails.ContainsKey(mailId))
					{
						mails[mailId].mail.offered = 2;
						SaveMail(mails[mailId]);
					}
				}
				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWBonusReceiveOperation op = WWWManager.GetOperation<WWWBonusReceiveOperation>(this);
			op.SetParams(mailId);
			
			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}

	/// <summary>
	/// 既読メールに含まれていれば既読にしてローカルセーブを上書きする。
	/// </summary>
	private void CheckReadMail(MailModel mail)
	{
		// readMails holds read ids not yet moved onto a mail; once an id is applied it is removed,
		// and both the mail and the shortened list are saved.
		if (readMails.Count == 0)
		{
			return;
		}

		int id = mail.mail.id;
		if (readMails.Contains(id))
		{
			readMails.Remove(id);
			mail.hasRead = true;
			SaveManager.Instance.SaveMail(mail);
			SaveManager.Instance.SaveReadMail(readMails);
		}
	}

	/// <summary>
	/// ローカルセーブからメール一覧をロードする。
	/// </summary>
	public void LoadMail()
	{
		// メール一覧
		mailIndex = SaveManager.Instance.LoadMailIndex();
		// The index hash is taken at load so CheckMail can tell whether the index changed and
		// needs saving again.
		mailIndexHash = MenuUtility.GetHash(mailIndex.ToArray());
		
		// 既読メール
		readMails = SaveManager.Instance.LoadReadMails();

		List<int> invalid = new List<int>();

		// メールをロード
		foreach (int id in mailIndex)
		{
			MailModel m = SaveManager.Instance.LoadMail(id);
			if (m != null)
			{
				// Dictionary.Add below throws on a duplicate key, so a repeated id in the saved
				// index would stop the load.
				GameUtility.Assert(!mails.ContainsKey(id), TAG, "Mail already exist: " + id);
				CheckReadMail(m);
				mails.Add(id, m);

				// 最終受信日時を取得する
				DateTime lastChecked = GameUtility.ParseDate(m.mail.createdAt);
				// lastMailCheckedAt moves forward to the newest createdAt seen, and CheckMail uses
				// it as the start time of the next request.
				if (lastMailCheckedAt.CompareTo(lastChecked) < 0)
				{
					lastMailCheckedAt = lastChecked;
				}
			}
			else
			{
				// Ids with no saved mail are gathered and deleted after the loop, because
				// mailIndex cannot be changed while it is being enumerated.
				invalid.Add(id);
			}
		}
		
		// 存在しないメールの削除
		if (0 < invalid.Count)
		{
			foreach (int id in invalid)
			{
				DeleteMail(id);
			}
			SaveManager.Instance.SaveMailIndex(mailIndex);
			// After a repair the check time goes back to its fixed starting value, so the next
			// CheckMail asks the server for everything again.
			ResetMailCheckTimer();
		}
	}

	/// <summary>
	/// メールを追加する。
	/// </summary>
	public void AddMail(UserMailModel userMail)
	{
		// 既に受信済みかどうか
		if (mails.ContainsKey(userMail.id))
		{
			// 受信したメールと既に受信したメールが同じかどうか
			if (mails[userMail.id].mail.GetHash() == userMail.GetHash())
			{
				// インデックスになければ足すだけで良さそう
				if (! mailIndex.Contains(userMail.id))
				{
					mailIndex.Add(userMail.id);
				}
				return;
			}
			// 別なものだった場合は、古いメールを消す
			else
			{
				DeleteMail(userMail.id);
			}
		}

		// 新規にメールを追加する
		MailModel model = new MailModel();
		model.mail = userMail;

		// A read flag recorded earlier for this id is moved onto the new mail and dropped from
		// readMails, and the shortened list is saved.
		bool hasRead = readMails.Contains(model.mail.id);
		model.hasRead = hasRead;
		
		// The hash is computed after mail and hasRead are set, so it covers both.
		model.hash = model.GetHash();

		SaveManager.Instance.SaveMail(model);
		if (hasRead)
		{
			readMails.Remove(model.mail.id);
			SaveManager.Instance.SaveReadMail(readMails);
		}

		mails.Add(userMail.id, model);
		if (!mailIndex.Contains(userMail.id))
		{
			mailIndex.Add(userMail.id);
		}
		
		// 最終受信日時を取得する
		DateTime lastChecked = GameUtility.ParseDate(model.mail.createdAt);
		if (lastMailCheckedAt.CompareTo(lastChecked) < 0)
		{
			lastMailCheckedAt = lastChecked;
		}
		
		// メールボックスの上限を超えたら最も古いメールを消す
		if (GameUtility.MAIL_NUM_MAX < mails.Count)
		{
			DeleteOldestMail();
		}
	}
	
	/// <summary>
	/// 最も受信日時の古いメールを削除する。
	/// </summary>
	private void DeleteOldestMail()
	{
		// The oldest mail is taken to be the smallest id in mailIndex: for ids 7, 3 and 12 it
		// deletes 3. With an empty index minMailId stays int.MaxValue and nothing is deleted.
		int minMailId = int.MaxValue;
		foreach (int mailId in mailIndex)
		{
			if (mailId < minMailId)
			{
				minMailId = mailId;
			}
		}
		if (minMailId != int.MaxValue)
		{
			DeleteMail(minMailId);
			mailIndex.Remove(minMailId);
		}
	}

	/// <summary>
	/// メールをローカルセーブに上書きする。
	/// </summary>
	public void SaveMail(MailModel mail)
	{
		SaveManager.Instance.SaveMail(mail);
	}
	
	/// <summary>
	/// メールとメールインデックスを削除してローカルセーブを上書きする。
	/// </summary>
	public void DeleteMail(int mailId)
	{
		// The saved copy is deleted even when the id is not in memory; the in-memory removals are
		// guarded so missing ids are ignored.
		SaveManager.Instance.DeleteMail(mailId);

		if (mails.ContainsKey(mailId))
		{
			mails.Remove(mailId);
		}
		if (mailIndex.Contains(mailId))
		{
			mailIndex.Remove(mailId);
		}
	}

	/// <summary>
	/// 未読のメールの総数を取得する。
	/// </summary>
	public int GetUnreadMailCount()
	{
		int count = 0;
		// Counts mails whose hasRead is false across the whole box.
		foreach (MailModel mail in mails.Values)
		{
			if (! mail.hasRead)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// メール一覧取得リクエストの日付をリセットする。
	/// </summary>
	private void ResetMailCheckTimer()
	{
		// Uses the same fixed starting value as the field initializer.
		lastMailCheckedAt = new DateTime(2013, 1, 1, 0, 0, 0);
	}

	/// <summary>
	/// メールのキャッシュをクリアする。
	/// </summary>
	private void ClearMailCache()
	{
		this.cacheRequestUserGetMails.Clear();
	}

	/// <summary>メールチュートリアル判定。</summary>
	public void CheckMailTutorial(Action whenEnd)
	{
		// Shown only while the mail tutorial bit is unset and at least one mail is unread;
		// otherwise whenEnd runs at once.
		if (! IsExtTutorialCrear(GameUtility.ExtTutorialFlag.Mail) && 0 < GetUnreadMailCount())
		{
			MailTutorial(whenEnd);
		}
		else
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
		}
	}

	/// <summary>メールチュートリアル。</summary>
	private void MailTutorial(Action whenEnd)
	{
		// The arrow stays up until the dialog closes, then it is removed and the tutorial is
		// marked cleared before whenEnd runs.
		GameManager.Instance.CreateMailArrow();

		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_MAIL_01, GameUtility.TutorialPosition.Middle,
			() =>
			{
				GameManager.Instance.DestroyTutorialArrow();
				SetExtTutorialCrear(GameUtility.ExtTutorialFlag.Mail);
				
				if (whenEnd != null)
				{
					whenEnd();
				}
			});
	}
	#endregion



	#region 探索
	/// <summary>探索ステータスを取得する。</summary>
	public void RequestExploreGetState(Action<ExploreGetStateResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;
		
		this.whenSuccess = delegate (WWWOperation op)
		{
			ExploreGetStateResultModel result = (ExploreGetStateResultModel)op.GetVals();
			
			if (result.eTab != null)
			{
				foreach (ExploreStateModel model in result.eTab)
				{
					// Each returned state goes to the save, not to the explore array; LoadExplore
					// picks it up on the next OnInitialize.
					SaveManager.Instance.SaveExplore(model);
				}
			}
			// A successful state fetch clears the restore flag that the explore failures below
			// set.
			SaveManager.Instance.SaveRestoreExplore(false);
			if (_whenSuccess != null)
			{
				this.successCallback = delegate ()
				{
					_whenSuccess(result);
				};
			}
		};

		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWExploreGetStateOperation op = WWWManager.GetOperation<WWWExploreGetStateOperation>(this);
			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}

	/// <summary>探索を開始する。</summary>
	public void RequestExploreGo(ExploreStateModel model, Action<ExploreGoResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;

		this.whenSuccess = delegate (WWWOperation op)
		{
			ExploreGoResultModel result = (ExploreGoResultModel)op.GetVals();
			// The passed model is changed in place: end time and hash from the server, and gFlg 0
			// for an expedition in progress.
			model.endAt = result.endAt;
			model.hash = result.hash;
			model.gFlg = 0;
			
			if (_whenSuccess != null)
			{
				this.successCallback = delegate ()
				{
					_whenSuccess(result);
				};
			}
		};

		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				// Only ExploreFailed sets the restore flag; other errors go to the caller
				// unchanged.
				if (errCode == WWW_ERROR_CODE.ExploreFailed)
				{
					SaveManager.Instance.SaveRestoreExplore(true);
				}

				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWExploreGoOperation op = WWWManager.GetOperation<WWWExploreGoOperation>(this);

			ExploreGoRequestParams exploreGoRequestParams = new ExploreGoRequestParams();
			// Only seq, hour and muid are sent from the model.
			exploreGoRequestParams.seq = model.seq;
			exploreGoRequestParams.hour = model.hour;
			exploreGoRequestParams.muid = model.muid;
			
			op.SetParams(exploreGoRequestParams);
			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}

	/// <summary>探索報酬を取得する。</summary>
	public void RequestExploreAcquire(ExploreStateModel model,
									  Action<ExploreAcquireResultModel, int, int> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;

		this.whenSuccess = delegate (WWWOperation op)
		{
			ExploreAcquireResultModel result = (ExploreAcquireResultModel)op.GetVals();
			// Claiming resets the slot in place: gFlg 1 and hour 0.
			model.gFlg = 1;
			model.hour = 0;
			UserManager um = UserManager.Instance;
			um.SetCoin(result.coin);
			um.SetPoint(result.point);
			um.SetVsTicket(result.bTicket);

			UnitModel user = um.User.GetUnit(result.muid);
			// Gains are worked out before the unit is overwritten: a unit at Lv 10 with result.lv
			// 12 gives levelDiff 2, and Exp works the same way. Both go to the caller with the
			// result.
			int levelDiff = result.lv - user.Lv;
			user.Lv = result.lv;
			int expDiff = result.exp - user.Exp;
			user.Exp = result.exp;
			foreach (ExploreRewardModel reward in result.explore)
			{
				// ユニット報酬がある場合のみ追加
				if (reward.unit.muid != 0)
				{
					um.User.AddUnit(reward.unit); 
					reward.unit.IsNew = um.IsNewUnit(reward.unit.mid);
					um.UpdateBook(reward.unit.mid, GameUtility.BookStatus.Geted);
					NewUnitAdd(reward.unit.muid);
				}
			}

			if (_whenSuccess != null)
			{
				this.successCallback = delegate ()
				{
					_whenSuccess(result, expDiff, levelDiff);
				};
			}
		};

		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				// These five error codes all set the restore flag before the caller's failure
				// callback runs.
				if (errCode == WWW_ERROR_CODE.FailedUnitLv)
				{
					SaveManager.Instance.SaveRestoreExplore(true);
				}
				else if (errCode == WWW_ERROR_CODE.ExploreDataNotFound)
				{
					SaveManager.Instance.SaveRestoreExplore(true);
				}
				else if (errCode == WWW_ERROR_CODE.ExploreAlreadyDone)
				{
					SaveManager.Instance.SaveRestoreExplore(true);
				}
				else if (errCode == WWW_ERROR_CODE.ExploreNowProcessing)
				{
					SaveManager.Instance.SaveRestoreExplore(true);
				}
				else if (errCode == WWW_ERROR_CODE.ExploreAcquireFailed)
				{
					SaveManager.Instance.SaveRestoreExplore(true);
				}

				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWExploreAcquireOperation op = WWWManager.GetOperation<WWWExploreAcquireOperation>(this);

			ExploreAcquireRequestParams queryParams = new ExploreAcquireRequestParams();
			// The claim sends the slot's seq with the hash received from RequestExploreGo.
			queryParams.seq = model.seq;
			queryParams.hash = model.hash;
			
			op.SetParams(queryParams);
			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}
	#endregion


	#region SecretCode関連
	/// <summary>シークレットコードを取得する。</summary>
	public void RequestGetSecretCode(Action<SecretCodeResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;

		this.whenSuccess = delegate (WWWOperation op)
		{
			// When no success callback is given, the result is not read and successCallback stays
			// unset.
			if (_whenSuccess != null)
			{
				SecretCodeResultModel result = (SecretCodeResultModel)op.GetVals();
				
				this.successCallback = delegate ()
				{
					_whenSuccess(result);
				};
			}
		};

		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWGetSecretCodeOperation op = WWWManager.GetOperation<WWWGetSecretCodeOperation>(this);

			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}
	
	public void RequestGetMdCode(string mData, Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;

		// whenSuccess is only registered when a success callback is given.
		if (_whenSuccess != null)
		{
			this.whenSuccess = delegate (WWWOperation op)
			{
				// The caller's callback is stored as is, since no result is passed on.
				this.successCallback = _whenSuccess;
			};
		}

		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWGetMdCodeOperation op = WWWManager.GetOperation<WWWGetMdCodeOperation>(this);
			op.SetParams(mData);

			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}

	public void RequestCertifyMdCode(int userId, string mdCode, Action<CertifyMdCodeResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;

		if (_whenSuccess != null)
		{
			this.whenSuccess = delegate (WWWOperation op)
			{
				CertifyMdCodeResultModel result = (CertifyMdCodeResultModel)op.GetVals();
				
				this.successCallback = delegate ()
				{
					_whenSuccess(result);
				};
			};
		}

		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWCertifyMdCodeOperation op = WWWManager.GetOperation<WWWCertifyMdCodeOperation>(this);
			// The user id and code are sent as one parameter object.
			CertifyMdCodeRequestParams parameters = new CertifyMdCodeRequestParams();
			parameters.userId = userId;
			parameters.mCode = mdCode;
			op.SetParams(parameters);
			
			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}

	/// <summary>デバイス移動を行う。</summary>
	public void RequestMoveDevice(int userId, string mdCode, string hash, Action<MoveDeviceResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;

		if (_whenSuccess != null)
		{
			this.whenSuccess = delegate (WWWOperation op)
			{
				MoveDeviceResultModel result = (MoveDeviceResultModel)op.GetVals();
				this.successCallback = delegate ()
				{
					_whenSuccess(result);
				};
			};
		}

		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWMoveDeviceOperation op = WWWManager.GetOperation<WWWMoveDeviceOperation>(this);

			MoveDeviceRequestParams parameters = new MoveDeviceRequestParams();
			parameters.userId = userId;
			parameters.mCode = mdCode;
			parameters.hash = hash;

			op.SetParams(parameters);
			// This operation gets a fixed 60-second timeout instead of the default.
			op.Timeout = 60.0f;
			
			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}
	#endregion


	#region スレート
	/// <summary>スレート報酬を受け取る。</summary>
	public void RequestReceiveSlateReward(int reId, Action<ReceiveSlateRewardResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;

		if (_whenSuccess != null)
		{
			// All local updates sit inside this handler, which is only registered when a success
			// callback is given; a call without one changes no local currency, units or history.
			this.whenSuccess = delegate (WWWOperation op)
			{
				ReceiveSlateRewardResultModel result = (ReceiveSlateRewardResultModel)op.GetVals();
				
				UserManager um = UserManager.Instance;
				UserModel u = um.User;
				um.SetCoin(result.coin);
				um.SetPoint(result.point);
				um.SetStone(result.mstone);
				um.SetVsTicket(result.bTicket);
				u.StaDrug = result.staDrug;
				// Unlike the other currencies, StaDrug and MonMax are written straight onto the
				// user model.
				u.MonMax = result.monMax;

				// result.unit is null when the reward carries no unit.
				if (result.unit != null)
				{
					result.unit.IsNew = um.IsNewUnit(result.unit.mid);
					um.UpdateBook(result.unit.mid, GameUtility.BookStatus.Geted);
					u.AddUnit(result.unit);

					NewUnitAdd(result.unit.muid);
				}

				// 報酬受け取り済みスレートリワードIDを更新
				um.AddSlateReHis(reId);

				if (_whenSuccess != null)
				{
					this.successCallback = delegate ()
					{
						_whenSuccess(result);
					};
				}
			};
		}

		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWReceiveSlateRewardOperation op = WWWManager.GetOperation<WWWReceiveSlateRewardOperation>(this);

			op.SetParams(reId);

			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}
	#endregion


	#region プレゼント
	/// <summary>プレゼントを受け取る。</summary>
	public void RequestReceiveGift(Action<ReceiveGiftResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;

		this.whenSuccess = delegate (WWWOperation op)
		{
			ReceiveGiftResultModel result = (ReceiveGiftResultModel)op.GetVals();
			UserManager.Instance.SetStone(result.mstone);
			// Sets the lowest bit of Reviews and keeps the others.
			UserManager.Instance.User.Reviews |= 1;

			if (_whenSuccess != null)
			{
				this.successCallback = delegate ()
				{
					_whenSuccess(result);
				};
			}
		};

		if (_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode)
			{
				_whenFailed(errCode);
			};
		}

		if (retry)
		{
			manager.Retry(this);
		}
		else
		{
			WWWReceiveGiftOperation op = WWWManager.GetOperation<WWWReceiveGiftOperation>(this);

			manager.SetOperation(op);
			manager.StartOperations(this);
		}
	}

	/// <summary>購入完了ダイアログを表示する。</summary>
	public void ShowPuchaseDoneDialog(int mstone, bool hasBonus, Action whenEnd)
	{
		// The stone amount is placed in the explanation text; when hasBonus is true a bonus line
		// is added on a new line.
		string text = string.Format(StringUtility.DIALOG_PURCHASE_DONE_EXPLAIN, mstone);
		if (hasBonus) text += "\n" + StringUtility.DIALOG_PURCHASE_BONUS_RECEIVED;

		DialogManager.Instance.ShowOkDialog(
			StringUtility.DIALOG_PURCHASE_DONE_TITLE,
			text,
			StringUtility.YES,
			whenEnd,
			true);
	}
	#endregion


	#region お気に入りユニット
	/// <summary>お気に入りに登録しているユニットの管理情報</summary>
	private FavoriteUnitModel favoriteUnitModel;

	/// <summary>お気に入りユニットをロードする</summary>
	public void LoadFavoriteUnit()
	{
		// Loads only once; later calls keep the in-memory model.
		if (favoriteUnitModel == null)
		{
			int[] uids = SaveManager.Instance.LoadFavoriteUnit();
			favoriteUnitModel = new FavoriteUnitModel(uids);
		}
	}

	/// <summary>お気に入りユニットをセーブする</summary>
	private void SaveFavoriteUnit()
	{
		// Nothing is written before the model exists.
		if (favoriteUnitModel == null) return;

		SaveManager.Instance.SaveFavoriteUnit(favoriteUnitModel.uids.ToArray());
	}

	/// <summary>お気に入りユニットのモデルを取得する</summary>
	private FavoriteUnitModel GetFavoriteUnitModel()
	{
		// Loads lazily, so favorite checks work even before OnInitialize.
		if (favoriteUnitModel == null) LoadFavoriteUnit();
		return favoriteUnitModel;
	}

	/// <summary>
	/// Delegates to the lazily loaded model.
	/// </summary>
	public bool FavoriteUnitContains(int uid)
	{
		return GetFavoriteUnitModel().Contains(uid);
	}

	/// <summary>
	/// Every add writes the whole list back to the save.
	/// </summary>
	public void FavoriteUnitAdd(int uid)
	{
		GetFavoriteUnitModel().Add(uid);
		SaveFavoriteUnit();
	}

	/// <summary>
	/// Every removal writes the whole list back to the save.
	/// </summary>
	public void FavoriteUnitRemove(int uid)
	{
		GetFavoriteUnitModel().Remove(uid);
		SaveFavoriteUnit();
	}
	#endregion


	#region NEWユニット
	/// <summary>NEWマークを貼るユニットの管理情報</summary>
	private NewUnitModel newUnitModel;

	/// <summary>NEWユニットをロードする</summary>
	public void LoadNewUnit()
	{
		// Loads only once, like LoadFavoriteUnit.
		if (newUnitModel == null)
		{
			int[] uids = SaveManager.Instance.LoadNewUnit();
			newUnitModel = new NewUnitModel(uids);
		}
	}

	/// <summary>NEWユニットをセーブする</summary>
	private void SaveNewUnit()
	{
		if (newUnitModel == null) return;

		SaveManager.Instance.SaveNewUnit(newUnitModel.uids.ToArray());
	}

	/// <summary>NEWユニットのモデルを取得する</summary>
	private NewUnitModel GetNewUnitModel()
	{
		// Loads lazily, so NEW marks work even before OnInitialize.
		if (newUnitModel == null) LoadNewUnit();
		return newUnitModel;
	}

	/// <summary>指定されたユニットにNEWマークを貼っているかどうかを返す。</summary>
	public bool NewUnitContains(int uid)
	{
		return GetNewUnitModel().Contains(uid);
	}

	/// <summary>指定されたユニットにNEWマークを貼る。</summary>
	public void NewUnitAdd(int uid)
	{
		// Writes the whole NEW list after each single add; gacha, bonuses and explore rewards call
		// this once per unit.
		GetNewUnitModel().Add(uid);
		SaveNewUnit();
	}

	/// <summary>指定されたユニットのNEWマークを消す。</summary>
	public void NewUnitRemove(int uid)
	{
		GetNewUnitModel().Remove(uid);
		SaveNewUnit();
	}

	/// <summary>デッキ中のユニットのNEWマークを消す。</summary>
	public void RemoveDeckedUnitsNewMark()
	{
		// All deck units are unmarked first and the list is saved once at the end, instead of once
		// per unit.
		NewUnitModel mgr = GetNewUnitModel();
		foreach (int uid in UserManager.Instance.User.Deck.ActiveDeck)
		{
			mgr.Remove(uid);
		}
		SaveNewUnit();
	}
	#endregion

	#region チュートリアル、バージョンアップ、ログインボーナス、メール受領、謎コード発行
	/// <summary>次の自動更新処理の確認時刻を保存して、定期的な自動処理を制御する</summary>
	private DateTime nextCheckUpdateTime = new DateTime(0);

	/// <summary>ログインボーナス＆メール＆拡張チュートリアルを順に確認する</summary>
	public void CheckUpdate(Action whenEnd, bool needLoadingDialog)
	{
		// チュートリアル中は何もしない
		if (GameManager.Instance.IsPlayTutorial)
		{
			// During the main tutorial no login bonus, mail or extension tutorial checks run;
			// whenEnd still runs.
			if (whenEnd != null)
			{
				whenEnd();
			}
			return;
		}

		// Order: login bonus dialogs, then the news view on a bonus day, then the mail and guild
		// checks when due, then the tutorial chain of explore, battle ticket, composite and
		// review, each starting when the one before ends.
		CheckLoginBonus((bool isBonus) =>
		{
			if (isBonus)
			{
				DialogManager.Instance.ShowWebView(GameUtility.URL_NEWS);
			}
			// 追加チュートリアル対応
			Action check_explore_tutorial = () =>
			{
				CheckExploreTutorial(() =>
				{
					CheckBattleTicketTutorial(() =>
					{
						CheckCompositeTutorial(() =>
						{
							CheckUserReview(whenEnd);
						});
					});
				});
			};

			// 自動更新は間隔を開けて定期実行
			if (nextCheckUpdateTime.Ticks <= System.DateTime.Now.Ticks)
			{
				// isBonus is passed as cacheClear, so the mail cache is only cleared on a login
				// bonus day.
				CheckMail(() =>
				{
					GuildManager.Instance.CheckNotification(() =>
					{
						// The next due time is set only after mail and guild checks finish; for
						// example an interval of 5 minutes waits 5 minutes from that point.
						nextCheckUpdateTime = DateTime.Now.AddMinutes((double)GameUtility.CHECK_UPDATE_INTERVAL);
						// The loading dialog opened by the checks is closed before the tutorial
						// chain starts.
						DialogManager.Instance.Hide(check_explore_tutorial);
					}, needLoadingDialog);
				}, needLoadingDialog, isBonus, GameUtility.CHECK_UPDATE_TIMEOUT);
			}
			else
			{
				check_explore_tutorial();
			}
		});
	}
	#endregion


	#region ホーム画面

	/// <summary>ホーム画面に表示するユニット発言を返す</summary>
	public string GetTopNewsText()
	{
		UserModel user = UserManager.Instance.User;
		// Without a switch date the current message is used. With one, the new message NLmsg only
		// appears once server time has reached that date; before it Lmsg is still shown.
		if (string.IsNullOrEmpty(user.NLmsgDate))
		{
			return user.Lmsg;
		}
		else
		{
			DateTime date = GameUtility.ParseDate(user.NLmsgDate);
			DateTime now = WWWManager.Instance.Now;
			if (date.CompareTo(now) > 0)
			{
				return user.Lmsg;
			}
			else
			{
				return user.NLmsg;
			}
		}
	}

	/// <summary>ガチャ画面に表示するユニット発言を返す</summary>
	public string GetGachaText()
	{
		string msg = null;
		UserModel user = UserManager.Instance.User;
		// Same date rule as GetTopNewsText, with a fallback text when the chosen message is empty.
		if (string.IsNullOrEmpty(user.NGmsgDate))
		{
			msg = user.Gmsg;
		}
		else
		{
			DateTime date = GameUtility.ParseDate(user.NGmsgDate);
			DateTime now = WWWManager.Instance.Now;
			if (date.CompareTo(now) > 0)
			{
				msg = user.Gmsg;
			}
			else
			{
				msg = user.NGmsg;
			}
		}
		if (string.IsNullOrEmpty(msg))
		{
			msg = StringUtility.GACHA_NO_MESSAGE;
		}
		return msg;
	}

	/// <summary>探検画面に表示するユニット発言を返す</summary>
	public string GetExploreText()
	{
		string msg = null;
		UserModel user = UserManager.Instance.User;
		// Without a start time Emsg is returned as is. With one, the message is returned with the
		// remaining time only while server time is inside the window and Emsg is not empty;
		// otherwise null is returned.
		if (string.IsNullOrEmpty(user.EmsgBegin))
		{
			msg = user.Emsg;
		}
		else
		{
			DateTime timeBegin = GameUtility.ParseDate(user.EmsgBegin);
			DateTime timeEnd = GameUtility.ParseDate(user.EmsgEnd);
			long now = WWWManager.Instance.Now.Ticks;
			if (timeBegin.Ticks <= now && now < timeEnd.Ticks && !string.IsNullOrEmpty(user.Emsg))
			{
				msg = user.Emsg + " " + StringUtility.TIME_REMAIN + GameUtility.GetTimeLeft(timeEnd);
			}
		}
		return msg;
	}


	/// <summary>ポイントでガチャを引ける回数を取得する。</summary>
	public int GetPointGachaCount()
	{
		UserManager um = UserManager.Instance;
		// Integer division drops any remainder: 250 points at a cost of 100 gives 2.
		return um.User.Point / um.GetGpGachaCost();
	}

	/// <summary>受取可能なスレート報酬の数を取得する</summary>
	private int GetReceivableSlateRewardCountSub()
	{
        UserModel user = UserManager.Instance.User;
        int slate = user.Slate;
        int[] slateReHis = user.SlateReHis;
        int cnt = 0;
        
        // Counts every slate reward in the master list that GameUtility.SlateReceivable accepts
        // for the user's slate value and received history.
        foreach (SlateRewardMasterModel reward in MasterManager.Instance.SlateRewardList)
		{
        	if (GameUtility.SlateReceivable(reward, slate, slateReHis))
        	{
        		++cnt;
        	}
		}
        return cnt;
	}

	/// <summary>受取可能なスレート報酬の数を取得する。表示に反映済みの数と同じ場合は0を返す。</summary>
	public int GetReceivableSlateRewardCount()
	{
		// While SlateRewardCheckLater is set the raw count is returned. Otherwise a count equal to
		// the last one recorded gives 0: for example, last 3 and now 3 gives 0, but now 4 gives 4.
		int cnt = GetReceivableSlateRewardCountSub();
		if (SlateRewardCheckLater)
		{
			return cnt;
		}
		else if (lastReceivableSlateReward == cnt)
		{
			return 0;
		}
		return cnt;
	}

	/// <summary>SlateTopアイコンに表示するスレート報酬の数を再取得する</summary>
	public void RenewalReceivableSlateRewardCount()
	{
		// Records the current count, which makes GetReceivableSlateRewardCount report 0 until it
		// changes, and turns off the check-later mode.
		LastReceivableSlateReward = GetReceivableSlateRewardCountSub();
		SlateRewardCheckLater = false;
	}

	/// <summary>IoE入口の通知の個数。未読メールと受取可能なスレート報酬の合計</summary>
	public int GetEtcNotificationCount()
	{
		// The sum of unread mails and the slate count, so it follows the hiding rule of
		// GetReceivableSlateRewardCount.
		return GetUnreadMailCount() + GetReceivableSlateRewardCount();
	}
	#endregion

	#region ログイン周り
	/// <summary>累計ログインボーナスのチェック</summary>
	private void CheckTotalLoginBonus(Action<bool> whenEnd)
	{
		UserModel user = UserManager.Instance.User;
		// Runs only when there are items, the first item has a nonzero cnt1, and the login count
		// has reached the first item's days.
		if (0 < user.LgItems.Length && 0 < user.LgItems[0].cnt1 && user.LgItems[0].days <= user.LgCnt)
		{
			int ite = 0;
			Action attempt = null;

			attempt = () =>
			{
				LoginItemModel a = user.LgItems[ite];
				LoginItemModel b = null;

 				// Each dialog shows item ite with the next one; b stays null for the last item.
 				if ( ite < user.LgItems.Length - 1 )
					b = user.LgItems[ite + 1];

				DialogManager.Instance.ShowTotalLoginBonusDialog(a, b,
					() =>
					{
						// 最後の二つは一緒に表示済み
						if ( user.LgItems.Length - 2 <= ite )
						{
							// The loop stops once ite reaches the last two items, since they were
							// shown together. With four items: (0,1), (1,2), (2,3), then the end.
							// With one item: a single dialog with b null.
							if (whenEnd != null)
							{
								whenEnd(true);
							}
						}
						else
						{
							ite++;
							attempt();
						}
					});
			};

			attempt();
		}
		else
		{
			if (whenEnd != null)
			{
				// whenEnd gets true on both branches, because this is only reached after a new
				// login day was found.
				whenEnd(true);
			}
		}
	}

	/// <summary>ログインボーナスのチェック</summary>
	public void CheckLoginBonus(Action<bool> whenEnd)
	{
		UserModel user = UserManager.Instance.User;
		// A new login day is detected when the saved count differs from the server's LgCnt; the
		// LoginDays setter saves at once, so the dialog shows only once per count.
		if (loginDays != user.LgCnt)
		{
			LoginDays = user.LgCnt;
			prevTime = WWWManager.Instance.Now;

			// A nonzero welcome count picks the welcome dialog instead of the normal one; both go
			// on to the total-login check.
			if ( 0 < user.LgwCnt )
			{
				// ウェルカムボーナス
				DialogManager.Instance.ShowWelcomeBonusDialog(
					delegate()
					{
						CheckTotalLoginBonus(whenEnd);
					});
			}
			else
			{
				// 通常のログインボーナス
				DialogManager.Instance.ShowLoginBonusDialog(
					delegate
					{
						CheckTotalLoginBonus(whenEnd);
					});
			}
		}
		else
		{
			if (whenEnd != null)
			{
				// false tells CheckUpdate there was no bonus this time.
				whenEnd(false);
			}
		}
	}

	/// <summary>メールをチェックする。</summary>
	public void CheckMail(Action whenEnd, bool needLoadingDialog = true, bool cacheClear = true, float timeout = 0.0f)
	{
		UserModel user = UserManager.Instance.User;
		Action attempt = null;
		// Starts with GameUtility.MailCheckMax mails per page and may grow it as described below.
		int limit = GameUtility.MailCheckMax;
		
		if (cacheClear)
		{
			ClearMailCache();
		}

		attempt = () =>
		{
			UserGetMailsRequestParams parameters = new UserGetMailsRequestParams();
			parameters.time = lastMailCheckedAt;
			parameters.limit = limit;
			
			// If another request is already loading, the check ends at once with no request and
			// nothing retried.
			if (WWWManager.Instance.IsLoading)
			{
				if (whenEnd != null)
				{
					whenEnd();
				}
				return;
			}
			
			this.RequestUserGetMails(parameters,
				delegate (UserGetMailsResultModel res)
				{
					foreach (UserMailModel m in res.mails)
					{
						AddMail(m);
					}

					// ローカルセーブにメールのインデックスを上書きする
					int newHash = MenuUtility.GetHash(mailIndex.ToArray());
					if (newHash != mailIndexHash)
					{
						mailIndexHash = newHash;
						SaveManager.Instance.SaveMailIndex(mailIndex);
					}

					// 続きのメールを取得
					if (res.mails.Length == limit)
					{
						if (parameters.time.Ticks == lastMailCheckedAt.Ticks)
						{
							limit += 10;
						}
						else
						{
							limit = GameUtility.MailCheckMax;
						}
						attempt();
					}
					else
					{
						if (whenEnd != null) whenEnd();
					}
				},
				delegate (WWW_ERROR_CODE errorCode)
				{
					// A failed page ends the check quietly; mails already added stay.
					if (whenEnd != null) whenEnd();
				},
				() =>
				{
					if (needLoadingDialog)
					{
						DialogManager.Instance.ShowLoadingDialog(StringUtility.MAIL_RECEIVING, false);
					}
				},
				timeout, false);
		};

		attempt();
	}

	/// <summary>対戦チケットチュートリアル判定。</summary>
	public void CheckBattleTicketTutorial(Action whenEnd = null)
	{
		// Shown only while its bit is unset and the user has at least one VS ticket.
		if (! IsExtTutorialCrear(GameUtility.ExtTutorialFlag.BattleTicket) && 0 < UserManager.Instance.User.VsTicket)
		{
			BattleTicketTutorial(whenEnd);
		}
		else
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
		}
	}

	/// <summary>対戦チケットチュートリアル。</summary>
	private void BattleTicketTutorial(Action whenEnd)
	{
		// The arrow is removed and the bit set when the dialog closes, before whenEnd.
		GameManager.Instance.CreateVsTicketArrow();

		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_TICKET_01, GameUtility.TutorialPosition.Middle,
			() =>
			{
				GameManager.Instance.DestroyTutorialArrow();
				SetExtTutorialCrear(GameUtility.ExtTutorialFlag.BattleTicket);
				
				if (whenEnd != null)
				{
					whenEnd();
				}
			});
	}

	/// <summary>BPフィーバーチュートリアル判定。</summary>
	public void CheckBPFeverTutorial(Action whenEnd)
	{
		// Needs all of these: the bit unset, at least one VS ticket, user level at least
		// GameUtility.BP_FEVER_USER_RANK, and a battle period in progress.
		if (! IsExtTutorialCrear(GameUtility.ExtTutorialFlag.BPFever) && 0 < UserManager.Instance.User.VsTicket &&
			GameUtility.BP_FEVER_USER_RANK <= UserManager.Instance.User.Lv && UserManager.Instance.IsBattlePeriod())
		{
			BPFeverTutorial(whenEnd);
		}
		else
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
		}
	}

	/// <summary>BPフィーバーチュートリアル。</summary>
	private void BPFeverTutorial(Action whenEnd)
	{
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BP_FEVER_01, GameUtility.TutorialPosition.Middle,
			() =>
			{
				SetExtTutorialCrear(GameUtility.ExtTutorialFlag.BPFever);
				
				if (whenEnd != null)
				{
					whenEnd();
				}
			});
	}

	/// <summary>探索チュートリアル判定。</summary>
	public void CheckExploreTutorial(Action whenEnd)
	{
		// Shown only once the user owns at least five units and the bit is unset.
		if (! IsExtTutorialCrear(GameUtility.ExtTutorialFlag.Explore) && 5 <= UserManager.Instance.User.UnitCount)
		{
			ExploreTutorial(whenEnd);
		}
		else
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
		}
	}

	/// <summary>探索チュートリアル。</summary>
	private void ExploreTutorial(Action whenEnd)
	{
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_EXPLORE_01, GameUtility.TutorialPosition.Middle,
			() =>
			{
				// The monster tab arrow appears between the two dialogs and is removed after the
				// second.
				GameManager.Instance.CreateTabArrow(GameUtility.TabType.Monster);

				DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_EXPLORE_02, GameUtility.TutorialPosition.Middle,
					() =>
					{
						GameManager.Instance.DestroyTutorialArrow();
						SetExtTutorialCrear(GameUtility.ExtTutorialFlag.Explore);
						
						if (whenEnd != null)
						{
							whenEnd();
						}
					});
			});
	}
	
	/// <summary>GPガチャチュートリアル判定。</summary>
	public void CheckGpGachaTutorial(Action whenEnd)
	{
		// Only the tutorial bit decides here; no other condition is checked.
		if (! IsExtTutorialCrear(GameUtility.ExtTutorialFlag.GpGacha))
		{
			GpGachaTutorial(whenEnd);
		}
		else
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
		}
	}

	/// <summary>GPガチャチュートリアル。</summary>
	private void GpGachaTutorial(Action whenEnd)
	{
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_GP_GACHA_01, GameUtility.TutorialPosition.Middle,
			() =>
			{
				SetExtTutorialCrear(GameUtility.ExtTutorialFlag.GpGacha);
				
				if (whenEnd != null)
				{
					whenEnd();
				}
			});
	}

	/// <summary>名前入力</summary>
	public void TutorialNameInput(Action whenEnd)
	{
		DialogManager.Instance.ShowRegistUserNameDialog(
			(string name) =>
			{
				// An NG name shows a notice and then reopens this dialog, so input repeats until
				// an allowed name is given.
				if (GameUtility.IsNgWord(name))
				{
					DialogManager.Instance.ShowSimpleDialog(StringUtility.USER_NAME_INVALID, StringUtility.YES,
						() => TutorialNameInput(whenEnd));
					return;
				}
				
				Action<bool> attempt = null;

				// The first call sends a new request; after a failure the retry dialog calls
				// attempt(true), which hands the retry to WWWManager.Retry.
				attempt = (bool retry) =>
				{
					DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
					RequestChangeName(name,
						()=>
						{
							DialogManager.Instance.Hide(
								()=>
								{
									// The main tutorial is finished before the last guide dialog,
									// and tab and back locks are lifted only after that dialog
									// closes.
									GameManager.Instance.FinishTutorial(GameUtility.TutorialState.Finish);

									DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_GACHA621, GameUtility.TutorialPosition.Middle,
										()=>
										{
											GameManager.Instance.OffTabLockAll();
											GameManager.Instance.OffBackLock();

											if (whenEnd != null) whenEnd();
										});
								});
						},
						(WWW_ERROR_CODE errorCode) =>
						{
							DialogManager.Instance.Hide(
								()=>
								{
									DialogManager.Instance.ShowRetryDialog(
										StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode,
										()=>
										{
											attempt(true);
										});
								});
						},
						retry);
				};

				attempt(false);
			});
	}
	
	/// <summary>スレート報酬の受け取り可否をチェックして、受け取り可能ならダイアログを表示する</summary>
	public void CheckSlateReceivable(Action whenEnd)
	{
		// While check-later is set and the count has not changed, no dialog is shown. A changed
		// count falls through, and GetReceivableSlateRewardCount then returns the raw count, so
		// the dialog appears again.
		if (SlateRewardCheckLater && (lastReceivableSlateReward == GetReceivableSlateRewardCountSub()))
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
		}
		else if (0 < GetReceivableSlateRewardCount())
		{
			DialogManager.Instance.ShowYesNoDialog(
				StringUtility.SLATE_RECEIVABLE_TITLE, StringUtility.SLATE_RECEIVABLE_EXPLAIN, StringUtility.YES, StringUtility.LATER,
				() =>
				{
					// Iの報酬一覧画面へ
					GotoSlateList();
				},
				() =>
				{
					// 次回からスレートが解放された時はダイアログを表示しない
					SlateRewardCheckLater = true;
					// Choosing later records the current count along with the flag, so the same
					// count does not bring the dialog back.
					LastReceivableSlateReward = GetReceivableSlateRewardCountSub();

					// Yesで画面遷移かLaterでダイアログ終了なので、whenEndにあたるdelegate (){}の形で表現することができなかった。
					if (whenEnd != null)
					{
						whenEnd();
					}
				});
		}
		else
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
		}
	}

	/// <summary>Go Ioe collection.</summary>
	private void GotoSlateList()
	{
		// Does nothing when no object with the MenuTab tag exists.
		GameObject go = GameObject.FindGameObjectWithTag("MenuTab");
		if (go != null)
		{
			UITabController uiTabController = go.GetComponent<UITabController>();
			uiTabController.GoToSlateListView();
		}
	}

	/// <summary>Iの入り方チュートリアル</summary>
	public void CheckSlateListTutorial(Action whenEnd = null)
	{
		// Shown only while its bit is unset; nothing else is checked.
		if (! IsExtTutorialCrear(GameUtility.ExtTutorialFlag.SlateList))
		{
			SlateListTutorial(whenEnd);
		}
		else
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
		}
	}

	/// <summary>Iの入り方チュートリアル</summary>
	private void SlateListTutorial(Action whenEnd)
	{
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_SLATE_LIST_01, GameUtility.TutorialPosition.Middle,
			() =>
			{
				SetExtTutorialCrear(GameUtility.ExtTutorialFlag.SlateList);
				
				if (whenEnd != null)
				{
					whenEnd();
				}
			});
	}
	
	/// <summary>合成チュートリアル判定。</summary>
	private void CheckCompositeTutorial(Action whenEnd)
	{
		// Shown only after the dungeon GameUtility.COMPOSITE_TUTORIAL_UNLOCK_DUNGEON_ID is cleared
		// and while the bit is unset.
		if (! IsExtTutorialCrear(GameUtility.ExtTutorialFlag.Composite) && UserManager.Instance.IsClearDungeon(GameUtility.COMPOSITE_TUTORIAL_UNLOCK_DUNGEON_ID))
		{
			CompositeTutorial1(whenEnd);
		}
		else
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
		}
	}

	/// <summary>合成チュートリアル。</summary>
	private void CompositeTutorial1(Action whenEnd)
	{
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_COMPOSITE_01, GameUtility.TutorialPosition.Middle,
			() =>
			{
				// Same arrow pattern as the explore tutorial, with the second dialog lower on the
				// screen.
				GameManager.Instance.CreateTabArrow(GameUtility.TabType.Monster);

				DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_COMPOSITE_02, GameUtility.TutorialPosition.LowerMiddle,
					() =>
					{
						GameManager.Instance.DestroyTutorialArrow();
						SetExtTutorialCrear(GameUtility.ExtTutorialFlag.Composite);
						
						if (whenEnd != null)
						{
							whenEnd();
						}
					});
			});
	}
	
	/// <summary>グーグルプレイ、アプストアのレビュー誘導に関する判定。</summary>
	public void CheckUserReview(Action whenEnd)
	{
		// Both buttons set the bit, so the prompt appears once whichever the user picks; only the
		// review button opens the store page.
		if (! IsExtTutorialCrear(GameUtility.ExtTutorialFlag.UserReview) && UserManager.Instance.IsClearDungeon(GameUtility.REVIEW_DIALOG_DUNGEON_ID)) 
		{
			DialogManager.Instance.ShowYesNoDialog(StringUtility.ETC_TOP_TITLE_REVIEW, StringUtility.DIALOG_REVIEW_EXPLAIN, StringUtility.REVIEW, StringUtility.LATER,
			() =>
			{
				SetExtTutorialCrear(GameUtility.ExtTutorialFlag.UserReview);
				Application.OpenURL(GameUtility.URL_REVIEW_SITE);
				if (whenEnd != null)
				{
					whenEnd();
				}
			},
			() =>
			{
				SetExtTutorialCrear(GameUtility.ExtTutorialFlag.UserReview);
				if (whenEnd != null)
				{
					whenEnd();
				}
			});
		}
		else
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
		}
	}
	#endregion
	
	
	
	#region ユニットソート
	/// <summary>現在設定されているソート条件で、ユニットの比較オブジェクトを取得する。</summary>
	private IComparer GetUnitModelSorter(GameUtility.UnitModelCaster caster)
	{
		// Comparers are added in priority order: the filter when any filter bit is set, then the
		// primary key, then the secondary key, each skipped when Num. For example, filterFlag 0,
		// sortType Fav and sortType2 Num gives Fav, then number, then uid.
		GameUtility.UnitModelComparerBuilder builder = new GameUtility.UnitModelComparerBuilder(caster);

		if (filterFlag != 0)
		{
			builder.Append(new GameUtility.FilterSorter());
		}
		if (sortType != GameUtility.SortType.Num)
		{
			// The sorter table is indexed by the enum's int value, so its order must match
			// GameUtility.SortType.
			builder.Append(GameUtility.UnitModelSorters[(int)sortType]);
		}
		if (sortType2 != GameUtility.SortType.Num)
		{
			builder.Append(GameUtility.UnitModelSorters[(int)sortType2]);
		}
		
		// どちらのソート条件も番号順ではない場合、番号順とUID順を追加する。
		if (sortType != GameUtility.SortType.Uid && sortType2 != GameUtility.SortType.Uid)
		{
			// Number and uid are added as tie-breakers unless either key already sorts by Uid, so
			// the order is always complete.
			builder.Append(new GameUtility.NumberSorter());
			builder.Append(new GameUtility.UidSorter());
		}
		
		return builder.Make();
	}

	/// <summary>現在のソート条件で、ユニットデッキ編集画面の比較オブジェクトを取得する。</summary>
	public IComparer GetUnitDeckEditItemSorter()
	{
		// Each public getter only chooses how a list item is turned into a UnitModel; the sort
		// keys are shared.
		return GetUnitModelSorter(GameUtility.UnitDeckEditItemToUnitModel);
	}

	/// <summary>現在のソート条件で、売却画面の比較オブジェクトを取得する。</summary>
	public IComparer GetUnitSellItemSorter()
	{
		return GetUnitModelSorter(GameUtility.UnitSellItemToUnitModel);
	}
	
	/// <summary>現在のソート条件で、共通ユニット一覧表示の比較オブジェクトを取得する。</summary>
	public IComparer GetCommonUnitCellSorter()
	{
		return GetUnitModelSorter(GameUtility.CommonUnitCellToUnitModel);
	}
	#endregion


	
	#region ローカルセーブ
	/// <summary>ユニットのソート条件をロードする</summary>
	public void LoadSortType()
	{
		// Written to the fields directly, so loading does not save again.
		sortType = (GameUtility.SortType)SaveManager.Instance.LoadSortType();
		sortType2 = (GameUtility.SortType)SaveManager.Instance.LoadSortType2();
		// A secondary key equal to the primary adds nothing, so it is reset to Num.
		if (sortType == sortType2)
		{
			sortType2 = GameUtility.SortType.Num;
		}
	}

	/// <summary>ユニットのフィルタ条件をロードする</summary>
	public void LoadFilterFlag()
	{
		filterFlag = SaveManager.Instance.LoadFilterFlag();
	}

	/// <summary>最後に確認したニュースの時刻をロードする</summary>
	public void LoadNewsViewedAt()
	{
		// Rebuilds the time from the saved tick count; a stored 0 gives DateTime.MinValue.
		newsViewedAt = new DateTime(SaveManager.Instance.LoadNewsViewedAt());
	}

	/// <summary>最後に確認したニュースの時刻をセーブする</summary>
	private void SaveNewsViewedAt()
	{
		SaveManager.Instance.SaveNewsViewedAt(newsViewedAt.Ticks);
	}

	/// <summary>ニュースのハッシュをロードする</summary>
	public void LoadNewsMessageHash()
	{
		newsMessageHash = SaveManager.Instance.LoadNewsMessageHash();
	}

	/// <summary>ニュースのハッシュをセーブする</summary>
	private void SaveNewsMessageHash()
	{
		SaveManager.Instance.SaveNewsMessageHash(newsMessageHash);
	}

	/// <summary>ログイン日数をロードする</summary>
	public void LoadLoginDays()
	{
		loginDays = SaveManager.Instance.LoadLoginDays();
	}

	/// <summary>ログイン日数をセーブする</summary>
	private void SaveLoginDays()
	{
		SaveManager.Instance.SaveLoginDays(loginDays);
	}

	private void LoadLastReceivableSlateReward()
	{
		// Written to the field directly so loading does not trigger the setter's save.
		lastReceivableSlateReward = SaveManager.Instance.LoadLastReceivableSlateReward();
	}

	private void LoadSlateRewardCheckLater()
	{
		slateRewardCheckLater = SaveManager.Instance.LoadSlateRewardCheckLater();
	}
	#endregion


	#region 拡張チュートリアル
	/// <summary>拡張チュートリアルのクリア済みフラグ.</summary>
	public void LoadExtTutorialFlag()
	{
		// Written to the field directly; the property setter is not used.
		extTutorialFlag = SaveManager.Instance.LoadExtTutorialFlag();
	}

	/// <summary>拡張チュートリアルのクリア済みフラグ.</summary>
	private void SaveExtTutrorialFlag()
	{
		SaveManager.Instance.SaveExtTutorialFlag (extTutorialFlag);
	}

	/// <summary>拡張チュートリアルがクリア済みかどうか.</summary>
	public bool IsExtTutorialCrear(GameUtility.ExtTutorialFlag flag)
	{
		// When playTutorial is false every extension tutorial counts as cleared, so none are
		// shown. Otherwise the flag's bit is tested: for example a flag of value 4 against a
		// stored 5 gives a nonzero AND, which means cleared.
		if (!GameManager.Instance.playTutorial) { return true; }
		return ((extTutorialFlag & (int)flag) != 0);
	}

	/// <summary>拡張チュートリアルをクリア済みにする.</summary>
	public void SetExtTutorialCrear(GameUtility.ExtTutorialFlag flag)
	{
		// Goes through the property, so the save only happens when the bit was not already set.
		ExtTutorialFlag |= (int)flag;
	}
	#endregion

	#region BPフィーバー判定
	/// <summary>BP FEVER タイマー設定</summary>
	private void LoadBpFever()
	{
		// The saved end time of BP fever goes to GameManager, which keeps the timer.
		GameManager.Instance.SetBpFeverTime(SaveManager.Instance.LoadBpFeverEndTime());
	}
	#endregion

	#region VSチケット
	private void LoadVsTicketBet()
	{
		// Replaces the default of 1 with the saved bet.
		vsTicketBet = SaveManager.Instance.LoadVsTicketBet();
	}
	#endregion

	#region 探索

	public void LoadExploreIndex()
	{
		// Assigning through the setter also writes the loaded value back to the save.
		selectedExpoloreIndex = SaveManager.Instance.LoadExploreIndex();
	}

	private void SaveExploreIndex()
	{
		SaveManager.Instance.SaveExploreIndex(selectedExpoloreIndex);
	}

	public void LoadExplore()
	{
		// The array is rebuilt on every call; slot i holds the state saved under seq i + 1, which
		// can be null.
		explore = new ExploreStateModel[GameUtility.EXPLORE_NUM_MAX];
		for (int i = 0; i < explore.Length; i++)
		{
			explore[i] = SaveManager.Instance.LoadExplore(i + 1);
		}
	}
	
	public bool IsExploreUnlocked(int index)
	{
		// Indexes outside 0 to EXPLORE_NUM_MAX - 1 count as locked instead of throwing.
		if (0 > index || GameUtility.EXPLORE_NUM_MAX <= index)
		{
			return false;
		}
		int rank = UserManager.Instance.User.Lv;
		// A slot unlocks once the user's level reaches its entry in
		// GameUtility.EXPLORE_UNLOCK_RANK.
		return GameUtility.EXPLORE_UNLOCK_RANK[index] <= rank;
	}
	
	public bool IsExploring(int uid)
	{
		// Matches on uid, so only that exact unit counts; empty slots are skipped.
		if (explore == null) return false;
		
		foreach (ExploreStateModel model in explore)
		{
			if (model == null) continue;
			
			if (model.muid == uid)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Matches on the unit's Id instead of its uid, so any copy with that Id counts. Slots whose
	/// unit is no longer owned are skipped.
	/// </summary>
	public bool IsExploringWithId(int id)
	{
		if (explore == null) return false;

		UserModel u = UserManager.Instance.User;

		foreach (ExploreStateModel m in explore)
		{
			if (m == null) continue;

			UnitModel unit = u.GetUnit(m.muid);
			if ( unit == null ) continue;

			if (unit.Id == id)
				return true;
		}
		return false;
	}

	public int GetUnitNotificationCount()
	{
		// チュートリアル中は登録しない
		if (GameManager.Instance.IsPlayTutorial)
		{
			return 0;
		}
		// No badge during the main tutorial, before explore states are loaded, or before the
		// explore tutorial is cleared.
		if (explore == null)
		{
			return 0;
		}
		if (!IsExtTutorialCrear(GameUtility.ExtTutorialFlag.Explore))
		{
			return 0;
		}
		int count = 0;
		// A slot can add up to two: one for a finished expedition and one when its slot is
		// unlocked (seq - 1 gives the index) and nothing is running. For example, a finished slot
		// that is unlocked and not exploring adds 2.
		foreach (ExploreStateModel model in explore)
		{
			if (model == null) continue;
			
			if (model.HasFinished)
			{
				count++;
			}
			if (IsExploreUnlocked(model.seq - 1) && !model.IsExploring)
			{
				count++;
			}
		}
		return count;
	}
	#endregion

	#region SE
	public void PlaySeDecide()
	{
		// Plays the clip set in the inspector through SoundManager.
		SoundManager.Instance.PlayOneShot(seDecide);
	}

	public void PlaySeCancel()
	{
		SoundManager.Instance.PlayOneShot(seCancel);
	}
	#endregion
}
