/*
 * Keeps the build's language setting and three sets of version values (development, iOS
 * distribution, Android distribution). It picks among them using the server environment reported
 * by WWWManager and the running platform. The component is reached through a lazily resolved
 * singleton that sits on the ManagerCollection object.
 */
using UnityEngine;

public class BuildManager : MonoBehaviour {
	// Singleton
	private static BuildManager instance = null;
	
	private const string TAG = "BuildManager";
	
	public Constant.LanguageType languageType;
	
	private string[] languages = {"ja", "en"};
	
	public string language {
		get {
			// The enum's numeric value is used directly as the index, so LanguageType 0 gives
			// "ja", 1 gives "en", and any other value falls outside the array.
			return languages[(int)languageType];
		}
	}
	
	public string devBundleVersion = "1.0.0";
    public int devClientVersion = 1;
    public string devApiVersion = "100";	// ユーザーエージェント作成で使用
    
    public string distIosBundleVersion = "1.0.0";
    public int distIosClientVersion = 1;
    public string distIosApiVersion = "100";
    
    public string distAndBundleVersion = "1.0.0";
    public int distAndClientVersion = 1;
    public string distAndApiVersion = "100";
    
    /// <summary>
    /// バンドルバージョンのプロパティ
    /// WWWManagerを実際生成しないと正確な値を取ることが出来ないので注意
    /// </summary>
    /// <value></value>
    public string BundleVersion {
    	get {
    		// In production an iOS player reads the iOS values, every other platform the Android ones.
    		if(WWWManager.Instance.environment == WWWManager.ServerEnvironment.Distribution) {
    			return Application.platform == RuntimePlatform.IPhonePlayer ? distIosBundleVersion : distAndBundleVersion;
    		} else {
    			return devBundleVersion;
    		}
    	}
    }
    /// <summary>
    /// Uses the same selection as BundleVersion, returning distIosClientVersion,
    /// distAndClientVersion or devClientVersion.
    /// </summary>
    public int ClientVersion {
    	get {
    		if(WWWManager.Instance.environment == WWWManager.ServerEnvironment.Distribution) {
    			return Application.platform == RuntimePlatform.IPhonePlayer ? distIosClientVersion : distAndClientVersion;
    		} else {
    			return devClientVersion;
    		}
    	}
    }
	
	
	/// <summary>
	/// Lookup order is a root object named ManagerCollection in the scene, then the
	/// ManagerCollection prefab from Resources, then a new empty object. The BuildManager already
	/// on it is reused or one is added, and it stays cached until OnApplicationQuit clears it.
	/// </summary>
	public static BuildManager Instance {
		get {
			if(instance == null) {
				GameObject gO = GameObject.Find("/ManagerCollection");
				if(gO == null) {
					Object obj = Resources.Load("ManagerCollection");
					if(obj) {
						gO = Instantiate(obj) as GameObject;
					}
					// プレハブからのインスタンスが生成できないときは、コードで生成する
					if(gO == null) {
						gO = new GameObject("ManagerCollection");
					}
				}
				if(gO) {
					if(gO.GetComponent<BuildManager>()) {
						instance = gO.GetComponent<BuildManager>();
					} else {
						instance = gO.AddComponent<BuildManager>();
					}
				}
			}
			return instance;
		}
	}
	
	public void OnApplicationQuit() {
		// With the static reference cleared, a later Instance call searches again instead of
		// returning the old component.
		instance = null;
	}
}
