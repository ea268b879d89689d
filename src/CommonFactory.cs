/*
 * Caches two downloaded asset bundle prefabs, a stage icon animation under key 1 and a gacha
 * sprite collection, each tagged with the version it was loaded from. A download builds a
 * WWWAssetBundleOperation on a new GameObject, sets this factory as its target and hands it to
 * WWWManager. The result arrives through this class's WWWSuccess, WWWFailed and WWWCancel. On
 * success a coroutine loads the named prefab from the bundle, stores it with its version, unloads
 * the bundle and runs the callback. The Cached methods compare the stored version with
 * MasterManager's current version, so callers can decide whether to download again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CommonFactory : AbstractFactory, WWWOperationDelegate
{
	//----------------------- 変数 --------------------------

	// 汎用プール用のGameObject.
	public GameObject pool;

	// インスタンス
	private static CommonFactory instance;

	//ステージアイコンアニメーション
	private Dictionary<int, AssetData> stageIconAnimDictionary = new Dictionary<int, AssetData>(1);

	//ガチャアニメーション
	private AssetData gachaAssetData = new AssetData( null, 0 );

	/// <summary>
	/// Pairs a loaded prefab with the asset bundle version it came from; the Cached methods compare
	/// this version to find stale data.
	/// </summary>
	private struct AssetData
	{
		public GameObject asset;
		public int version;

		public AssetData( GameObject _asset, int _version )
		{
			asset = _asset;
			version = _version;
		}
	}


	//--------------- 定数・変数ここまで -----------------
	private static string TAG = "CommonFactory";
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static CommonFactory Instance
	{
		// Resolves the singleton lazily: a root-level object named Factory in the scene, else an
		// instance of the Factory prefab from Resources, else a new empty GameObject; an existing
		// CommonFactory component on it is reused, otherwise one is added.
		get
		{
			if( instance == null )
			{
				GameObject gameObj = GameObject.Find( "/Factory" );

				if( gameObj == null )
				{
					Object prefab = Resources.Load( "Factory" );
					if( prefab ) {
						gameObj = GameObject.Instantiate( prefab ) as GameObject;
					}

					if( gameObj == null ) {
						gameObj = new GameObject( "Factory" );
					}
				}

				// ロードしたものが存在していたら..
				if( gameObj ) {
					if( gameObj.GetComponent<CommonFactory>() ){ 
						instance = gameObj.GetComponent<CommonFactory>();
					}else{
						instance = gameObj.AddComponent<CommonFactory>();
					}
				}
			}

			return instance;
		}
	}

	//==============================================
	// Life Cycle
	//==============================================
	public void OnApplicationQuit()
	{
		// Clearing the static reference means a later Instance call searches or creates again
		// rather than returning this component.
		instance = null;
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	public override void Dispose()
	{
		// Only the stage icon cache is cleared here; gachaAssetData keeps its asset and version.
		stageIconAnimDictionary.Clear();

		instance = null;
	}

	//==============================================
	// ステージアイコンアニメーションメソッド
	//==============================================

	/// <summary>
	/// ステージアイコンアニメーションキャッシュ済みかどうか
	/// </summary>
	public bool CachedStageIcon()
	{
		// AssetBundleStageIconDownload always loads id 1, so only that key is checked.
		if( !stageIconAnimDictionary.ContainsKey(1) ) {
			return false;
		}
		
		AssetData targetAsset = stageIconAnimDictionary[1];
		int newVersion = MasterManager.Instance.GetAssetBundleVersion( GameUtility.AssetBundleType.StageIcon, 1 );
		// A cache older than the master version counts as stale: cached 3 with master 4 returns
		// false, while an equal or higher cached version returns true.
		if( newVersion > targetAsset.version ){
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// ステージアイコンアニメーション取得
	/// </summary>
	public tk2dSpriteAnimation GetStageIconAnimation( int stageId )
	{
		// Reads the entry at key 1, which throws KeyNotFoundException if nothing has been cached
		// yet; CachedStageIcon tells whether it exists.
		return stageIconAnimDictionary[1].asset.GetComponent<tk2dSpriteAnimation>();
	}

	/// <summary>
	/// ステージアイコンアニメーションダウンロード
	/// </summary>
	/// <param name="callback">ダウンロード終了時のコールバック</param>
	public void AssetBundleStageIconDownload( AssetBundleLoadCallBack callback = null )
	{
		AssetBundleDownload( 1, GameUtility.AssetBundleType.StageIcon, callback );
	}

	//==============================================
	// ガチャメソッド
	//==============================================

	/// <summary>
	/// ガチャデータキャッシュ済みかどうか
	/// </summary>
	public bool CachedGachaData()
	{
		//ゼロチェック
		if( gachaAssetData.asset == null )
			return false;

		int newVersion = MasterManager.Instance.GetAssetBundleVersion( GameUtility.AssetBundleType.Gacha, 1 );
		if( newVersion > gachaAssetData.version ){
			return false;
		}

		return true;
	}

	/// <summary>
	/// ガチャデータ取得
	/// </summary>
	public tk2dSpriteCollectionData UpdateGachaData
	{
		get
		{
			//未キャッシュ時は何もなし
			if( gachaAssetData.asset == null )
				return null;

			// Returns null until a gacha load has succeeded, otherwise the sprite collection on
			// the cached prefab.
			return gachaAssetData.asset.GetComponent<tk2dSpriteCollectionData>();
		}
	}

	/// <summary>
	/// ガチャデータダウンロード
	/// </summary>
	/// <param name="callback">ダウンロード終了時のコールバック</param>
	public void AssetBundleGachaDownload( AssetBundleLoadCallBack callback = null )
	{
		AssetBundleDownload( 1, GameUtility.AssetBundleType.Gacha, callback );
	}


	//==============================================

	/// <summary>
	/// アセットバンドルダウンロード
	/// </summary>
	/// <param name="id">Id.</param>
	/// <param name="type">Type.</param>
	/// <param name="callback">Callback.</param>
	private void AssetBundleDownload( int id, GameUtility.AssetBundleType type, AssetBundleLoadCallBack callback = null )
	{
		// The version is read at request time and travels with the operation, so the cached entry
		// records the version that was requested.
		int version = MasterManager.Instance.GetAssetBundleVersion( type, id );

		WWWManager manager = WWWManager.Instance;
		// Each download gets its own new GameObject carrying the operation component.
		GameObject gameObj = new GameObject();

		WWWAssetBundleOperation op = gameObj.AddComponent<WWWAssetBundleOperation>();
		op.target = this;
		op.Id = id;
		op.Initialize( id, type, version, callback );

		manager.SetOperation( op );
	}
	
	/// <summary>
	/// ASSET Bundleのダウンロード完了時.
	/// </summary>
	public void WWWSuccess( WWWOperation op )
	{
		// GetVals is cast to AssetBundle, and loading runs as a coroutine on this component so the
		// asynchronous asset read can span frames.
		WWWAssetBundleOperation target = op as WWWAssetBundleOperation;

		// ロードしたアセットバンドルを取得
		AssetBundle bundle = (AssetBundle)op.GetVals();

		// コルーチンでアセットバンドルの読み込み
		StartCoroutine( AssetBundleLoad( bundle, target.AssetId, target.Version, target.Type, target.CallBack ) );
	}

	/// <summary>
	/// アセットバンドルの読み込み.
	/// </summary>
	private IEnumerator AssetBundleLoad( AssetBundle asset, int id, int version, GameUtility.AssetBundleType type, AssetBundleLoadCallBack callBack )
	{
		//--- ステージアイコン ---
		if( type == GameUtility.AssetBundleType.StageIcon )
		{
			// The asset name comes from the id, zero-padded to two digits: id 1 gives st01i_anim.
			string name = string.Format( "st{0:d2}i_anim", id );

			//無かったら..
			if( !asset.Contains(name) ){
				//失敗
				if( callBack != null ) {
					// When the name is missing, the callback still runs with the same arguments as
					// on success and the cache stays unchanged.
					callBack.Invoke( id, type );
				}
				yield break;
			}

			// The request is polled once per frame until the asynchronous load completes.
			AssetBundleRequest data = asset.LoadAsync( name, typeof(GameObject) );
		
			// 読み込み完了まで待機
			while( !data.isDone ) {
				yield return new WaitForEndOfFrame();
			}

			GameObject pfb = data.asset as GameObject;

			//キャッシュ作成
			stageIconAnimDictionary[id] = new AssetData( pfb, version );

		}
		//--- ガチャアニメーション---
		else if( type == GameUtility.AssetBundleType.Gacha )
		{
			// Same flow as the stage icon branch: id 1 gives ga01, and the result replaces the
			// single gacha cache entry.
			string name = string.Format( "ga{0:d2}", id );

			//無かったら..
			if( !asset.Contains(name) ){
				//失敗
				if( callBack != null ) {
					callBack.Invoke( id, type );
				}
				yield break;
			}

			AssetBundleRequest data = asset.LoadAsync( name, typeof(GameObject) );
		
			// 読み込み完了まで待機
			while( !data.isDone ) {
				yield return new WaitForEndOfFrame();
			}

			GameObject pfb = data.asset as GameObject;

			//キャッシュ作成
			gachaAssetData = new AssetData( pfb, version );
		}

		// アセットバンドルは不要なのでアンロード
		asset.Unload( false );
		
		// 終了分岐
		if( callBack != null ) {
			// The callback carries no success flag, so callers check CachedStageIcon or
			// CachedGachaData to learn whether data arrived; other types load nothing but still
			// unload and call back.
			callBack.Invoke( id, type );
		}						
	}

	/// <summary>
	/// キャンセルチェック.
	/// </summary>
	public void WWWCancel( WWWOperation op )
	{
		// On cancel the callback runs with the operation's id and type, and nothing is cached.
		WWWAssetBundleOperation target = op as WWWAssetBundleOperation;
		
		// 成功失敗でどちらでもメソッドが実行されるのでここに記述しておく.
		if( target.CallBack != null ) {
			target.CallBack.Invoke( target.AssetId, target.Type );
		}	
	}

	/// <summary>
	/// 接続失敗時.
	/// </summary>
	public void WWWFailed( WWWOperation op )
	{
		// On failure the callback runs exactly as on cancel, so callers see no difference between
		// the two.
		WWWAssetBundleOperation target = op as WWWAssetBundleOperation;

		// 成功失敗でどちらでもメソッドが実行されるのでここに記述しておく.
		if( target.CallBack != null ) {
			target.CallBack.Invoke( target.AssetId, target.Type );
		}	
	}
}
