/*
 * Builds and recycles menu screen objects from a single factory component, which is found by its
 * tag and reached through the static Instance property. Most views and list items come from
 * prefabs loaded by name from Resources folders, cached in a name-keyed dictionary and
 * instantiated fresh on each call; their Destroy methods simply destroy the object. Unit cells,
 * gacha pawns, effects, the magic square and the unit detail view are instead parked inactive or
 * disabled under the pool object and handed out again by the matching Create call. The effect and
 * gacha pawn stacks exist only after Instance has been read once, and Dispose tears the pools down
 * and clears the static reference so the next Instance access rebuilds them.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// メニュー系のPrefabを管理するファクトリークラスです。
/// </summary>
[System.Serializable]
public class MenuFactory : AbstractFactory
{
	public enum Size
	{
		Large, Medium, Small
	}

	/// <summary>
	/// The integer value of each member indexes the folder array in GetPrefab, so Parts (0) maps to
	/// the Parts folder and EtcViews (4) to the EtcViews folder; a new member needs a path added at
	/// the same position.
	/// </summary>
	enum pTypes
	{
		Parts, TopViews, UnitViews, BattleViews, EtcViews
	}

#region Parts管理
	/// <summary>
	/// Parent for every parked instance; DestroyCommonUnitCell returns without doing anything while
	/// this is null, and the other pooling Destroy methods dereference it directly.
	/// </summary>
	public UnityEngine.GameObject pool;
	public UnityEngine.GameObject headerViewPrefab;

	/// <summary>
	/// Read in pairs per guild effect type by CreateGuildGrowEffect: index (type - 1) * 2 holds the
	/// idle variant and the next index the non-idle one.
	/// </summary>
	public UnityEngine.GameObject[] effGuildPrefabs;
	/// <summary>
	/// Indexed by the integer value of OldHomeConst.MenuEffect; effectStackArray is built with one
	/// stack per element, so the two arrays share indices.
	/// </summary>
	public UnityEngine.GameObject[] effectPrefab;					// エフェクト
	private Stack<UnityEngine.GameObject>[] effectStackArray;		// スタック

	/// <summary>
	/// Indexed by rarity rank minus one, in step with gachaPawnStackArray.
	/// </summary>
	public UnityEngine.GameObject[] gachaPawnPrefabs; // ガシャポーン筐体
	// ポーンごとのスタック領域
	private Stack<UnityEngine.GameObject>[] gachaPawnStackArray;

	/// <summary>
	/// Free list of unit cells that DestroyCommonUnitCell has parked under pool;
	/// CreateCommonUnitCell pops from it before instantiating anything new.
	/// </summary>
	private Stack<UnityEngine.GameObject> commonUnitCellStack = new Stack<UnityEngine.GameObject>();

	public UnityEngine.GameObject magicSquarePrefab;
	/// <summary>
	/// Single parked magic square; CreateMagicSquare reuses it when set, and DestroyMagicSquare
	/// stores whatever object it receives.
	/// </summary>
	private UnityEngine.GameObject magicSquare;

	/// <summary>
	/// Despite the name this holds at most one parked unit detail view, not a stack; each
	/// DestroyUnitDetailView call overwrites it.
	/// </summary>
	private UnityEngine.GameObject unitDetailViewStack;
	
	
	// ファイル読込み
	private Dictionary<string, UnityEngine.GameObject> pfbs = new Dictionary<string, UnityEngine.GameObject>();
	
	/// <summary>
	/// Returns the cached prefab when the name was loaded before, otherwise loads it from the
	/// folder chosen by type and caches it. The cache key is the name alone, so the same name asked
	/// for with two different types yields whichever folder was loaded first. For example
	/// GetPrefab("GuildTopView") uses the default Parts type and loads
	/// "Prefabs/Menu/Parts/GuildTopView".
	/// </summary>
	private UnityEngine.GameObject GetPrefab(string name, pTypes type=pTypes.Parts) {
		if (pfbs.ContainsKey(name)) {
			return pfbs[name];
		}
		
		string[] paths = {
			"Prefabs/Menu/Parts/",
			"Prefabs/Menu/Tops/",
			"Prefabs/Menu/UnitViews/",
			"Prefabs/Menu/BattleViews/",
			"Prefabs/Menu/EtcViews/",
		};
		
		// The as cast yields null when nothing exists at the path or the asset is not a
		// GameObject, and that null is cached like any other result.
		UnityEngine.GameObject pfb = UnityEngine.Resources.Load(paths[(int)type] + name) as UnityEngine.GameObject;
		// The ContainsKey check above guarantees the key is new, so Add cannot throw for a
		// duplicate here.
		pfbs.Add(name, pfb);
		
		return pfb;
	}	
	
	
	
	// キャッシュ情報、キャッシュ用の変数の初期化
	private static string TAG = "MenuFactory";
	private static MenuFactory instance = null;

	/// <summary>
	/// On the first read after the static field is cleared, this finds the object tagged
	/// MenuFactory and takes its MenuFactory component; if no such object exists, mf is null and
	/// GetComponent throws. It then allocates one empty stack per effect prefab and per gacha pawn
	/// prefab. CreateEffect and CreateGachaPawn index these arrays, so they work only on an
	/// instance that has gone through this getter.
	/// </summary>
	public static  MenuFactory Instance {
		get {
			
			if(instance == null)
			{
				UnityEngine.GameObject mf = UnityEngine.GameObject.FindGameObjectWithTag("MenuFactory");
				instance = mf.GetComponent<MenuFactory>();
				
				int len = 0;
				
				len = instance.effectPrefab.Length;
				instance.effectStackArray = new Stack<UnityEngine.GameObject>[len];
				for (int i = 0; i < len; i++) {
					instance.effectStackArray[i] = new Stack<UnityEngine.GameObject>();
				}

				len = instance.gachaPawnPrefabs.Length;
				instance.gachaPawnStackArray = new Stack<UnityEngine.GameObject>[len];
				for (int i = 0; i < len; i++) {
					instance.gachaPawnStackArray[i] = new Stack<UnityEngine.GameObject>();
				}
			}
			
			return instance;
		}
	}
	/// アプリケーション終了時の処理
	public void OnApplicationQuit () {
		// Clearing the static reference makes the next Instance read look up the tagged object
		// again and rebuild its stacks.
		instance = null;
	}
	
	// 破棄
	public override void Dispose() {
		foreach (UnityEngine.GameObject obj in commonUnitCellStack) {
			UnityEngine.Object.Destroy(obj);
		}
		commonUnitCellStack.Clear();

		foreach (var st in gachaPawnStackArray) {
			foreach (UnityEngine.GameObject obj in st) {
				UnityEngine.Object.Destroy(obj);
			}
			st.Clear();
		}

		if (unitDetailViewStack != null) {
			UnityEngine.Object.Destroy(unitDetailViewStack);
		}

		pfbs.Clear();
		effectStackArray = null;
		instance = null;
	}
	
	
	
	// ヘッダービュー取得
	public UnityEngine.GameObject CreateHeaderView() {
		UnityEngine.GameObject obj;
		// Uses the inspector-assigned headerViewPrefab directly instead of loading through
		// GetPrefab.
		obj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(headerViewPrefab);
		return obj;
	}
	
	/// <summary>
	/// Loads from the Tops folder; the prefab is cached after the first call, but every call
	/// returns a new instance.
	/// </summary>
	public UnityEngine.GameObject GetContentsTopView(string name) {
		UnityEngine.GameObject obj;
		obj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab(name, pTypes.TopViews));
		return obj;
	}
	
	public UnityEngine.GameObject GetUnitView(string name) {
		UnityEngine.GameObject obj;
		obj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab(name, pTypes.UnitViews));
		return obj;
	}
	
	
	public UnityEngine.GameObject GetBattleView(string name) {
		UnityEngine.GameObject obj;
		obj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab(name, pTypes.BattleViews));
		return obj;
	}
	
	public UnityEngine.GameObject GetEtcView(string name) {
		UnityEngine.GameObject obj;
		obj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab(name, pTypes.EtcViews));
		return obj;
	}

	// ダンジョンリストビュー取得
	public UnityEngine.GameObject CreateDungeonListView() {
		UnityEngine.GameObject obj;
		// No type is passed, so the prefab comes from the Parts folder.
		obj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("DungeonListView"));
		return obj;
	}

	// ダンジョン用リストアイテム
	public UnityEngine.GameObject CreateDungeonCell(int id) {

		// The master data is fetched before instantiation and handed to the cell's controller,
		// which fills in the cell.
		DungeonMasterModel model = MasterManager.Instance.GetDungeon(id);
		UnityEngine.GameObject go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("DungeonCell"));
		// GetComponent by string combined with as gives null when the controller is missing, and
		// the Build call on the next line then throws.
		DungeonCellController controller = go.GetComponent("DungeonCellController") as DungeonCellController;
		controller.Build(model);
		return go;
	}

	// フロアリストビュー取得
	public UnityEngine.GameObject CreateFloorListView(int dungeonId) {
		UnityEngine.GameObject go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("FloorListView"));
		FloorListController controller = go.GetComponent("FloorListController") as FloorListController;
		controller.Build(dungeonId);
		return go;
	}

	// ボードリストアイテム
	public UnityEngine.GameObject CreateFloorCell(int id, int dungeonId) {
		UnityEngine.GameObject go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("FloorCell"));
		FloorCellController controller = go.GetComponent("FloorCellController") as FloorCellController;
		controller.Build(id, dungeonId);
		return go;
	}

	// ダンジョン関連オブジェクトの削除
	public void DestroyObject(UnityEngine.GameObject obj) {
		// Object.Destroy removes the object at the end of the current frame, not immediately.
		UnityEngine.Object.Destroy(obj);
	}

	// ユニットリストビュー取得
	public UnityEngine.GameObject CreateUnitCommonListView(UnityEngine.GameObject parent) {
		
		UnityEngine.GameObject obj;
		obj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("UnitCommonListView"));

		// Places the list under the caller's parent at its local origin and unit scale, then
		// leaves it inactive for the caller to show.
		obj.transform.parent = parent.transform;
		obj.transform.localPosition = UnityEngine.Vector3.zero;
		obj.transform.localScale = UnityEngine.Vector3.one;
		obj.SetActive(false);
		
		return obj;
	}

	public UnityEngine.GameObject CreateGuildNewView() {
		UnityEngine.GameObject obj;
		obj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("GuildNewView"));
		// Returned inactive; the caller activates it when the view should appear.
		obj.SetActive(false);

		return obj;
	}

	public UnityEngine.GameObject CreateGuildTopView() {	
		UnityEngine.GameObject obj;
		obj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("GuildTopView"));
		obj.SetActive(false);

		return obj;
	}

	// ギルド検索結果ビュー取得
	public UnityEngine.GameObject CreateGuildSearchResultView(int type, string prm) {
		UnityEngine.GameObject obj;
		obj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("GuildSearchResultListView"));
		GuildSearchResultListViewController controller = obj.GetComponent("GuildSearchResultListViewController") as GuildSearchResultListViewController;
		// type and prm are forwarded unchanged to the controller's Setup.
		controller.Setup(type, prm);
		return obj;
	}

	// プレイヤー詳細ビュー取得
	public UnityEngine.GameObject CreatePlayerDetailView(GuildMemberModel model) {
		UnityEngine.GameObject obj;
		obj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("GuildPlayerDetailView"));
		GuildPlayerDetailViewController controller = obj.GetComponent("GuildPlayerDetailViewController") as GuildPlayerDetailViewController;
		// Checks that the controller exists before Setup dereferences it.
		GameUtility.Assert(controller != null, MenuFactory.TAG, "GuildPlayerDetailViewController not found");
		controller.Setup(model);
		return obj;
	}

	// 共通リストアイテム
	public UnityEngine.GameObject CreateCommonListItem() {

		return (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("CommonMenuListItem"));
	}
	// 共通リストアイテムの削除
	public void DestroyCommonListItem(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	// 共通ボタン
	public UnityEngine.GameObject CreateCommonMenuButton() {
		
		return (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("CommonMenuButton"));
	}
	
	public void DestroyCommonMenuButton(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}
	
	// ギルドメンバーリストアイテム
	public UnityEngine.GameObject CreateGuildMemberListItem() {
		
		return (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("GuildMemberListItem"));
	}
	// ギルドメンバーリストアイテムの削除
	public void DestroyGuildMemberListItem(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	// ギルドメンバー用ページャー
	public UnityEngine.GameObject CreateGuildMemberPageItem() {
		return (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("GuildMemberPagingItem"));
	}
	// ページャーの削除
	public void DestroyGuildMemberPageItem(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	// ギルド管理リストアイテムの生成
	public UnityEngine.GameObject CreateGuildManageListItem() {
		return (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("GuildManageListItem"));
	}
	// ギルド管理リストアイテムの削除
	public void DestroyGuildManageListItem(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	// ギルドリストアイテム
	public UnityEngine.GameObject CreateGuildListItem() {
		return (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("GuildListItem"));
	}
	// ギルドリストアイテムの削除
	public void DestroyGuildListItem(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	// ギルドランキングリストアイテム
	public UnityEngine.GameObject CreateGuildRankingListItem(long ranking) {
		UnityEngine.GameObject go = null;
		// Picks the prefab by rank: 1 to 3 use the Top3 item, 4 to 10 the Top10 item and anything
		// higher the plain item; for example rank 7 gives the Top10 item, and 0 or a negative rank
		// also falls into the Top3 branch.
		if (ranking <= 3) {
			go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("GuildRankingListItemTop3"));
		} else if (ranking <= 10) {
			go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("GuildRankingListItemTop10"));
		} else {
			go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("GuildRankingListItem"));
		}
		return go;
	}
	// ギルドランキングリストアイテムの削除
	public void DestroyGuildRankingListItem(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	// 闘技場ランキングリストアイテム
	public UnityEngine.GameObject CreateBattleRankingListItem(long ranking) {
		UnityEngine.GameObject go = null;
		// Same thresholds as the guild ranking: rank 3 gives the Top3 item, rank 10 the Top10 item
		// and rank 11 the plain item.
		if (ranking <= 3) {
			go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("BattleRankingListItemTop3"));
		} else if (ranking <= 10) {
			go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("BattleRankingListItemTop10"));
		} else {
			go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("BattleRankingListItem"));
		}
		return go;
	}
	// 闘技場ランキングリストアイテムの削除
	public void DestroyBattleRankingListItem(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	// 報酬リストアイテム
	public UnityEngine.GameObject CreateRewardListItem() {
		return (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("RewardListItem"));
	}
	// 報酬リストアイテムの削除
	public void DestroyRewardListItem(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	// 対戦マッチングリストアイテム
	public UnityEngine.GameObject CreateBattleMatchingListItem() {
		return (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("BattleMatchingListItem"));
	}
	// 対戦マッチングリストアイテムの削除
	public void DestroyBattleMatchingListItem(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	// イベントガシャ用ガシャ球
	public UnityEngine.GameObject CreateEventGacha() {
		UnityEngine.GameObject go = null;
		go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("EventGacha"));
		tk2dSprite sprite = go.GetComponent<tk2dSprite>();
		// Switches the sprite to the collection held by CommonFactory.Instance.UpdateGachaData
		// with the given sprite name, so the look depends on that collection being loaded.
		sprite.SwitchCollectionAndSprite(CommonFactory.Instance.UpdateGachaData, "mg_be01u");
		return go;
	}
	// イベントガシャ用ガシャ球の削除
	public void DestroyEventGacha(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	// 進化報酬ポーン
	public UnityEngine.GameObject CreateEvoPawn(UnityEngine.Vector3 _endPos, GameUtility.RarityRank _rarityRank) {
		UnityEngine.GameObject go = null;
		go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("EvoPawn"));
		EvoPawnController controller = go.GetComponent("EvoPawnController") as EvoPawnController;
		// The end position and rarity are passed to the controller's Build.
		controller.Build(_endPos, _rarityRank);
		return go;
	}
	// 進化報酬ポーンの削除
	public void DestroyEvoPawn(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	// スクロールバー付きテキスト
	public UnityEngine.GameObject CreateScrollText() {
		UnityEngine.GameObject go = null;
		go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("ScrollText"));
		return go;
	}
	// 削除
	public void DestroyScrollText(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	// トップ画面ニュース
	public UnityEngine.GameObject CreateTopNewsText() {
		UnityEngine.GameObject go = null;
		go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("TopNewsText"));
		return go;
	}
	// 削除
	public void DestroyTopNewsText(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	// ユニットセル
	private UnityEngine.GameObject _CreateCommonUnitCell() {
		// Always instantiates a fresh cell, bypassing the pool; used both for a cache miss and for
		// PreCreateCommonUnitCell.
		UnityEngine.GameObject go = null;
		go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("CommonUnitCell"));
		return go;
	}
	/// <summary>
	/// A pooled cell gets OnReset and its scroll clipping re-enabled, reversing what
	/// DestroyCommonUnitCell did; it is still parented under pool, so the caller must reparent it.
	/// A freshly created cell is returned without OnReset.
	/// </summary>
	public UnityEngine.GameObject CreateCommonUnitCell() {
		UnityEngine.GameObject go = null;
		if (commonUnitCellStack.Count > 0) {
			go = commonUnitCellStack.Pop();
			CommonUnitCellController controller = go.GetComponent<CommonUnitCellController>();
			controller.OnReset();
			UIScrollCellController clippingController = go.GetComponent<UIScrollCellController>();
			clippingController.Disabled = false;
		} else {
			go = _CreateCommonUnitCell();
		}
		return go;
	}
	public void DestroyCommonUnitCell(UnityEngine.GameObject obj) {
		// A null object or a missing pool makes this return before any change, so the cell is then
		// neither parked nor destroyed.
		if (obj == null) { return; }
		if (pool == null) { return; }
		
		UIScrollCellController clippingController = obj.GetComponent<UIScrollCellController>();
		// Disabling clipping and calling OnDispose before pushing leaves the cell in the state
		// CreateCommonUnitCell expects to undo; the cell itself stays active.
		clippingController.Disabled = true;
		CommonUnitCellController controller = obj.GetComponent<CommonUnitCellController>();
		controller.OnDispose();

		commonUnitCellStack.Push(obj);
		obj.transform.parent = this.pool.transform;
		obj.transform.localPosition = UnityEngine.Vector3.zero;
	}
	/// <summary>
	/// Fills the pool ahead of time: each of num new cells goes straight through
	/// DestroyCommonUnitCell; num of zero or less does nothing, and without pool the cells stay in
	/// the scene unparked.
	/// </summary>
	public void PreCreateCommonUnitCell(int num) {
		for (int i = 0; i < num; ++i) {
			DestroyCommonUnitCell(_CreateCommonUnitCell());
		}
	}


	// ショップリストアイテム
	public UnityEngine.GameObject CreateShopListItem() {

		return (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("ShopListItem"));
	}
	// ショップリストアイテムの削除
	public void DestroyShopListItem(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	// その他メニューリストアイテム
	public UnityEngine.GameObject CreateEtcMenuItem() {
		
		return (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("EtcMenuItem"));
	}
	// その他メニューアイテムの削除
	public void DestroyEtcMenuItem(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	// 獣人手帳リストアイテム
	public UnityEngine.GameObject CreateSlateListItem() {
		
		return (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("SlateListItem"));
	}
	// 獣人手帳リストアイテムの削除
	public void DestroySlateListItem(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	// メールリストアイテム
	public UnityEngine.GameObject CreateEtcMailItem() {
		
		return (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("EtcMailItem"));
	}
	// メールリストアイテムの削除
	public void DestroyEtcMailItem(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	// ユニット0件リストアイテム
	public UnityEngine.GameObject CreateUnitEmptyItem() {
		
		return (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("UnitEmptyItem"));
	}
	// ユニット0件リストアイテムの削除
	public void DestroyUnitEmptyItem(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	// ログインボーナスの星
	public UnityEngine.GameObject CreateLoginStar() {
		return (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("LoginStar"));
	}
	// ログインボーナスの星
	public void DestroyLoginStar(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	/// <summary>
	/// Creates and immediately parks one detail view when none is held, so a later
	/// CreateUnitDetailView reuses it instead of instantiating.
	/// </summary>
	public void OnCacheUnitDetailView() {
		if (unitDetailViewStack == null) {
			DestroyUnitDetailView(CreateUnitDetailView());
		}
	}
	/// <summary>
	/// Returns the parked view when one is held, otherwise instantiates a new one from the Parts
	/// folder, and activates whichever it got.
	/// </summary>
	public UnityEngine.GameObject CreateUnitDetailView() {
		UnityEngine.GameObject go = null;

		if (unitDetailViewStack != null) {
			go = unitDetailViewStack;
		}
		else {
			go = (UnityEngine.GameObject) UnityEngine.Object.Instantiate( GetPrefab( "UnitDetailView" ) );
		}

		if (go != null) {
			go.SetActive(true);
		}
		return go;
	}
	/// <summary>
	/// Disposes the controller when present, then parks the view inactive under pool and records it
	/// as the single cached view.
	/// </summary>
	public void DestroyUnitDetailView(UnityEngine.GameObject obj) {
		if (obj == null) { return; }

		UnitDetailViewController controller = obj.GetComponent<UnitDetailViewController>();
		if (controller != null) {
			controller.Dispose();
		}
		obj.transform.parent = this.pool.transform;
		obj.SetActive(false);
		unitDetailViewStack = obj;
	}
	
	
	// ユニットセル用
	public UnityEngine.GameObject CreateUnitSellView(UnitModel model) {
		// Instantiates the UnitCell prefab; the model argument is not read here.
		return (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("UnitCell"));
	}
	public void DestroyUnitSellView(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	// ユニットデッキアイテム
	public UnityEngine.GameObject CreateUnitDeckItem() {
		UnityEngine.GameObject go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("UnitDeckEditItem"));
		return go;
	}
	public void DestroyUnitDeckItem(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}

	// ユニットデッキから外すアイテム
	public UnityEngine.GameObject CreateUnitDeckRemoveItem() {
		UnityEngine.GameObject go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("UnitDeckEditRemoveItem"));
		return go;
	}
	public void DestroyUnitDeckRemoveItem(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}


	// ユニットセレクトビュー取得
	public UnityEngine.GameObject CreateUnitSelectView() {
		UnityEngine.GameObject go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("UnitSelectListView"));
		return go;
	}
	public void DestroyUnitSelectView(UnityEngine.GameObject obj) {
		UnityEngine.Object.Destroy(obj);
	}
	#endregion

	//--------------------------------
	// ガチャ関連
	//--------------------------------
	/// <summary>ガチャセル生成</summary>
	public UnityEngine.GameObject CreateGachaCell(int id) {
		// Like CreateDungeonCell: the gacha master model is fetched by id and passed to the cell
		// controller's Build.
		GachaMasterModel model = MasterManager.Instance.GetGacha(id);
		UnityEngine.GameObject go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab("GachaCell"));
		GachaCellController controller = go.GetComponent("GachaCellController") as GachaCellController;
		controller.Build(model);
		return go;
	}

#region エフェクト管理
	/// <summary>ギルドレベル用エフェクト生成/type:タイプ/idle:idleアニメ有(ture)/無(false)</summary>
	public UnityEngine.GameObject CreateGuildGrowEffect (int type, bool idle) {
		// Maps type and idle to an index: type 2 with idle false gives (2 - 1) * 2 + 1 = 3, while
		// type 1 with idle true gives 0; a type below 1 yields a negative index.
		int arrayId = (type - 1) * 2 + (idle ? 0 : 1);
		UnityEngine.GameObject go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(effGuildPrefabs[arrayId]);
		GameUtility.Assert (go != null, TAG, "Instance Create Failed!!");

		return go;
	}


	//--------------------------------
	// ガシャ筐体
	//--------------------------------
	public UnityEngine.GameObject CreateGachaPawn(GameUtility.RarityRank _rank) {
		UnityEngine.GameObject go = null;

		// Rarity rank minus one selects both the stack and the prefab, so a rank whose integer
		// value is 1 uses index 0.
		int index = (int)_rank - 1;
		Stack<UnityEngine.GameObject> stack = gachaPawnStackArray[index];

		if (stack.Count > 0) {
			go = stack.Pop();
		} else {
			UnityEngine.GameObject prefab = gachaPawnPrefabs[index];
			go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(prefab);
		}

		// A pooled pawn was parked inactive, so it is reactivated here; new instances pass through
		// the same call.
		if (go) {
			go.SetActive(true);
		}

		return go;
	}
	/// <summary>
	/// Disposes the pawn's controller and pushes the pawn onto the stack chosen by the controller's
	/// rank, then parks it inactive at the pool origin, so it returns to the stack its rank maps
	/// to.
	/// </summary>
	public void DestroyGachaPawn (UnityEngine.GameObject obj) {
		if (obj == null) { return; }
		
		GachaPawnController ctl = obj.GetComponent< GachaPawnController > ();
		ctl.Dispose();
		
		Stack<UnityEngine.GameObject> stack = gachaPawnStackArray[(int)ctl.rank - 1];
		stack.Push( obj );
		obj.transform.parent = this.pool.transform;
		obj.transform.localPosition = UnityEngine.Vector3.zero;
		obj.SetActive(false);
	}

	//--------------------------------
	// ボタン式魔方陣
	//--------------------------------
	public UnityEngine.GameObject CreateMagicSquare() {
		UnityEngine.GameObject go = null;
		
		if (magicSquare != null) {
			go = magicSquare;
		} else {
			go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(magicSquarePrefab);
		}
		
		if (go) {
			go.SetActive(true);
		}
		
		return go;
	}
	public void DestroyMagicSquare (UnityEngine.GameObject obj) {
		if (obj == null) { return; }

		// Stores the object as the cached square and parks it inactive at the pool origin.
		magicSquare = obj;
		obj.transform.parent = this.pool.transform;
		obj.transform.localPosition = UnityEngine.Vector3.zero;
		obj.SetActive(false);
	}

	// エフェクト
	public UnityEngine.GameObject CreateEffect( OldHomeConst.MenuEffect kind ) {
		UnityEngine.GameObject go = null;

		int index = (int)kind;
		Stack<UnityEngine.GameObject> stack = effectStackArray[index];

		if (stack.Count > 0) {
			go = stack.Pop();
		} else {
			go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(effectPrefab[index]);
			EffectController ctl = go.GetComponent<EffectController>();
			// Id is stamped only on newly created effects; a pooled effect keeps the Id it was
			// given at creation, which DestroyEffect uses to find its stack again.
			ctl.Id = index;
		}

		if (go) {
			go.SetActive(true);
		}

		return go;
	}

	// エフェクト削除
	public void DestroyEffect (UnityEngine.GameObject obj) {
		if (obj == null) { return; }

		// The controller's Id picks the stack, so the effect is pushed back onto the stack
		// matching the prefab it came from.
		EffectController ctl = obj.GetComponent< EffectController > ();
		ctl.Dispose();
		
		Stack<UnityEngine.GameObject> stack = effectStackArray[ctl.Id];
		if (stack != null) {
			stack.Push(obj);
		}
		obj.transform.parent = this.pool.transform;
		// Parked effects sit at local position (1, 1, 1) under pool, unlike pawns and cells, which
		// are placed at the origin.
		obj.transform.localPosition = UnityEngine.Vector3.one;
		obj.SetActive(false);
	}
#endregion
}
