/*
 * Draws a unit's HP gauge from three sliced sprites: one bar for the committed HP, one for the
 * shown HP that eases toward its target after a short delay, and one that flashes while HP is low.
 * Setup sets the values, bar colour and attribute icon. OnDamage and OnRecovery change HP and
 * start an animation that Update advances each frame. Damage shrinks the committed bar at once and
 * lets the shown bar trail down. Recovery raises the shown value first, eases the bar up to it,
 * and commits HP at the end.
 */
using UnityEngine;

public class UnitHpGaugeController : MonoBehaviour {
	public GameObject AttrObj;
	
	//ダメージ・回復アニメーション中フラグ
	private bool isDamageAnimation = false;
	private bool isRecoveryAnimation = false;
	//アニメーション時間経過カウンタ.
	private float animationTimer;
	/// <summary>
	/// Bar widths the running animation eases between, and its length in seconds, set by OnDamage
	/// or OnRecovery.
	/// </summary>
	private float startDimX;
	private float endDimX;
	private float animTime;
	/// <summary>
	/// Seconds a full-width change takes; smaller changes take proportionally less.
	/// </summary>
	public float animationTime = 0.3f;
	//ダメージ/回復アニメーション開始までの待ち時間
	private float animationDelayTime = 0.3f;
	/// <summary>
	/// Only values above zero hold an animation back.
	/// </summary>
	private float animationDelayTimer = -1;
	
	//HP少で点滅中か
	private bool isBlinkAnimation = false; 
	public float blinkAnimationSpeed = 6f;
	//HPが残りどれくらいになったら点滅させるか
	private static readonly float blinkRate = 0.3f;
	
	//自分のHPゲージのobj
	public GameObject hpBarObj;
	private tk2dSlicedSprite hpBar;
	
	//アニメーション中にhpの増減を表示するobj
	public GameObject showHpBarObj;
	private tk2dSlicedSprite showHpBar;
	
	//アニメーション中の影部分
	public GameObject blinkBarObj;
	private tk2dSlicedSprite blinkBar;
	
	/// <summary>
	/// Every tk2d sprite under this object, gathered in Awake for SetAlpha.
	/// </summary>
	private tk2dBaseSprite[] sprites;
	
	//hpBarの最大値
	private Vector2 defBarDim = Vector2.one;
	
	//最大HP. 直接アクセス禁止
	private int maxHp;
	private int MaxHp {
		get { return maxHp; }
		set {
			maxHp = value;
			if (maxHp < 0){
				maxHp = 0;
			} 
		}
	}
	
	//現在HP, 直接アクセス禁止
	private int hp;
	private int Hp {
		get { return hp; }
		set {
			hp = value;
			if(hp < 0){
				hp = 0;
			}
			if(hp > MaxHp){
				hp = MaxHp;
			}
			
			// Width scales with hp/MaxHp, e.g. full width 200 with hp 30 of 100 gives 60; the
			// blink bar takes the same width so its flash covers the remaining HP.
			Vector2 dim = new Vector2( (defBarDim.x * ((float)hp / MaxHp)), defBarDim.y);
			hpBar.dimensions = dim;
			blinkBar.dimensions = dim;
		}
	}
	
	//表示用HP. アニメーションの時のみ使われる
	private int showHp;
	private int ShowHp {
		get { return showHp; }
		set {
			showHp = value;
			if (showHp < 0){
				showHp = 0;
			} else if(showHp > MaxHp){
				showHp = MaxHp;
			}
			Vector2 dim = new Vector2( (defBarDim.x* ((float)showHp / MaxHp)), defBarDim.y);
			showHpBar.dimensions = dim;
		}
	}
	
	/// <summary>
	/// True while a damage or recovery animation is pending or running, delay included.
	/// </summary>
	public bool IsDoing {
		get { return isRecoveryAnimation || isDamageAnimation; }
	}
	
	//ユニットがセットアップされた時に実行
	public void Setup(int hp, int maxHp, GameUtility.Attr attr){
		// MaxHp goes first because the Hp and ShowHp setters clamp to it; Awake must already have
		// fetched the bars these setters resize.
		MaxHp = maxHp;
		Hp = hp;
		ShowHp = hp;
		
		//BarのカラーをAttrのカラーにセット
		hpBar.color = GameUtility.AttrColorTable[(int)attr];
		tk2dCustomSprite attrSpr = AttrObj.GetComponent<tk2dCustomSprite>();
		attrSpr.spriteId = attrSpr.GetSpriteIdByName(GameUtility.AttrFileName(attr));
		
		SetAlpha(1);
		// Forced so the blink bar is hidden even if no blink was running.
		OffBlink(true);
	}
	
	void Awake(){
		hpBar = hpBarObj.GetComponent<tk2dSlicedSprite>();
		blinkBar = blinkBarObj.GetComponent<tk2dSlicedSprite>();
		showHpBar = showHpBarObj.GetComponent<tk2dSlicedSprite>();
		// The hpBar's starting width is taken as the full-HP width for every later ratio.
		defBarDim = hpBar.dimensions;
		blinkBar.dimensions = defBarDim;
		showHpBar.dimensions = defBarDim;
		sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>();
	}
	
	void Start () {
	}
	
	void Update () {
		// Blinks while the blink bar is under 30% of full width; that bar follows Hp, and during
		// recovery the animated width.
		if ((blinkBar.dimensions.x / defBarDim.x) < blinkRate){
			OnBlink();
		} else {
			OffBlink(false);
		}
		BlinkAnimation();
		
		float deltaTime = Time.deltaTime;
		DamageAnimation(deltaTime);
		RecoveryAnimation(deltaTime);
	}
	
	//ダメージ時に実行
	//dmgにはダメージ量入れて
	public void OnDamage(int dmg, bool animated){
		//ダメージを受けた時に回復中だったら終了
		if (isRecoveryAnimation){
			//animationを早送り
			Hp = ShowHp;
			// Recovery's target was committed just above, so the damage below subtracts from the
			// recovered total.
			animationTimer = 0;
			animationDelayTimer = 0f;
			isRecoveryAnimation = false;
		}
		
		//HPを減らしとく
		Hp = Hp - dmg; 
		
		// Duration scales with the width lost: with animationTime 0.3, dropping from full to 40%
		// gives (1 − 0.4) × 0.3 = 0.18 s.
		if(animated){
			//赤っぽい色に変更する
			showHpBar.color = new Color(220.0f/255, 220.0f/255, 200.0f/255, 1);
			
			//アニメーションの開始点と終了点をセット
			startDimX = showHpBar.dimensions.x;
			endDimX = hpBar.dimensions.x;
			//アニメーションの時間を幅に応じて可変にしてみる
			animTime = ((startDimX - endDimX) / defBarDim.x) * animationTime; 
			
			//アニメーションのdelayTimerセット
			animationDelayTimer = animationDelayTime;
			//アニメーションのタイマー初期化
			animationTimer = 0;
			//ダメージアニメーション開始
			isDamageAnimation = true;
		} else {
			// Without animation the shown bar snaps to the new HP at once.
			ShowHp = Hp;
			animationDelayTimer = 0;
			isDamageAnimation = false;
		}
	}
	
	//回復時に実行
	//回復量を渡す
	public void OnRecovery(int val, bool animated){
		//回復量を受けた時にダメージアニメーション中だったら終了
		if (isDamageAnimation){
			// Hp already holds the damaged value, so the shown bar snaps down to it before the
			// recovery adds on top.
			ShowHp = Hp;
			animationTimer = 0;
			animationDelayTimer = 0f;
			isDamageAnimation = false;
		}
		
		//HPを増やしておく
		ShowHp = ShowHp + val; 
		
		// ShowHp now holds the clamped target; the bar eases from the committed hpBar width up to
		// it.
		if(animated){
			//緑っぽい色にする
			showHpBar.color = new Color(0f, 1f, 168.0f/255, 1);
			
			//アニメーションの開始点と終了点をセット
			startDimX = hpBar.dimensions.x;
			endDimX = showHpBar.dimensions.x;
			//アニメーションの時間を幅に応じて可変にしてみる
			animTime = ((endDimX - startDimX) / defBarDim.x) * animationTime; 
			
			//アニメーションのdelayTimerセット
			animationDelayTimer = animationDelayTime;
			//アニメーションのタイマー初期化
			animationTimer = 0;
			//回復アニメーション開始
			isRecoveryAnimation = true;
		} else {
			// Without animation the recovered value is committed straight away.
			Hp = ShowHp;
			animationDelayTimer = 0;
			isRecoveryAnimation = false;
		}
	}
	
	//HPが低い時に実行
	private void OnBlink(){
		isBlinkAnimation = true;
	}
	
	//HPが回復した時に実行
	private void OffBlink(bool forcibly){
		// Unforced calls return unless blinking, so Update does not rewrite the colour every
		// frame.
		if (!forcibly && !isBlinkAnimation){ return; }
		blinkBar.color = new Color(1, 1, 1, 0);
		isBlinkAnimation = false;
	}

	//HPバーを左に少しづつ減らしてみる
	private void DamageAnimation(float deltaTime){
		if (!isDamageAnimation){ return; }
		
		//アニメーションがディレイする時間
		if (animationDelayTimer > 0){
			animationDelayTimer -= deltaTime;
			return;
		}
		
		//アニメーション経過時間
		animationTimer += deltaTime;
		
		if (animationTimer < animTime){
			// A sine over 0–90° eases out: at half time param is sin 45° ≈ 0.71, and SmoothStep
			// then maps it between the start and end widths.
			float param = Mathf.Sin( 90.0f * animationTimer / animTime * Mathf.PI/180);

			showHpBar.dimensions = new Vector2(Mathf.SmoothStep(startDimX, endDimX, param) , defBarDim.y);	
		} else {	//アニメーションが終了したら終了
			// The shown bar is finally set from the committed value so both match exactly.
			ShowHp = Hp;
			animationTimer = 0;
			isDamageAnimation = false;
		}
	}

	//HPバーを右に少しづつ増やしてみる
	private void RecoveryAnimation(float deltaTime){
		if (!isRecoveryAnimation){ return; }
		//アニメーションがディレイする時間
		if (animationDelayTimer > 0){
			animationDelayTimer -= deltaTime;
			return;
		}
		
		//アニメーション経過時間
		animationTimer += deltaTime;
		
		if (animationTimer < animTime){
			float param = Mathf.Sin( 90.0f * animationTimer / animTime * Mathf.PI/180);
			Vector2 dim = new Vector2(Mathf.SmoothStep(startDimX, endDimX, param) , defBarDim.y);
			showHpBar.dimensions = dim;	
			// The blink bar grows with the shown bar so the low-HP check in Update sees the rising
			// width.
			blinkBar.dimensions = dim;
		} else {	//アニメーションが終了したら終了
			// Hp is committed only now, which also resizes hpBar and blinkBar.
			Hp = ShowHp;
			animationTimer = 0;
			isRecoveryAnimation = false;
		}
	}
	
	//点滅アニメーション
	private void BlinkAnimation(){
		if (!isBlinkAnimation){ return; }

		// Alpha follows |sin(time × speed)|; with speed 6 it cycles from opaque to clear about
		// every 0.52 s.
		blinkBar.color = new Color(1,1,1, Mathf.Abs( Mathf.Sin(Time.time * blinkAnimationSpeed) ) );
	}
	
	//透明度をセット
	public void SetAlpha(float alpha){
		// Only alpha changes; each sprite keeps its own colour.
		foreach(tk2dBaseSprite sprite in sprites){
			Color color = sprite.color;
			sprite.color = new Color(color.r, color.g, color.b, alpha);
		}
	}
}
