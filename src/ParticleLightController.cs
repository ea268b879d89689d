/*
 * Plays a short flash on a sprite: On resets it to small and transparent and starts a timer,
 * Update advances that timer each frame, and the object deactivates itself once the timer passes
 * onAnimaitonTime.
 */
using UnityEngine;

public class ParticleLightController : MonoBehaviour {
	
	private tk2dSprite sprite;
	
	private float animationTimer = 0.0f;
	private bool isOnAnimation = false;
	public float onAnimaitonTime = 0.3f;
	
	// Use this for initialization
	void Awake () {
		sprite = gameObject.GetComponent<tk2dSprite>();
	}
	void Start () {
	
	}
	// Update is called once per frame
	void Update () {
		
		float deltaTime = Time.deltaTime;
		//点灯アニメーション
		OnAnimation(deltaTime);
	}
	
	//点灯アニメーション
	private void OnAnimation(float deltaTime){
		//アニメーションなしなら何もしない
		if (!isOnAnimation) {
			return;
		}
		
		//0~0.3で0->1->0にアニメーション
		animationTimer += deltaTime;
		if (animationTimer < onAnimaitonTime) {
			// The sine of 0 to 180 degrees over the duration gives 0->1->0; with the default 0.3,
			// at 0.15 s t is 1, giving scale 1.2 and full opacity.
			float t = Mathf.Sin(180 * animationTimer / onAnimaitonTime * Mathf.Deg2Rad); //0->1->0
			float s = Mathf.Lerp(0f, 1f, t) + 0.2f;			//大きさ
			sprite.scale = Vector3.one * s;		//scale制御
			sprite.color = new Color(1f, 1f, 1f, t);//透明度制御
		}
		//アニメーションが終了したら非表示にする
		else {
			animationTimer = 0.0f;
			gameObject.SetActive(false);
		}
	}
	
	//点灯する
	public void On() {
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
		//scale=0.2,透明=0に
		sprite.scale = Vector3.one * 0.2f;		//scale制御
		sprite.color = new Color(1f, 1f, 1f, 0f);//透明度制御
		//点灯アニメーション開始
		animationTimer = 0.0f;
		isOnAnimation = true;
	}
}
