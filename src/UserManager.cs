/*
 * Holds the player's account state loaded from the server and answers the game's questions about
 * stamina, decks, dungeon progress, picture-book entries, currencies and gacha bonuses. A reload
 * runs as a two-step chain: the user-data request's result arrives through WWWSuccess, which
 * stores it and flags stale master-data tables, and then Complete dispatches on restState, either
 * queuing master-data reloads or closing the loading dialog. SetUpUserModel must run after a load
 * so that the user model and its saved decks exist; most members dereference the user model or the
 * loaded model without checks. Status mutators notify a single registered callback after each
 * change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * ユーザマネージャクラス
 */
[ExecuteInEditMode]
public class UserManager : MonoBehaviour, WWWManagerDelegate, WWWOperationDelegate
{
	private const string TAG = "UserManager";
	
	/// <summary>
	/// One flag per MasterDataType, set by CheckUpdateMasterData when the client's copy of that
	/// table is missing or older than the server's; UpdateMasterData reads it.
	/// </summary>
	private bool[] verUp = new bool[(int)MasterDataType.Num];
	
	/* ユーザモデル */
	private UserModel user;
	public UserModel User {
		get { return user; }
	}
	
	/* サーバから取得したユーザデータ */
	private LoadUserModel loadUserModel;
	
	/// <summary>
	/// Returns 0 while no user data has been loaded, otherwise the server's version for that table.
	/// </summary>
	public int GetVersion(MasterDataType type)
	{
		if (loadUserModel == null) {
			return 0;
		}
		return loadUserModel.ver[(int)type];
	}
	
	/// <summary>
	/// When every table is flagged, it requests the whole master data through a single SetOperation
	/// call; otherwise it queues one operation per flagged type. Bonus data is queued on the
	/// partial path even when nothing is flagged, so the queue is never empty there. If
	/// MasterDataType.Num were zero, the loop would not run and the full request would be issued.
	/// </summary>
	public void UpdateMasterData()
	{
		bool isNeedNot = true;
		foreach (var up in verUp) {
			if (!up) {
				isNeedNot = false;
				break;
			}
		}
		if (isNeedNot) {
			MasterManager.Instance.SetOperation();
		}
		else {
			// 要求をキュー登録
			if (verUp[(int)MasterDataType.NDungeon]) {
				MasterManager.Instance.SetDungeonOperation(GameUtility.DungeonType.Normal);
			}
			if (verUp[(int)MasterDataType.SDungeon]) {
				MasterManager.Instance.SetDungeonOperation(GameUtility.DungeonType.Special);	
			}
			if (verUp[(int)MasterDataType.GDungeon]) {
				MasterManager.Instance.SetDungeonOperation(GameUtility.DungeonType.Guerrilla);	
			}
			if (verUp[(int)MasterDataType.FItem]) {
				MasterManager.Instance.SetOperation<WWWFieldItemOperation>();	
			}
			if (verUp[(int)MasterDataType.Unit]) {
				MasterManager.Instance.SetOperation<WWWUnitOperation>();	
			}
			if (verUp[(int)MasterDataType.LUnitOpt]) {
				MasterManager.Instance.SetOperation<WWWLUnitOptOperation>();
			}
			if (verUp[(int)MasterDataType.Skill]) {
				MasterManager.Instance.SetOperation<WWWSkillOperation>();
			}
			if (verUp[(int)MasterDataType.LeaderSkill]) {
				MasterManager.Instance.SetOperation<WWWLeaderSkillOperation>();
			}
			if (verUp[(int)MasterDataType.LargeSkill]) {
				MasterManager.Instance.SetOperation<WWWLargeSkillOperation>();
			}
			if (verUp[(int)MasterDataType.SlateReward]) {
				MasterManager.Instance.SetOperation<WWWSlateRewardOperation>();
			}
			if (verUp[(int)MasterDataType.Asset]) {
				MasterManager.Instance.SetOperation<WWWAssetBundleMasterOperation>();
			}
			MasterManager.Instance.SetOperation<WWWBonusDataOperation>();
		}
		
	}
	
	
	/* ユーザニューデータリロード時間 */
	private DateTime nextReloadTime;
	/// <summary>
	/// Computed in SetLoadUserModel as the next 04:00 at least one moment after now.
	/// </summary>
	public DateTime NextReloadTime {
		get { return nextReloadTime; }
	}
	
	// 次のデイリーレア挑戦情報
	public string DHash {
		get { return loadUserModel.dHash; }
	}
	
	public int DDungId {
		get { return loadUserModel.dDungId; }
	}
	
	public int DFid {
		get { return loadUserModel.dFid; }
	}
	
	// 次の武器挑戦情報
	public string BHash {
		get { return loadUserModel.bHash; }
	}
	
	// チャレンジクエストの挑戦情報
	public string CDHash {
		get { return loadUserModel.cDHash; }
	}
	
	/// <summary>
	/// Stamina is not stored as a count: staMax and staMaxTime, the moment it becomes full again,
	/// are enough for GetStamina to derive the current value.
	/// </summary>
	private int staMax;       // 最大値
	private DateTime staMaxTime; // 最大時点までの時間
	
    /// <summary>
    /// Maps the last decimal digit of the uid onto groups 0 to 4 by repeating the pattern. For
    /// example, uid 17 gives digit 7, and table entry 7 is group 2.
    /// </summary>
    public int UserGroup
    {
        get
        {
            int uid = WWWManager.Instance.Uid % 10;
            
            int[] uid_to_user_group = { 0, 1, 2, 3, 4, 0, 1, 2, 3, 4 };
            return uid_to_user_group[uid];
        }
    }

	/// <summary>
	/// Null until a user model has been loaded.
	/// </summary>
	public GRuleModel[] GRuleModels
	{
		get
		{
			if(loadUserModel == null)
			{
				return null;		
			}
				
			return loadUserModel.gRules;
		}
	}


	/* シングルトン実装 */
	private static UserManager instance = null;
	/// <summary>
	/// Resolves lazily. It first looks for a root object named ManagerCollection, then instantiates
	/// a prefab of that name from Resources, and finally creates an empty GameObject. It then
	/// reuses the UserManager already on that object or adds one, so repeated calls return the same
	/// component.
	/// </summary>
	public static UserManager Instance {
		get {
			if (instance == null) {
				GameObject obj = GameObject.Find("/ManagerCollection");
				if (obj == null) {
					UnityEngine.Object p = Resources.Load("ManagerCollection");
					if (p) {
						obj = Instantiate(p) as GameObject;
					}
					if (obj == null) {
						obj = new GameObject("ManagerCollection");
					}
				}
				if (obj) {
					if (obj.GetComponent<UserManager>()) {
						instance = obj.GetComponent<UserManager>();
					}
					else {
						instance = obj.AddComponent<UserManager>();
					}
				}					
			}
			return instance;
		}
	}

	/* 解放 */
	public void OnApplicationQuit()
	{
		// Clearing the static reference makes the next access resolve the instance again instead
		// of holding a destroyed component.
		instance = null;
	}
	
	/* ユーザ更新 */
	private RestState restState;
	
	/// <summary>
	/// Holds a single listener; assigning through OnStatusUpdated replaces any earlier one rather
	/// than adding to it.
	/// </summary>
	private Action onStatusUpdated;
	
	public Action OnStatusUpdated
    {
        set
        {
            onStatusUpdated = value;
        }
    }
	
	
	/**
	 * ユーザデータを要求
	 */
	public void SetOperation()
	{
		// restState must be set before the request starts, because Complete uses it to choose
		// which completion handler runs.
		restState = RestState.LoadUserData;
		WWWManager wwwManager = WWWManager.Instance;
		// The operation is created with this manager as its delegate, so a successful result comes
		// back through WWWSuccess.
		wwwManager.SetOperation(WWWManager.GetOperation<WWWUserOperation>(this));
	}
	
	/**
	 * ユーザデータをリロード
	 * 
	 * @param System.Action _whenEnd 終了時処理
	 */
	private Action reloadDataEnd = null;
	/// <summary>
	/// Stores the callback so that both completion handlers and the retry path can pass it on. The
	/// loading dialog stays up until one of them hides it.
	/// </summary>
	public void RequestReloadData(Action _whenEnd)
	{
		reloadDataEnd = _whenEnd;
		DialogManager.Instance.ShowLoadingDialog(StringUtility.LOAD, true);
		SetOperation();
		WWWManager.Instance.StartOperations(this);
	}
	
	private delegate void CompliteHandler(WWW_RESULT rCode, WWW_ERROR_CODE errorCode);
	
	private delegate void SetDataHandler(WWWOperation op);
	
	/**
	 * 終了が飛んでこないためのリカバリ
	 * WWWOprationが終了したタイミングで呼ばれる
	 */
	public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		// The array index is the RestState value, so the order of the entries must match the enum:
		// LoadUserData is 0 and LoadMasterData is 1.
		CompliteHandler[] funcs = new CompliteHandler[]{
			LoadUserDataComplite,
			LoadMasterDataComplite
		};
		funcs[(int)restState](rCode, errorCode);
	}
	
	/// <summary>
	/// Relies on verUp having been filled by SetLoadUserModel when the user data arrived. If
	/// UpdateMasterData queued anything, the state switches to LoadMasterData and the queue runs;
	/// otherwise the dialog closes and reloadDataEnd runs.
	/// </summary>
	private void LoadUserDataComplite(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		if (rCode == WWW_RESULT.Success) {
			// マスターデータバージョンチェック
			UpdateMasterData();
			// マスターデータリロード
			if (WWWManager.Instance.Count > 0) {
				restState = RestState.LoadMasterData;
				WWWManager.Instance.StartOperations(this);
			}
			else {
				DialogManager.Instance.Hide(reloadDataEnd);
			}
		}
		else {
			// The pending queue is emptied before offering a retry, because the retry starts the
			// whole reload again through RequestReloadData with the same end callback.
			WWWManager.Instance.Clear();
			DialogManager.Instance.Hide(() => {
				// リロードしてほしい
				DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, 
					StringUtility.COMMUNICATION_GO_RETRY, 
					errorCode,
					() => {
						RequestReloadData(reloadDataEnd);
					},
					true);
			});
		}
	}
	
	private void LoadMasterDataComplite(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		if (rCode == WWW_RESULT.Success) {
			DialogManager.Instance.Hide(reloadDataEnd);
		}
		else {
			DialogManager.Instance.Hide(() => {
				// リロードしてほしい
				DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, 
					StringUtility.COMMUNICATION_GO_RETRY, 
					errorCode,
					() => {
						// Unlike the user-data failure, the queue is kept and WWWManager retries
						// it in place, so only the master-data step repeats.
						WWWManager.Instance.Retry(this);
					},
					true);
			});
		}
	}
	
	/// <summary>
	/// Saved decks are a flat array in which deck d, slot s sits at d * DECK_SLOT_NUM_MAX + s. Any
	/// exception falls back to CreateDefaultDecks, including a short array, a uid the player no
	/// longer owns, or an empty first slot in decks 0 to 3. GameUtility.INVALID_UID is accepted as
	/// an empty slot.
	/// </summary>
	public void LoadDecks()
	{
		try {
			int[] decks = SaveManager.Instance.LoadDecks();
			if (decks.Length < DeckModel.DECK_NUM_MAX * DeckModel.DECK_SLOT_NUM_MAX) {
				throw new ArgumentException();
			}
			for (int index = 0; index < DeckModel.DECK_NUM_MAX; index++) {
				for (int slot = 0; slot < DeckModel.DECK_SLOT_NUM_MAX; slot++) {
					int uid = decks[index * DeckModel.DECK_SLOT_NUM_MAX + slot];
					if (uid == GameUtility.INVALID_UID) {
						user.Deck.Decks[index, slot] = uid;
					}
					else if (user.UnitTable.ContainsKey(uid)) {
						user.Deck.Decks[index, slot] = uid;
					}
					else {
						throw new ArgumentException();
					}
				}
			}
			if (user.Deck.Decks[0, 0] == 0
				|| user.Deck.Decks[1, 0] == 0
				|| user.Deck.Decks[2, 0] == 0
				|| user.Deck.Decks[3, 0] == 0) {
				throw new ArgumentException();
			}
		}
		catch (Exception)
		{
			CreateDefaultDecks();
		}
	}
	
	/// <summary>
	/// Picks the top units in UidSorter order. Deck 0 gets up to four of them, and decks 1 to 3
	/// each get only the top unit. Slots beyond the owned count stay 0 because the uids array
	/// starts zeroed. The stored decks are deleted and IsDirty is set, so the next SaveDecks writes
	/// this layout, and active index 0 is saved at once.
	/// </summary>
	private void CreateDefaultDecks()
	{
		// ソートし上位のユニットをデッキ登録
		GameUtility.UidSorter sorter = new GameUtility.UidSorter();
		UnitModel[] units = User.Units;
		List<UnitModel> list = new List<UnitModel>(units);
		list.Sort(sorter);
		
		int[] uids = new int[DeckModel.DECK_SLOT_NUM_MAX];
		int len = Mathf.Min(DeckModel.DECK_SLOT_NUM_MAX, list.Count);
		for (int i = 0; i < len; i++) {
			uids[i] = list[i].Uid;
		}

		user.Deck.Decks[0, 0] = uids[0];
		user.Deck.Decks[0, 1] = uids[1];
		user.Deck.Decks[0, 2] = uids[2];
		user.Deck.Decks[0, 3] = uids[3];
		
		// 残りは全て同じ段登録
		user.Deck.Decks[1, 0] = uids[0];
		user.Deck.Decks[1, 1] = 0;
		user.Deck.Decks[1, 2] = 0;
		user.Deck.Decks[1, 3] = 0;
		user.Deck.Decks[2, 0] = uids[0];
		user.Deck.Decks[2, 1] = 0;
		user.Deck.Decks[2, 2] = 0;
		user.Deck.Decks[2, 3] = 0;
		user.Deck.Decks[3, 0] = uids[0];
		user.Deck.Decks[3, 1] = 0;
		user.Deck.Decks[3, 2] = 0;
		user.Deck.Decks[3, 3] = 0;
		
		// 0番目をアクティブインデックスに
		user.Deck.ActiveDeckIndex = 0;
		
		// 記録削除
		SaveManager.Instance.DeleteDecks();
		
		user.Deck.IsDirty = true;
		// 記録しておく
		SaveActiveDeckIndex();
	}
	
	/// <summary>
	/// Writes nothing unless the deck model is dirty. It flattens decks with the same index rule
	/// that LoadDecks reads.
	/// </summary>
	public void SaveDecks()
	{
		if (!user.Deck.IsDirty) {
			return;
		}
		int[] decks = new int[DeckModel.DECK_NUM_MAX * DeckModel.DECK_SLOT_NUM_MAX];
		for (int index = 0; index < DeckModel.DECK_NUM_MAX; index++) {
			for (int slot = 0; slot < DeckModel.DECK_SLOT_NUM_MAX; slot++) {
				decks[index * DeckModel.DECK_SLOT_NUM_MAX + slot] = user.Deck.Decks[index, slot];
			}
		}
		SaveManager.Instance.SaveDecks(decks);
	}
	
	public void LoadActiveDeckIndex()
	{
		user.Deck.ActiveDeckIndex = SaveManager.Instance.LoadActiveDeckIndex();
	}
	
	public void SaveActiveDeckIndex() 
	{
		SaveManager.Instance.SaveActiveDeckIndex(user.Deck.ActiveDeckIndex);
	}
	
	/* 操作クラスから終了通知を取得 */
	public void WWWSuccess(WWWOperation op) {
		LoadUserModel loadModel
			= (LoadUserModel)op.GetVals();
		SetLoadUserModel(loadModel);
	}
	
	private void SetLoadUserModel(LoadUserModel loadModel)
	{
		// マスターデータの更新が必要かチェック
		CheckUpdateMasterData(loadModel);
		
		loadUserModel = loadModel;
		
		// スタミナ回復時間を取得
		if(string.IsNullOrEmpty(loadUserModel.staRecTime))
		{
			UpdateStamina(loadUserModel.staMax, WWWManager.Instance.Now);	
		}
		else
		{
			DateTime time = GameUtility.ParseDate(loadUserModel.staRecTime);
			UpdateStamina(loadUserModel.staMax, time);
		}
		
		BuildDungeons(loadUserModel.nDung, loadUserModel.sDung, loadUserModel.gDung);
		
	    // Shifting now back four hours, adding a day and keeping only the date at 04:00 gives the
	    // next reset. At 02:00 the shift lands on the previous day's 22:00, plus a day is today,
	    // so the reset is today 04:00. At 10:00 the shift gives 06:00, plus a day is tomorrow, so
	    // the reset is tomorrow 04:00.
	    int updateHour = 4;
	    DateTime aspectTime = WWWManager.Instance.Now.AddHours(-updateHour);
	    aspectTime = aspectTime.AddDays(1);
	    nextReloadTime = new DateTime(
	    	aspectTime.Year, aspectTime.Month, aspectTime.Day,
	    	updateHour, 0, 0);
	}
	
	/// <summary>
	/// Builds the user model from the last loaded data, then restores decks and the active deck
	/// index from local saves. It must follow SetLoadUserModel.
	/// </summary>
	public void SetUpUserModel()
	{
		user = new UserModel(loadUserModel);
		LoadDecks();
		LoadActiveDeckIndex();
	}
	
	private void CheckUpdateMasterData(LoadUserModel loadData)
	{
		for (int i = 0; i < (int)MasterDataType.Num; i++) {
			int clientVer = MasterManager.Instance.GetVersion((MasterDataType)i);
			// A client version of 0 always counts as stale. For example, client 3 against server 4
			// is flagged, while client 5 against server 4 is not.
			if (clientVer == 0 || loadData.ver[i] > clientVer) {
				verUp[i] = true;
			}
			else {
				verUp[i] = false;
			}
		}
	}
	
	/* キャンセルされた場合 */
	public void WWWCancel(WWWOperation op) {
	}
	
	/* 失敗した場合 */
	public void WWWFailed(WWWOperation op) {
	}
	
	/*----------------------- get/set -----------------------*/
	
	/**
	 * 図鑑ステータス：初めてGetした場合はNoneが返ってくるので注意
	 *
	 * @param id マスターID
	 * @return GameUtility.BookStatus Noneなどの図鑑のステータス
	 */
	public GameUtility.BookStatus GetBookStatus(int id)
	{
		// Returns None when there is no user, no book table or no entry, so a first lookup reads
		// as None.
		if (User == null || User.Books == null) {
			return GameUtility.BookStatus.None;
		}
		if (!User.Books.ContainsKey(id)) {
			return GameUtility.BookStatus.None;
		}
		return User.Books[id].status;
	}
	
	/**
	 * 図鑑ステータスを更新
	 *
	 * @param id マスターID
	 * @param status 更新するステータス
	 */
	public void UpdateBook(int id, GameUtility.BookStatus status)
	{
		if (User == null|| User.Books == null) {
			return;
		}
		if (User.Books.ContainsKey(id)) {
			// ラベルをすでに持ってる場合上書き
			// 登録済みは上書きできない
			UserBookModel model = User.Books[id];
			// Status only moves upward in enum order. An entry already at a higher status ignores
			// a lower update, and an equal status is left unchanged.
			if (status > model.status) {
				model.status = status;	
			}
		}
		else {
			// 新規登録
			UserBookModel model = new UserBookModel(id, status);
			User.Books.Add(id, model);
		}
	}
	
	public bool IsNewUnit(int mid)
	{
		// Any status other than Geted counts as new, including None for units never recorded.
		return GetBookStatus(mid) != GameUtility.BookStatus.Geted;
	}

	/**
	 * スタミナ更新
	 * @param _staMAax 設定するスタミナのMax値
	 * @param finishTime 設定するスタミナの回復終了時刻値
	 */
	private void UpdateStamina(int _staMax, DateTime finishTime)
	{
		staMax = _staMax;
		staMaxTime = finishTime;
	}
	
	private void UpdateStamina(DateTime finishTime)
	{
		staMaxTime = finishTime;
	}
	
	/**
	 * 現在のスタミナ最大値を返します
	 * 
	 * @return スタミナ最大値
	 */
	public int GetStaminaMax()
	{
		return staMax;
	}
	
	/**
	 * 現在のスタミナを返します
	 * 
	 * @return スタミナ
	 */
	public int GetStamina()
	{
		// Counts missing stamina by rounding up the remaining minutes divided by
		// GameUtility.StaminaRecoverDuration. With a duration of 5, 12 minutes left and staMax 50,
		// ceil(2.4) is 3, so it returns 47. At or after staMaxTime it returns staMax.
		DateTime nowTime = WWWManager.Instance.Now;
		if (staMaxTime.CompareTo(nowTime) <= 0) {
			return staMax;
		}
		TimeSpan time = staMaxTime.Subtract(nowTime);
		return staMax - Mathf.CeilToInt((float)(time.TotalMinutes / GameUtility.StaminaRecoverDuration));
	}
	
	/// <summary>
	/// Returns a zero span once the full time has passed, so callers never see a negative value.
	/// </summary>
	public TimeSpan GetStaminaRecoverTimeLeft()
	{
		DateTime nowTime = WWWManager.Instance.Now;
		if (staMaxTime.CompareTo(nowTime) <= 0) {
			return new TimeSpan(0);
		}
		else {
			return staMaxTime.Subtract(nowTime);
		}
	}
	
	/// <summary>
	/// Moving the full time to now makes stamina read as full immediately.
	/// </summary>
	public void RecoverStamina()
	{
		UpdateStamina(WWWManager.Instance.Now);
	}
	
	/// <summary>
	/// Takes the server's new full time after spending stamina; the count itself is recomputed by
	/// GetStamina.
	/// </summary>
	public void ConsumeStamina(string recTime)
	{
		DateTime time = GameUtility.ParseDate(recTime);
		UpdateStamina(time);
	}
	
	public void ConsumeStamina(DateTime recTime)
	{
		UpdateStamina(recTime);
	}
	
	public bool IsStaminaMax()
	{
		DateTime nowTime = WWWManager.Instance.Now;
		return staMaxTime.CompareTo(nowTime) <= 0;
	}
	
	/* ダンジョン進行状況 */
	private Dictionary<int, UserDungeonModel> nDungeonDic;
	private Dictionary<int, UserDungeonModel> sDungeonDic;
	private Dictionary<int, UserDungeonModel> gDungeonDic;
	
	/// <summary>
	/// Searches the normal, special and guerrilla tables in that order and returns the first match,
	/// or null when the id is in none of them.
	/// </summary>
	public UserDungeonModel GetDungeon(int id)
	{
		if (nDungeonDic != null && nDungeonDic.ContainsKey(id)) {
			return nDungeonDic[id];
		}
		else if (sDungeonDic != null && sDungeonDic.ContainsKey(id)) {
			return sDungeonDic[id];
		}
		else if (gDungeonDic != null && gDungeonDic.ContainsKey(id)) {
			return gDungeonDic[id];
		}
		return null;
	}

	
	/// <summary>
	/// A null array leaves that table as it was rather than clearing it. A duplicate dungeon id in
	/// one array makes Dictionary.Add throw.
	/// </summary>
	private void BuildDungeons(
		LoadUserDungeonModel[] nDungs,
		LoadUserDungeonModel[] sDungs,
		LoadUserDungeonModel[] gDungs)
	{
		if (nDungs != null) {
			int len = nDungs.Length;
			nDungeonDic = new Dictionary<int, UserDungeonModel>(len);
			foreach (var dung in nDungs) {
				UserDungeonModel d = new UserDungeonModel(dung);
				nDungeonDic.Add(d.Id, d);
			}
		}
		if (sDungs != null) {
			int len = sDungs.Length;
			sDungeonDic = new Dictionary<int, UserDungeonModel>(len);
			foreach (var dung in sDungs) {
				UserDungeonModel d = new UserDungeonModel(dung);
				sDungeonDic.Add(d.Id, d);
			}
		}
		if (gDungs != null) {
			int len = gDungs.Length;
			gDungeonDic = new Dictionary<int, UserDungeonModel>(len);
			foreach (var dung in gDungs) {
				UserDungeonModel d = new UserDungeonModel(dung);
				gDungeonDic.Add(d.Id, d);
			}
		}
	}
	
	/// <summary>
	/// Walks master dungeons in list order and pushes each dungeon that has at least one floor. It
	/// stops after the first dungeon with an uncleared or unrecorded floor, or before the first
	/// dungeon with no progress record. A dungeon with no floors is skipped without stopping.
	/// Stack.ToArray returns the last pushed id first. With no progress at all, only the first
	/// master dungeon is shown.
	/// </summary>
	public int[] GetShowNormalDungeons()
	{
		Stack<int> stack = new Stack<int>();
		List<DungeonMasterModel> l = MasterManager.Instance.GetDungeonList(GameUtility.DungeonType.Normal);
		if (nDungeonDic == null) {
			stack.Push(l[0].id);
		}
		else {
			foreach (var dung in l) {
				int num = 0;
				bool loopStop = true;
				if (!nDungeonDic.ContainsKey(dung.id)) {
					break;
				}
				UserDungeonModel ud = nDungeonDic[dung.id];
				// floorのforeachはソート済み
				foreach (var floor in dung.floors) {
					num++;
					if (num == 1) {
						stack.Push(dung.id);
					}
					UserFloorModel uf = ud.GetFloor(floor.id);
					if (uf == null || !uf.Cleared) {
						loopStop = false;
						break;
					}
				}
				if (!loopStop) {
					break;
				}
			}
		}
		return stack.ToArray();
	}
	
	/// <summary>
	/// Floors are sorted by seq and pushed up to and including the first one not cleared. If floors
	/// 1, 2 and 3 exist and only 1 is cleared, it pushes 1 then 2 and returns [2, 1]. With no
	/// record for the dungeon, only the lowest-seq floor is returned.
	/// </summary>
	public int[] GetShowNormalFloors(int dungeonId)
	{
		Stack<int> stack = new Stack<int>();
		DungeonMasterModel dm = MasterManager.Instance.GetDungeon(dungeonId);
		List<FloorMasterModel> l = new List<FloorMasterModel>(dm.floors);
		l.Sort(
			(m1, m2) => {
				return m1.seq.CompareTo(m2.seq);
			}
		);
		if (nDungeonDic == null || !nDungeonDic.ContainsKey(dungeonId)) {
			stack.Push(l[0].id);
		}
		else {
			UserDungeonModel ud = nDungeonDic[dungeonId];
			// floorのforeachはソート済み
			foreach (var floor in l) {
				// 見せる
				stack.Push(floor.id);
				// stageが解放できないなら終了
				UserFloorModel uf = ud.GetFloor(floor.id);
				if (uf == null || !uf.Cleared) {
					break;
				}
			}
		}
		return stack.ToArray();
	}

	/// <summary>
	/// Special dungeons need now inside BeginAt to EndAt and a matching weekday. Guerrilla dungeons
	/// also need IsTargetGuerrilla. Because of the stack, guerrilla ids come first in the result,
	/// each group in reverse list order.
	/// </summary>
	public int[] GetShowSpecialDungeons()
	{
		Stack<int> stack = new Stack<int>();
		// 所属しているダンジョンをピックアップ
		List<DungeonMasterModel> l = MasterManager.Instance.GetDungeonList(GameUtility.DungeonType.Special);

		foreach (var dung in l) {
			// starAtからEndAtの間であれば開放
			DateTime now = WWWManager.Instance.Now;
			if (dung.BeginAt > now || dung.EndAt < now) {
				continue;
			}
			// 今日を含めてdwDayの間であれば開放
			if (!GameUtility.IsTargetWeek(dung.dwDay)) {
				continue;
			}
			stack.Push(dung.id);
		}
		
		List<DungeonMasterModel> lg = MasterManager.Instance.GetDungeonList(GameUtility.DungeonType.Guerrilla);
		
		foreach (var dung in lg) {
			// starAtからEndAtの間であれば開放
			DateTime now = WWWManager.Instance.Now;
			if (dung.BeginAt > now || dung.EndAt < now) {
				continue;
			}
			// 今日を含めてdwDayの間であれば開放
			if (!GameUtility.IsTargetWeek(dung.dwDay)) {
				continue;
			}
			// 今日がゲリラ開催日であれば開放
			if (!GameUtility.IsTargetGuerrilla(dung.dwDay)) {
				continue;
			}
			stack.Push(dung.id);
		}
		
		return stack.ToArray();
	}
	
	/// <summary>
	/// Returns every floor, with no clear check, in descending seq order because of the stack.
	/// </summary>
	public int[] GetShowSpecialFloors(int dungeonId)
	{
		Stack<int> stack = new Stack<int>();
		DungeonMasterModel dm = MasterManager.Instance.GetDungeon(dungeonId);
		List<FloorMasterModel> l = new List<FloorMasterModel>(dm.floors);
		l.Sort(
			(m1, m2) => {
				return m1.seq.CompareTo(m2.seq);
			}
		);
		foreach (var floor in l) {
			stack.Push(floor.id);
		}
		return stack.ToArray();
	}
	
	/// <summary>
	/// With no progress record the dungeon is new. For ids above 1100000 it is new if any floor is
	/// unrecorded or not breached. Below that, it stops being new as soon as any recorded floor is
	/// breached. Falling through the loop returns false above 1100000 and true otherwise.
	/// </summary>
	public bool IsNewDungeon(int dungeonId)
	{
		DungeonMasterModel dm = MasterManager.Instance.GetDungeon(dungeonId);
		List<FloorMasterModel> l = new List<FloorMasterModel>(dm.floors);
		UserDungeonModel ud = GetDungeon(dungeonId);
		if (ud == null) {
			return true;
		}
		foreach (var floor in l) {
			UserFloorModel uf = ud.GetFloor(floor.id);
			if (dungeonId > 1100000) {
				// ゲリラ
				// 一つも破られていなかったら新規とする
				if (uf == null || !uf.Breaked) {
					return true;
				}
			}
			else  {
                // 特殊
                // こちらは一個でも破られていたら新規とする
        		if (uf == null) {
        			continue;	
        		}
				if (uf.Breaked) {
					return false;
				}
			}
		}
		return dungeonId > 1100000 ? false : true;
	}
	
	/// <summary>
	/// False when there is no record. Otherwise every master floor must have a cleared record.
	/// </summary>
	public bool IsClearDungeon(int dungeonId)
	{
		DungeonMasterModel dm = MasterManager.Instance.GetDungeon(dungeonId);
		List<FloorMasterModel> l = new List<FloorMasterModel>(dm.floors);
		UserDungeonModel ud = GetDungeon(dungeonId);
		if (ud == null) {
			return false;
		}
		foreach (var floor in l) {
			UserFloorModel uf = ud.GetFloor(floor.id);
			// 一つでもクリアしてなければtrue
			if (uf == null || !uf.Cleared) {
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Chooses the table by id range: above 1200000, above 1100000, otherwise the normal table.
	/// Both the table and the dungeon entry are created on demand. The final lookup goes through
	/// GetDungeon, so it finds the entry just created unless the same id already exists in a table
	/// searched earlier.
	/// </summary>
	public void BreakFloor(int dungeonId, int floorId)
	{
		if (dungeonId > 1200000) {
			if (gDungeonDic == null) {
				gDungeonDic = new Dictionary<int, UserDungeonModel>(1);
			}
			if (!gDungeonDic.ContainsKey(dungeonId)) {
				gDungeonDic.Add(
					dungeonId,
					new UserDungeonModel(dungeonId));	
			}
		}
		else if (dungeonId > 1100000) {
			// チャレンジ
			if (sDungeonDic == null) {
				sDungeonDic = new Dictionary<int, UserDungeonModel>(1);
			}
			if (!sDungeonDic.ContainsKey(dungeonId)) {
				sDungeonDic.Add(
					dungeonId,
					new UserDungeonModel(dungeonId));	
			}
		}
		else {
			// ノーマル
			if (nDungeonDic == null) {
				nDungeonDic = new Dictionary<int, UserDungeonModel>(1);
			}
			if (!nDungeonDic.ContainsKey(dungeonId)) {
				nDungeonDic.Add(
					dungeonId,
					new UserDungeonModel(dungeonId));	
			}
		}
		
		UserDungeonModel ud = GetDungeon(dungeonId);
		
		ud.BreakFloor(floorId);
	}
	
	/// <summary>
	/// After clearing, ids above 1100000 stop here, so only normal dungeons unlock what follows. A
	/// positive, different nextDungeonId adds that dungeon with its first open floor to the normal
	/// table. Otherwise nextFloorId is added to the current dungeon if it is missing.
	/// </summary>
	public void ClearFloor(int dungeonId, int floorId, int nextDungeonId, int nextFloorId)
	{
		UserDungeonModel ud = GetDungeon(dungeonId);
		ud.ClearFloor(floorId);
		
		// 特殊ダンジョンは開放データを保持しないためスルー
		if (dungeonId > 1200000) {
			return;
		}
		else if (dungeonId > 1100000) {
			return;
		}
		
		// ダンジョンが変わるときは新規に作成が必要
		if (nextDungeonId > 0 && dungeonId != nextDungeonId) {
			if (!nDungeonDic.ContainsKey(nextDungeonId)) {
				nDungeonDic.Add(
					nextDungeonId,
					new UserDungeonModel(nextDungeonId, nextFloorId));	
			}
		}
		else if (ud.GetFloor(nextFloorId) == null) {
			ud.AddFloor(nextFloorId);
		}
	}
	
	/// <summary>
	/// 指定したユニットを、指定したコストのユニットと入れ替え可能か判定する。
	/// </summary>
	/// <param name="oldUid">入れ替えるユニットのuid</param>
	/// <param name="newUnitCost">入れ替わるユニットの、現在状態のコスト</param>
	/// <returns>入れ替え可能な場合はtrue</returns>
	public bool CanReplaceUnit(int oldUid, int newUnitCost)
	{
		int maxCost = user.CostMax;
		
		// 指定したユニットを、指定したデッキから外した時にどうなるか調べる
		for (int deckIndex = 0; deckIndex < DeckModel.DECK_NUM_MAX; ++deckIndex) {
			int deckCost = user.GetCost(deckIndex);
			
			// デッキスロットを順に調べ、入れ替え対象ユニットと一致するか調べる
			for (int deckSlot = 0; deckSlot < DeckModel.DECK_SLOT_NUM_MAX; ++deckSlot) {
				int uid = user.Deck.Decks[deckIndex, deckSlot];
				
				// スロットの中に入れ替え対象ユニットが入っていた場合、デッキコストは変動する
				if (uid == oldUid) {
					if (maxCost < deckCost - user.GetUnit(uid).Cost + newUnitCost) {
						// 入れ替えるとコストオーバー
						return false;
					}
					
					// １つのデッキ内で同一のユニットが編成されている事はない
					// ので、次のデッキの判定へ
					break;
				}
			}
		}
		
		return true;
	}
	/*----------------------- ユーザデータ更新要求 -----------------------*/
	private void StatusUpdate()
	{
		if (onStatusUpdated != null) {
			onStatusUpdated();
		}
	}
	
	/*----------------------- Status -----------------------*/
	public int MStone
	{
		get
		{
			// Returns 0 before the user model exists, unlike the other accessors that dereference
			// User directly.
			if (User == null) {
				return 0;
			}
			return User.Mstone;
		}
	}

	public void ConsumeStaDrug()
	{
		// Unlike the other status mutators, this decrement does not notify the listener.
		User.StaDrug--;
	}
		
	/*
	スタミナドリンク消費可能チェック
	*/
	public bool StaDrugConsumable()
	{
		return 0 < User.StaDrug;
	}
	
	public int GetStaDrugInView()
	{
		// Caps the displayed count at GameUtility.STA_DRUG_NUM_MAX_IN_VIEW, while the stored count
		// can be higher.
		return Math.Min(User.StaDrug ,GameUtility.STA_DRUG_NUM_MAX_IN_VIEW);
	}
	
	/* コイン */
	public void SetCoin(long coin)
	{
		User.Coin = coin;
		StatusUpdate();
	}
		
	/// <summary>
	/// Add and Consume go through the setter, so each adjustment triggers exactly one status
	/// notification.
	/// </summary>
	public void AddCoin(long coin)
	{
		SetCoin(User.Coin + coin);
	}
	
	public void ConsumeCoin(long coin)
	{
		SetCoin(User.Coin - coin);
	}
	

	/* ポイント */
	public void SetPoint(int point)
	{
		User.Point = point;
		StatusUpdate();
	}
	
	public void AddPoint(int point)
	{
		SetPoint(User.Point + point);
	}
	
	public void ConsumePoint(int point)
	{
		SetPoint(User.Point - point);
	}
	
	/* 魔法石 */
	public void SetStone(int stone)
	{
		User.Mstone = stone;
		StatusUpdate();
	}
	
	public void AddStone(int stone)
	{
		SetStone(User.Mstone + stone);
	}
	
	public void ConsumeStone(int stone)
	{
		SetStone(User.Mstone - stone);
	}
	
	/*
	 * 魔法石消費可能チェック
	 */
	public bool StoneConsumable(int stone)
	{
		return stone <= User.Mstone;
	}

	/* vsPvpのチケット */
	public void SetVsTicket(int ticket)
	{
		User.VsTicket = ticket;
		StatusUpdate();
	}
	
	public void AddVsTicket(int ticket)
	{
		SetVsTicket(User.VsTicket + ticket);
	}
	
	public void ConsumeVsTicket(int ticket)
	{
		SetVsTicket(User.VsTicket - ticket);
	}
	
	/*
	チケット消費可能チェック
	*/
	public bool VsTicketConsumable(int ticket)
	{
		return ticket <= User.VsTicket;
	}
	
	/* モンスターボックスの最大数 */
	public int GetMonMax()
	{
		return User.MonMax;
	}
	
	public void SetMonMax(int monMax)
	{
		User.MonMax = monMax;
		StatusUpdate();
	}
	
	public void LevelUp(int lv, int exp, int maxSta, int maxCost, int nowExp, int nextExp)
	{
		// The comparison happens before User.Lv is overwritten. Stamina max and a full refill at
		// now apply only when the level actually rises, not when the same level is reported again.
		bool levelUp = lv > User.Lv;
		User.Lv = lv;
		User.Exp = exp;
		User.CostMax = maxCost;
		User.NowLvExp = nowExp;
		User.NextLvExp = nextExp;
		StatusUpdate();
		if (levelUp) {
			UpdateStamina(maxSta, WWWManager.Instance.Now);
		}
	}
	
	/* ユーザ名 */
	public void SetName(string name)
	{
		User.Name = name;
		StatusUpdate();
	}
	
	/* スレート数 */
	
	public void SetSlate(int slate)
	{
		// The slate setters change the model without notifying the status listener.
		user.Slate = slate;
	}
	
	public void AddSlate(int slate)
	{
		user.Slate += slate;
	}
	
	/// <summary>
	/// Appends by copying into an array one element longer. History [5, 8] plus 9 becomes [5, 8,
	/// 9], and a null history becomes [reId].
	/// </summary>
	public void AddSlateReHis(int reId)
	{
		if (user.SlateReHis == null) {
			user.SlateReHis = new int[1];
			user.SlateReHis[0] = reId;
		}
		else {
			int[] newSrs = new int[user.SlateReHis.Length + 1];
			for (int i = 0; i < user.SlateReHis.Length; i++) {
				newSrs[i] = user.SlateReHis[i];
			}
			newSrs[user.SlateReHis.Length] = reId;
			user.SlateReHis = newSrs;
		}
	}
	
	public bool IsExploreUnlocked(int index)
	{
		// Indexes outside 0 to EXPLORE_NUM_MAX - 1 are locked instead of indexing the table;
		// otherwise the slot unlocks when the user level reaches its rank.
		if (index < 0 || GameUtility.EXPLORE_NUM_MAX <= index) {
			return false;
		}
		return GameUtility.EXPLORE_UNLOCK_RANK[index] <= User.Lv;
	}
	
	public bool IsBattlePeriod()
	{
		// The period is half-open: active from BeginAt inclusive to EndAt exclusive, using ticks
		// of the server-based now.
		if (user.RewardRge == null) {
			return false;
		}
		long now = WWWManager.Instance.Now.Ticks;
		return user.RewardRge.BeginAt.Ticks <= now
			&& now < user.RewardRge.EndAt.Ticks;
	}
	
	/* BattleStamp 研究所最終日 */
	public DateTime BattleEndAt {
		get {
			if (user.RewardRge == null) {
				// Returns DateTime with zero ticks when there is no reward range, so callers can
				// test for that value.
				return new DateTime(0);
			}
			
			return user.RewardRge.EndAt;
		}
	}
	
	public bool HasEventGacha()
	{
		EventGachaModel egacha = User.EGacha;
		if (egacha == null) {
			return false;
		}
		// The begin and end strings are parsed on each call; the event counts as open in the
		// half-open interval from begin to end.
		DateTime begin = GameUtility.ParseDate(egacha.beginAt);
		DateTime end = GameUtility.ParseDate(egacha.endAt);
		long now = WWWManager.Instance.Now.Ticks;
		return begin.Ticks <= now && now < end.Ticks;
	}
	
	/*
	 * レア排出このボーナスを返す
	 */
	public GachaBonusModel GetGpGachaBonus()
	{
		GpGachaModel gpGacha = User.FGacha;
		if (gpGacha == null) {
			return null;
		}
		
		//レアボーナスを走査
		int gpGachaId = 12131024;
		// Bonuses apply only when the gacha has this exact id; any other id yields null.
		if(gpGacha.id != gpGachaId)
		{
			return null;
		}
		
		long now = WWWManager.Instance.Now.Ticks;
		// Returns the first bonus whose half-open window contains now, in array order, so
		// overlapping windows resolve to the earlier entry.
		foreach (var bonus in gpGacha.bonuses) {
			DateTime begin = GameUtility.ParseDate(bonus.beginAt);
			DateTime end = GameUtility.ParseDate(bonus.endAt);
			if (begin.Ticks <= now && now < end.Ticks) {
				return bonus;
			}
		}
		return null;
	}
	
	/*
	 * レアボーナスがあるかどうか
	 */
	public bool HasGpGachaBonus()
	{
		return (GetGpGachaBonus() == null) ? false : true;
	}
	
	/*
	 * ガチャのコストを返す
	 */
	public int GetGpGachaCost()
	{
		GachaBonusModel gbonus = GetGpGachaBonus();
		if (gbonus == null) {
			// Without an active bonus the price falls back to GameUtility.COST_POINT_GACHA. A
			// bonus price of 0 is returned as is here, unlike the rare gacha costs.
			return GameUtility.COST_POINT_GACHA;
		}
		return gbonus.price;
	}
	
	/*
	 * レア排出このボーナスを返す
	 */
	public GachaBonusModel GetRareGachaBonus()
	{
		RareGachaModel rareRare = User.RGacha;
		if (rareRare == null) {
			return null;
		}
		long now = WWWManager.Instance.Now.Ticks;
		foreach (var bonus in rareRare.bonuses) {
			DateTime begin = GameUtility.ParseDate(bonus.beginAt);
			DateTime end = GameUtility.ParseDate(bonus.endAt);
			if (begin.Ticks <= now && now < end.Ticks) {
				return bonus;
			}
		}
		return null;
	}
	
	/*
	 * レアボーナスがあるかどうか
	 */
	public bool HasRareGachaBonus()
	{
		return (GetRareGachaBonus() == null) ? false : true;
	}
	
	/*
	 * ガチャのコストを返す
	 */
	public int GetRareGachaCost()
	{
		GachaBonusModel gbonus = GetRareGachaBonus();
		// A missing bonus or a bonus price of 0 falls back to the master cost of the fixed gacha
		// id.
		if (gbonus == null || gbonus.price == 0) {
			GachaMasterModel gmaster = MasterManager.Instance.GetGacha(22131024);
			return gmaster.cost;
		}
		return gbonus.price;
	}
	
	/*
	 * レア排出このボーナスを返す
	 */
	public GachaBonusModel GetRare11GachaBonus()
	{
		RareGachaModel rareRare = User.REGacha;
		if (rareRare == null) {
			return null;
		}
		long now = WWWManager.Instance.Now.Ticks;
		foreach (var bonus in rareRare.bonuses) {
			DateTime begin = GameUtility.ParseDate(bonus.beginAt);
			DateTime end = GameUtility.ParseDate(bonus.endAt);
			if (begin.Ticks <= now && now < end.Ticks) {
				return bonus;
			}
		}
		return null;
	}
	
	/*
	 * レアボーナスがあるかどうか
	 */
	public bool HasRare11GachaBonus()
	{
		return (GetRare11GachaBonus() == null) ? false : true;
	}
	
	/*
	 * ガチャのコストを返す
	 */
	public int GetRare11GachaCost()
	{
		GachaBonusModel gbonus = GetRare11GachaBonus();
		// Same fallback rule as GetRareGachaCost, using the other fixed gacha id.
		if (gbonus == null || gbonus.price == 0) {
			GachaMasterModel gmaster = MasterManager.Instance.GetGacha(32131024);
			return gmaster.cost;
		}
		return gbonus.price;
	}
	
	
	public bool HasSynBonuses()
	{
		if (user.SynBonuses == null) {
			return false;
		}
		long now = WWWManager.Instance.Now.Ticks;
		foreach (var sb in user.SynBonuses) {
			if (sb.BeginAt.Ticks <= now && now < sb.EndAt.Ticks) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Order matters: the raw model and derived state come first, then the user model and decks are
	/// rebuilt from it, and only then is the listener notified.
	/// </summary>
	public void UpdateUser(LoadUserModel loadUserModel)
	{
		SetLoadUserModel(loadUserModel);
		SetUpUserModel();
		StatusUpdate();
	}
	
	/* 現在有効中のボーナス終了時刻 */
	public DateTime SynBonusesEndAt {
		// Returns the end of the first active bonus in list order, or DateTime with zero ticks
		// when none is active or the list is null.
		get {
			if (user.SynBonuses == null) {
				return new DateTime(0);
			}
			
			long now = WWWManager.Instance.Now.Ticks;
			foreach (var sb in user.SynBonuses) {
				DateTime end = sb.EndAt;
				if (sb.BeginAt.Ticks <= now && now < end.Ticks) {
					return end;
				}
			}
			return new DateTime(0);
		}
	}
	
	/// <summary>
	/// The numeric values index the handler array in Complete, so new states must be appended in
	/// step with that array.
	/// </summary>
	private enum RestState
	{
		LoadUserData = 0,
		LoadMasterData,
	}
}
