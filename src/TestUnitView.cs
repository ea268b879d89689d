/*
 * Loads one unit model from a local asset bundle and plays its animation; Start runs as a
 * coroutine that waits for the WWW load before instantiating.
 */
using UnityEngine;
using System;
using System.Collections;

public class TestUnitView : MonoBehaviour {

    public int ShowUnitId = 1;

	// Use this for initialization
	IEnumerator Start ()
    {
        
        string platform = "pc";
		switch(Application.platform){
			case RuntimePlatform.IPhonePlayer:
				platform = "ios";
				break;
			case RuntimePlatform.Android:
				platform = "android";
				break;
		}

		// ShowUnitId 1 gives "u00001", used for both the bundle file name and the asset inside it.
		string name = String.Format("u{0:D5}", ShowUnitId);
        string url = string.Empty;

        url = GameUtility.LocalAssetBundlePath + "/" + name + GameUtility.AssetBundleExt;


        WWW www = new WWW( url );
        yield return www;
        AssetBundle asset = www.assetBundle;
        GameObject obj = Instantiate(asset.Load(name, typeof(GameObject))) as GameObject;
        obj.transform.parent = gameObject.transform;
        obj.transform.localPosition = new Vector3(0, 0, -10);
  
        Animation anim =obj.GetComponent<Animation>();
        anim.Play();
    }
	
	// Update is called once per frame
	void Update () {
	}
}
