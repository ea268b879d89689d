/*
 * Shows a unit's message in a bubble that stretches open and closed vertically. Show activates the
 * object, sets the text and widens the background to fit. Hide starts the closing scale, and once
 * that ends it passes the object to GameFactory.Instance.DestroyUnitMsg. Update drives both
 * animations from one shared timer, and isShowed stops repeat calls from restarting them.
 */
using UnityEngine;

public class UnitMsgController : MonoBehaviour {
	public GameUtility.Size Size;
	
	private tk2dTextMesh msgText;
	private tk2dSlicedSprite sprite;
	private float animationTime = 0.2f;
	private bool isShowAnimation;
	private bool isHideAnimation;
	//スケールアニメーションのタイマー
	private float animationTimer;
	//現在表示中か
	private bool isShowed;
	
	void Awake(){
		msgText = gameObject.GetComponentInChildren<tk2dTextMesh>();
		sprite = gameObject.GetComponentInChildren<tk2dSlicedSprite>();
	}
	
	void Start () {
		// Starts collapsed so the first Show opens from zero height.
		gameObject.transform.localScale = new Vector3(1, 0, 1);
	}
	
	void Update () {
		float deltaTime = Time.deltaTime;
		ShowAnimation(deltaTime);
		HideAnimation(deltaTime);
	}
	
	//Show時のスケールアニメーション
	private void ShowAnimation(float deltaTime){
		if (!isShowAnimation){ return; }
		
		animationTimer += deltaTime;
		if (animationTimer < animationTime){
			// Height rises as the sine of 0–90°, e.g. halfway through 0.2 s it is about 0.71.
			float param = Mathf.Sin( 90.0f * animationTimer / animationTime * Mathf.PI/180);
			gameObject.transform.localScale = new Vector3(1, param, 1);
		} else {
			gameObject.transform.localScale = new Vector3(1, 1, 1);
			isShowAnimation = false;
		}
	}
	
	//Hide時のスケールアニメーション
	private void HideAnimation(float deltaTime){
		if (!isHideAnimation){ return; }
		
		animationTimer += deltaTime;
		if (animationTimer < animationTime){
			float param = Mathf.Sin( 90.0f * animationTimer / animationTime * Mathf.PI/180);
			gameObject.transform.localScale = new Vector3(1, Mathf.Lerp(1, 0, param), 1);
		} else {
			gameObject.transform.localScale = new Vector3(1, 0, 1);
			isHideAnimation = false;
			// Once fully collapsed, the object is handed to the factory for removal.
			GameFactory.Instance.DestroyUnitMsg(gameObject);
		}
	}
	
	//メッセージを表示させる
	public void Show(string msg){
		// Null or empty text is ignored and leaves the bubble unchanged.
		if (string.IsNullOrEmpty(msg)){ return; }
		
		//まだ表示していなかったら表示
		if (!isShowed){
			// If already shown, only the text is updated; after a Hide this cancels the closing
			// and reopens from zero height.
			gameObject.SetActive(true);
			animationTimer = 0;
			isShowAnimation = true;
			isHideAnimation = false;
			isShowed = true;
		}
		//メッセージをセット
		SetMessage(msg);
	}
	
	//メッセージをセットして、背景を整える
	private void SetMessage(string msg){
		msgText.text = msg;
		msgText.Commit();
		Vector2 dim = sprite.dimensions;
		// The background is text width plus 40, never under 260: text 300 wide gives 340, and text
		// 100 wide gives 260.
		float len = msgText.GetMeshDimensionsForString(msg).x + 40;
		float max = (len < 260f) ? 260f : len;
		sprite.dimensions = new Vector2(max, dim.y);
	}
	
	//メッセージを隠す
	public void Hide(){
		// Does nothing when not shown, so a repeated Hide does not restart the closing.
		if (!isShowed){ return; }
		
		isShowed = false;
		animationTimer = 0;
		isHideAnimation = true;
	}
}
