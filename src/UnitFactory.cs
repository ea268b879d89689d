/*
 * Loads unit prefabs from asset bundles and pools animation instances for reuse.
 * AssetBundleDownload hands an operation to WWWManager, which reports back through WWWSuccess,
 * WWWCancel or WWWFailed. On success, the AssetBundleLoad coroutine stores the animation and
 * detail prefabs by unit id, or the icon prefab with its version, then runs the caller's callback.
 * CreateUnitAnim pops a pooled instance or instantiates the prefab, and DestroyUnitAnim
 * deactivates the instance under pool and pushes it onto the stack for its id.
 */
using System;
using System.Collections.Generic;

using System.Collections;
using UnityEngine;
using tk2dRuntime.TileMap;
using SmoothMoves;

[Serializable]
public class UnitFactory : AbstractFactory, WWWOperationDelegate
{
	#region Initialize -
    /// <summary>
    /// Parent for deactivated pooled instances; while it is null, DestroyUnitAnim leaves objects
    /// untouched and nothing is pooled.
    /// </summary>
    public GameObject pool;
    private static string TAG = "UnitFactory";
    private static UnitFactory instance;	
	
	private Dictionary<int, GameObject>    animPfbDictionary = new Dictionary<int, GameObject>();
    private Dictionary<int, Stack<GameObject>> animInsDictionary = new Dictionary<int, Stack<GameObject>>();
    private Dictionary<int, GameObject>    detailPfbDictionary = new Dictionary<int, GameObject>();
	/// <summary>
	/// Ids whose Unit bundle has been processed, whether or not it held any prefab; read by
	/// CachedKey.
	/// </summary>
	private Dictionary<int,bool>		   cacheDictionary = new Dictionary<int,bool>();	
	/// <summary>
	/// Only key 1 is read, by CachedUnitIcon and GetUnitIconSprite.
	/// </summary>
	private Dictionary<int, AssetData>	   unitIconDictionary = new Dictionary<int, AssetData>(1);
	
	public static UnitFactory Instance
    {
        get
        {
            // Looks for a root object named Factory, then the Factory prefab in Resources, then
            // creates an empty object, and reuses or adds the component; the result is kept in the
            // static field.
            if (instance == null) {
                GameObject obj = GameObject.Find("/Factory");
                if (obj == null) {
                    UnityEngine.Object prefab = Resources.Load("Factory");
                    if (prefab) {
                        obj = Instantiate(prefab) as GameObject;
                    }

                    if (obj == null) {
                        obj = new GameObject("Factory");
                    }
                }
                if (obj) {
                    if (obj.GetComponent<UnitFactory>()) {
                        instance = obj.GetComponent<UnitFactory>();
                    }
                    else {
                        instance = obj.AddComponent<UnitFactory>();
                    }
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Clears the static reference so Instance does not return this component after quit.
    /// </summary>
    public void OnApplicationQuit()
    {
        instance = null;
    }

    public override void Dispose()
    {
        // Only pooled instances are destroyed; instances handed out by CreateUnitAnim stay in the
        // scene, and unitIconDictionary is kept.
        foreach (int index in animInsDictionary.Keys)
        {
            Stack<GameObject> objs = animInsDictionary[index];
            foreach (GameObject obj in objs)
            {
                Destroy (obj);
            }
            objs.Clear();
        }

        animPfbDictionary.Clear();
        detailPfbDictionary.Clear();
        animInsDictionary.Clear();
        cacheDictionary.Clear();
        instance = null;
    }
	#endregion
	
	#region Unit Factory -
    /// <summary>
    /// With a null parent the instance stays where it was, under pool if it came from the pool.
    /// </summary>
    public GameObject CreateUnitAnim(int id, bool playAutomatically, GameObject parent, float scale = 1f)
    {
        GameObject _obj = CreateUnitAnim(id, playAutomatically);
        if (_obj != null && parent != null)
        {
            _obj.transform.parent = parent.transform;
            _obj.transform.localPosition = Vector3.zero;
            _obj.transform.localScale = new Vector3(scale, scale, scale);
            // Sets only the root object's layer.
            _obj.layer = parent.layer;
        }
        return _obj;
    }

    public GameObject CreateUnitAnim(int id, bool playAutomatically)
    {
        Stack<GameObject> objStack = null;
        if (animInsDictionary.ContainsKey(id)) {
            objStack = animInsDictionary[id];
        }
        GameObject _obj = null;
        // Reuse comes first; a new instance needs the loaded prefab, so null is returned for an id
        // not yet loaded.
        if (objStack != null && objStack.Count > 0) {
            _obj = objStack.Pop();
            _obj.SetActive(true);
        }
        else {
            _obj = BuildUnitAnim(id, playAutomatically);
        }

        if (_obj != null) {
            AnimationController ac = _obj.GetComponent<AnimationController>();
            // Reapplied on every call, reused or new, so playAutomatically and an opaque white
            // mesh colour do not carry over from a previous use.
            ac.playAutomatically = playAutomatically;
            SmoothMoves.BoneAnimation ba = _obj.GetComponent<SmoothMoves.BoneAnimation> ();
            ba.SetMeshColor (new Color (1f, 1f, 1f, 1f));
        }

        return _obj;
    }

    private GameObject BuildUnitAnim(int id, bool playAutomatically)
    {
        if (!animPfbDictionary.ContainsKey(id)) {
            return null;
        }
        GameObject _obj = Instantiate(animPfbDictionary[id]) as GameObject;
        // The id stored in AnimationController is how DestroyUnitAnim finds the right stack;
        // Animation auto-play is turned off here.
        AnimationController ac = _obj.AddComponent<AnimationController>();
        ac.Id = id;
        Animation anim = _obj.GetComponent<Animation>();
        anim.playAutomatically = false;
        
        return _obj;
    }


    public void DestroyUnitAnim(GameObject obj)
    {
        if (obj == null) {
            return;
        }
        if (pool == null) {
            return;
        }


        // The object must carry an AnimationController, as instances from BuildUnitAnim do.
        AnimationController ac = obj.GetComponent<AnimationController>();
        int id = ac.Id;
        obj.transform.parent = pool.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        obj.SetActive(false);

        Stack<GameObject> objStack = null;
        if (animInsDictionary.ContainsKey(id)) {
            objStack = animInsDictionary[id];
        }
        if (objStack == null) {
            objStack = new Stack<GameObject>();
        }
        objStack.Push(obj);
        // Written back so a stack created just above is stored.
        animInsDictionary[id] = objStack;
    }

    /// <summary>
    /// Prebuilds num inactive instances; for an unloaded id, BuildUnitAnim returns null and
    /// DestroyUnitAnim ignores it.
    /// </summary>
    public void CreateUnitAnimCache(int id, int num)
    {
        for (int i = 0; i < num; i++) {
            GameObject obj = BuildUnitAnim(id, false);
            DestroyUnitAnim(obj);
        }
    }
	#endregion
	
	#region Get Method -
	public tk2dSpriteCollectionData GetUnitDetailSprite(int id)
	{
        if(!detailPfbDictionary.ContainsKey(id)) {
            return null;
        }
        return detailPfbDictionary[id].GetComponent<tk2dSpriteCollectionData>();
	}
	
	public bool CachedUnitIcon(){
		if (!unitIconDictionary.ContainsKey(1)) {
			return false;
		}
		AssetData data = unitIconDictionary[1];
		
		// false when the master version is newer than the stored one, so a new download is needed.
		int version = MasterManager.Instance.GetAssetBundleVersion( GameUtility.AssetBundleType.UnitIcon, 1 );
		
		if(version > data.version){
			return false;
		}		
		return true;
	}
	
	public tk2dSpriteCollectionData GetUnitIconSprite(int id)
	{
		// Reads key 1 whatever id is passed and throws KeyNotFoundException if no icon was loaded;
		// check CachedUnitIcon first.
		AssetData data = unitIconDictionary[1];
		tk2dSpriteCollectionData sprite = data.asset.GetComponent<tk2dSpriteCollectionData>();
		return sprite;
	}
	#endregion
	
	#region Request Method -
	public void AssetBundleDownload(int id,GameUtility.AssetBundleType type, AssetBundleLoadCallBack callback = null )
	{
		int version   = MasterManager.Instance.GetAssetBundleVersion(type,id);
		WWWManager man = WWWManager.Instance;
		
		// Each request gets its own GameObject hosting the operation; target routes the result
		// callbacks back to this factory.
		GameObject obj = new GameObject();
		WWWAssetBundleOperation op = obj.AddComponent<WWWAssetBundleOperation>();
		op.target = this;
		op.Id = id;
		op.Initialize(id, type, version, callback);
		man.SetOperation(op);
	}
		
	public void WWWSuccess(WWWOperation op)
	{
		WWWAssetBundleOperation op2 = op as WWWAssetBundleOperation;
		
		AssetBundle asset = (AssetBundle)op.GetVals ();
		
		// Loading runs as a coroutine so the asynchronous loads below can wait across frames.
		StartCoroutine(AssetBundleLoad(asset, op2.AssetId, op2.Version, op2.Type, op2.CallBack));
	}	
	
	private IEnumerator AssetBundleLoad(AssetBundle asset, int id, int version, GameUtility.AssetBundleType type,AssetBundleLoadCallBack callBack)
	{
		if(type == GameUtility.AssetBundleType.Unit){
			// An id already processed skips loading; the bundle is still unloaded and the callback
			// still runs.
			if(CachedKey(id)){
				asset.Unload(false);
				if(callBack != null)
					callBack(id,type);
			
				yield break;	
			}
			// Example: id 3000012 gives "u00012" here and "ud00012" below.
			string animName = string.Format("u{0:D5}",id % 3000000);
			if (asset.Contains(animName))
	        {
		     		AssetBundleRequest request = asset.LoadAsync(animName, typeof(GameObject));
	             
		             while (!request.isDone)
		             {				
		                 yield return new WaitForEndOfFrame();
		             }
		             animPfbDictionary[id] = request.asset as GameObject;
	            // Warms the pool with one instance, so the first CreateUnitAnim for this id can
	            // reuse it.
	            CreateUnitAnimCache(id, 1);
	        }
			
			
			string detailName = string.Format("ud{0:D5}", id % 3000000);
			if (asset.Contains(detailName))
	        {
		     		AssetBundleRequest request = asset.LoadAsync(detailName, typeof(GameObject));
	             
		             while (!request.isDone)
		             {				
		                 yield return new WaitForEndOfFrame();
		             }
		             detailPfbDictionary[id] = request.asset as GameObject;
	        }
			
			// Set even when neither asset exists, so the id counts as cached; a second download of
			// the same id that passed the CachedKey check above while this one loaded sets it again.
			cacheDictionary[id] = true;
			
		} else if(type == GameUtility.AssetBundleType.UnitIcon) {
	        // Example: id 1 gives "ui01"; the stored version lets CachedUnitIcon detect a newer
	        // bundle.
	        string name = string.Format("ui{0:D2}", id);

	        if (asset.Contains(name))
	        {
	            AssetBundleRequest request = asset.LoadAsync(name, typeof(GameObject));
             
	             while (!request.isDone)
	             {				
	                 yield return new WaitForEndOfFrame();
	             }
	             GameObject pfb = request.asset as GameObject;
	             unitIconDictionary[id] = new AssetData(pfb, version);
	        }
		}
		 // Unload(false) releases the bundle but keeps the prefabs already loaded from it.
		 asset.Unload(false);
		if(callBack != null)
			callBack(id, type);		
	}


	
	/// <summary>
	/// Cancel and failure run the same callback as success with nothing stored, so callers tell
	/// them apart through CachedKey or CachedUnitIcon.
	/// </summary>
	public void WWWCancel(WWWOperation op)
	{
		WWWAssetBundleOperation op2 = op as WWWAssetBundleOperation;
		
		if(op2.CallBack != null)
			op2.CallBack(op2.AssetId, op2.Type);		
	}

    public void WWWFailed(WWWOperation op)
    {
		WWWAssetBundleOperation op2 = op as WWWAssetBundleOperation;
		
		if(op2.CallBack != null)
			op2.CallBack(op2.AssetId, op2.Type);	
    }
	#endregion
	
	#region Cache Method -
	/// <summary>
	/// Icon prefab paired with the bundle version it came from.
	/// </summary>
	private struct AssetData
	{
		public GameObject asset;
		public int version;
		public AssetData(GameObject _asset,int _version)
		{
			asset = _asset;
			version = _version;
		}
	}
	
	public bool CachedKey(int id)
	{
		return cacheDictionary.ContainsKey(id);
	}
	
	/// <summary>
	/// Number of unit ids processed so far.
	/// </summary>
	public int CacheCount {
		get { return cacheDictionary.Count; }
	}
	
	/// <summary>
	/// Dispose drops the prefab references first, so UnloadUnusedAssets can free them; it also
	/// clears the static instance.
	/// </summary>
	public void CacheClear()
	{
		this.Dispose ();
		Resources.UnloadUnusedAssets ();
	}
	#endregion
}
