/*
 * Applies startup settings: forces the status bar, turns off multi-touch, applies saved sound, SE
 * and handedness settings, then starts Partytrack.
 */
using UnityEngine;

public class Initializer : MonoBehaviour {
	
	void Awake()
	{
		//ステータスバーを強制表示
		UIDeviceStatusBarHelper.ShowStatusBar();
	}
	
	void Start()
	{
		//マルチタッチをOFFに最初に設定しておく
		Input.multiTouchEnabled = false;
		
		//セーブの情報を読み込む
		SaveManager save = SaveManager.Instance;
		
		//サウンド
		SoundManager.Instance.MuteSound(!save.LoadSound());
		// Saved flags are negated before muting, so a true load leaves sound playing.
		SoundManager.Instance.MuteSE(!save.LoadSE());
		
		//左利きかどうか
		GameManager.Instance.isLeftHand = save.LoadLeftHand();

		//パーティートラックの初期化
		Partytrack.start( GameUtility.APP_ID, GameUtility.APP_KEY );
	}
}
