using UnityEngine;

public class WWWAssetBundleOperation : WWWOperation
{
	private int version;
	private int assetId;
	private GameUtility.AssetBundleType type;
	private AssetBundleLoadCallBack callback;

	public WWWAssetBundleOperation ()
	{
	}


	public int Version {
		get {
			return version;
		}
	}

	public int AssetId {
		get {
			return assetId;
		}
	}

	public GameUtility.AssetBundleType Type {
		get {
			return type;
		}
	}
	
	public AssetBundleLoadCallBack CallBack {
		get {
			return callback;
		}
	}

	public void Initialize (int id, GameUtility.AssetBundleType type, int version, AssetBundleLoadCallBack m)
	{
		assetId = id;
		this.version = version;
		this.type = type;
		callback = m;
	}

	public override void Routine ()
	{
		string platformStr = "pc";
		string platformExt = "_p";

		switch (Application.platform) {
		case RuntimePlatform.IPhonePlayer:
			platformStr = "ios";
			platformExt = "_i";
			break;
		case RuntimePlatform.Android:
			platformStr = "android";
			platformExt = "_a";
			break;
		}

		// Platform letter and version are joined, e.g. Android with version 3 gives "_a3".
		platformExt += version.ToString ();

		// bundleExt, mod and dirName are indexed in parallel by (int)type, so each type value must
		// be 0 to 5. Otherwise the lookup throws IndexOutOfRangeException.
		string[] bundleExt = {
			"u{0:D5}",
			"ui{0:D2}",
			"st{0:D4}",
			"st{0:D2}i_anim",
			"ga{0:D2}",
			"so{0:D2}"
		};

		int[] mod = { 
			3000000,
			100,
			10000,
			100,
			100,
			100
		};

		string[] dirName = {
			"unit",
			"unit",
			"stage",
			"stage",
			"gacha",
			"sound"
		};

		string uriStr = string.Empty;
		// Version 0 loads from GameUtility.LocalAssetBundlePath without the platform, directory
		// and version folders. For example, on Android with version 3, type index 1 and assetId 7,
		// the path ends in "res/android/unit/3/ui07_a3".
		if (version == 0) {
			uriStr = GameUtility.LocalAssetBundlePath + "/"
				+ string.Format (bundleExt [(int)type], assetId % (int)mod [(int)type]) + platformExt + GameUtility.AssetBundleExt;
		} else {
			uriStr = WWWManager.Instance.AssetDomain + "res/" + platformStr + "/"
				+ dirName [(int)type] + "/" + version.ToString () + "/"
				+ string.Format (bundleExt [(int)type], assetId % (int)mod [(int)type]) + platformExt + GameUtility.AssetBundleExt;
		}

		StartRequest (uriStr, version);
	}

	protected override WWW_ERROR_CODE Decode (string json)
	{
		return WWW_ERROR_CODE.Normal;
	}

	public override System.Object GetVals ()
	{
		return www.assetBundle;
	}
}
