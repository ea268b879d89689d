/*
 * Loads unit asset bundles through UnitFactory and WWWManager, calling back per unit or once for a
 * whole set. Each entry point first trims the factory cache, skips units already cached, queues
 * downloads and starts WWWManager with this component as its delegate. The all-or-nothing variant
 * counts outstanding downloads, and a coroutine waits until the count reaches zero and Complete
 * has reported a result, then passes that result on once. Disabling the component cancels the
 * manager's pending operations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AssetBundleHelper : MonoBehaviour ,WWWManagerDelegate
{
	/// <summary>
	/// Stays Doing until Complete reports the manager's result.
	/// </summary>
	private WWW_ERROR_CODE loadAssetBundleResult = WWW_ERROR_CODE.Doing;
	private System.Action<WWW_ERROR_CODE> whenEnd;
    private WWWManager wwwManager;
    private bool isChachedAssetBundle;

    public static AssetBundleHelper Create(GameObject obj)
    {
        return obj.AddComponent<AssetBundleHelper>();
    }

    void OnEnable()
    {
        wwwManager = WWWManager.Instance;
    }

	void OnDisable()
	{
        if (wwwManager == null) {
            return;
        }
		wwwManager.CancelOperations();
	}

    private void CheckCache()
    {
        UnitFactory factory = UnitFactory.Instance;
        // Once more than 10 entries are cached, the whole cache is emptied, not only old entries.
        if (factory.CacheCount > 10){
            factory.CacheClear();
        }
    }

	//ユニットのアセットバンドル読み込み開始
	public void LoadUnitAssetBundle(int uid , System.Action<int> _whenEnd)
	{
        CheckCache();
        // Cached units skip the download and get the callback at once with the same id.
        if (!UnitFactory.Instance.CachedKey(uid)) {
            UnitFactory.Instance.AssetBundleDownload(uid , GameUtility.AssetBundleType.Unit, 
                (int id, GameUtility.AssetBundleType type) => {
				if (_whenEnd != null){
					_whenEnd( id );
				}
			});
            WWWManager wwwManager = WWWManager.Instance;
			wwwManager.StartOperations( this );
		}
		else
		{							
			if (_whenEnd != null)
			{
				_whenEnd(uid);
			}
		}
	}
	
	//ユニットまとめてのアセットバンドル読み込み開始
	public void LoadUnitAssetBundle(List<int> uids, System.Action<int> _whenEnd)
	{
        CheckCache();
        UnitFactory factory = UnitFactory.Instance;
		
		Dictionary<int, bool> assetDic = new Dictionary<int, bool>();

		foreach (int uid in uids)
		{
			if (factory.CachedKey(uid))
			{							
				if (_whenEnd != null)
				{
					_whenEnd(uid);
				}

				continue;
			}
			
			// Duplicate ids are queued once; cached ids still get a callback for every occurrence
			// above.
			if (assetDic.ContainsKey(uid))
			{
				continue;
			}

			assetDic.Add(uid,true);

			factory.AssetBundleDownload(uid, GameUtility.AssetBundleType.Unit,
				(int id, GameUtility.AssetBundleType type) => {
					if (_whenEnd != null)
					{
						_whenEnd(id);
					}
				});
		}

		// Starts the manager only when something was queued; with every unit cached the callbacks
		// have already run.
		if(WWWManager.Instance.Count > 0)
		{
			WWWManager.Instance.StartOperations(this);
		}

	}

    // オールオアナッシング
    public void LoadUnitAssetBundleComplite(List<int> uids, System.Action<WWW_ERROR_CODE> _whenEnd)
    {
        CheckCache();
        isChachedAssetBundle = false;
        loadAssetBundleResult = WWW_ERROR_CODE.Doing;
        whenEnd = _whenEnd;
        WWWManager wwwManager = WWWManager.Instance;
        // Drops any operations already queued before this batch is added.
        wwwManager.CancelOperations();
        UnitFactory factory = UnitFactory.Instance;
        // Downloads still pending; each finish callback decrements it, e.g. 3 new units count 3,
        // 2, 1, 0, and only at 0 is the set marked loaded.
        int countingSemaphore = 0;
        Dictionary<int, bool> assetDic = new Dictionary<int, bool>();

        foreach (int uid in uids)
        {
            if (factory.CachedKey(uid) || assetDic.ContainsKey(uid))
            {
                // 既にダウン済み
                continue;
            }
            
            assetDic.Add(uid, true);
            ++countingSemaphore;

            factory.AssetBundleDownload(uid, GameUtility.AssetBundleType.Unit,
                (int id, GameUtility.AssetBundleType type) => {
                    --countingSemaphore;
                    if (countingSemaphore == 0 )
                    {
                        // 全てのアセットバンドルのロードが完了
                        isChachedAssetBundle = true;
                    }
                });
        }

        // With nothing queued every unit is cached, so the callback gets Normal at once and no
        // coroutine starts.
        if (wwwManager.Count > 0)
        {
            wwwManager.StartOperations(this);
            StartCoroutine("CheckLoop");
        }
        else
        {
            if (whenEnd != null)
            {
                whenEnd(WWW_ERROR_CODE.Normal);
                whenEnd = null;
            }
        }
    }

    private IEnumerator CheckLoop()
    {
        // Checked once per frame; it ends only when all bundles are loaded and Complete has set a
        // result other than Doing.
        while (!isChachedAssetBundle || loadAssetBundleResult == WWW_ERROR_CODE.Doing)
        {
            yield return 0;
        }

        if (whenEnd != null)
        {
            whenEnd(loadAssetBundleResult);
            whenEnd = null;
        }
        isChachedAssetBundle = false;
    }

	//接続完了通知
	public void Complete(WWW_RESULT rCode,WWW_ERROR_CODE errorCode)
	{
		// Only stores the code; CheckLoop picks it up on its next frame.
		loadAssetBundleResult = errorCode;
	}
}
