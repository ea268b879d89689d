/*
 * Animates a pawn sprite and its shadow. The in animation drops the pawn from 100 units above and
 * squashes and bounces it. The out animation lifts, narrows and fades it, then deactivates the
 * object. For Gold rarity an idle loop switches lights on at staggered times. In and Out set the
 * starting pose and flags, and Update advances whichever animation is flagged by the frame delta.
 * Each animation walks animState through one step method per entry in its time array, then resets
 * animState and animationTimer. Build stores the rarity, which selects the sprite and decides
 * whether the idle loop runs.
 */
using UnityEngine;

public class ResultPawnController : MonoBehaviour
{
	/// <summary>
	/// Signature for one animation step; InAnimation and OutAnimation index arrays of these by
	/// animState.
	/// </summary>
	private delegate void PawnAnimAction();

	public GameObject	pawnObj;
	private tk2dSprite	pawnSprite;

	public GameObject	shadowObj;
	private tk2dSprite	shadowSprite;

	public GameObject[]	lightObjs;
	private ParticleLightController[] lights;
	/// <summary>
	/// Delay in seconds into each idle cycle at which each light turns on; IdleAnimation reads
	/// lights and lightFlgs at the same five indices, so lightObjs is expected to hold at least
	/// five entries.
	/// </summary>
	private float[] startLightTime = new float[]{ 0, 0.16666667f, 0.36666667f, 0.16666667f, 0.43333337f };
	private bool[] lightFlgs = new bool[5];

	public AudioClip	dropSE;

	/// <summary>
	/// Seconds for each in step, indexed by animState: 0.2 for the drop, then 0.1 for each half of
	/// the bounce, about 0.4 seconds in all.
	/// </summary>
	private float[]	inAnimTime = new float[]{ 0.2f, 0.1f, 0.1f };
	/// <summary>
	/// Seconds for the lift step and the fade step of the out animation.
	/// </summary>
	private float[]	outAnimTime = new float[]{ 0.1f, 0.1f };
	/// <summary>
	/// Length in seconds of one idle light cycle.
	/// </summary>
	private float intervalTime = 0.8f;

	//コールバック関数
	private System.Action inEnd;		//再生終了時に呼ばれるコールバック関数
	private System.Action outEnd;		//再生終了時に呼ばれるコールバック関数

	//アニメ管理変数
	private bool	isInAnimation;		//アニメ再生中フラグ
	private bool	isOutAnimation;		//アニメ再生中フラグ
	private bool	isIdleAnimation;	//アニメ再生中フラグ
	private float	animationTimer;		//アニメカウント用タイマー
	private float	animationTime;		//アニメ時間
	/// <summary>
	/// Current step index, shared by the in and out animations; each resets it to 0 when it
	/// finishes or starts.
	/// </summary>
	private int		animState;			//アニメ状態
	private float	intervalTimer;		//少し待機カウント用タイマー

	private GameUtility.RarityRank rarityRank;	//文字レアリティ

	/// <summary>
	/// Rest position of the pawn; every step offsets from it along y.
	/// </summary>
	private Vector3 pawnDefPos = new Vector3( 0, 0, -0.2f );
	private Vector3 shadowDefPos = Vector3.zero;

	private bool onInAnim;

	//===============================================================
	// Life Cycle 
	//===============================================================
	private void OnDisable()
	{
		//強制的にアニメーションをストップ
		isInAnimation	= false;
		// Only the flags are cleared; animState and animationTimer keep their values until the
		// next In or Out resets them.
		isOutAnimation	= false;
		isIdleAnimation = false;
	}
	
	private void Awake()
	{
		//実体の取得
		pawnSprite = pawnObj.GetComponentInChildren<tk2dSprite>();

		shadowSprite = shadowObj.GetComponent<tk2dSprite>();

		// lights mirrors lightObjs by index, and an entry is null when its object has no
		// ParticleLightController, which IdleAnimation checks.
		lights = new ParticleLightController[lightObjs.Length];
		int cnt = 0;
		foreach( var lightObj in lightObjs ) {
			lights[cnt] = lightObj.GetComponent<ParticleLightController>();
			cnt++;
		}
	}

	private void Start()
	{	
	}
	
	private void Update()
	{
		// All three animations are called every frame, and each returns at once unless its flag is
		// set.
		float deltaTime = Time.deltaTime;

		//インアニメ
		InAnimation( deltaTime );

		//アウトアニメ
		OutAnimation( deltaTime );

		//アイドルアニメ
		IdleAnimation( deltaTime );
	}


	//--------------------------------
	// インアニメーション.
	//--------------------------------
	private void InAnimation( float deltaTime )
	{
		if( !isInAnimation )
			return;

		// The duration is read each frame because animState may have advanced during the previous
		// frame.
		animationTime = inAnimTime[animState];

		//タイム加算
		animationTimer += deltaTime;

		// The step table is rebuilt each frame; animState stays within 0 to 2 because InAnim02
		// resets it to 0.
		PawnAnimAction[] animAction = new PawnAnimAction[]	{
			new PawnAnimAction( InAnim00 ),
			new PawnAnimAction( InAnim01 ),
			new PawnAnimAction( InAnim02 ),
		};

		PawnAnimAction action = animAction[animState];
		if( action != null ) {
			action();
		}
	}

	private void InAnim00()
	{
		if( animationTimer < animationTime )
		{
			// Sine ease-out: angle climbs from 0 to 1 as the timer runs to animationTime. With 0.2
			// s and the timer at 0.1 s, sin 45° ≈ 0.71, giving offsetY ≈ 29 and scaleY ≈ 0.82.
			float angle = Mathf.Sin( 90 / animationTime * animationTimer * Mathf.Deg2Rad );
			float offsetY = Mathf.Lerp( 100, 0, angle );
			float scaleY = Mathf.Lerp( 1, 0.75f, angle );

			// Despite its name this value scales the shadow from 0.2 to full size, while both
			// sprites take angle itself as their alpha.
			float alpha = Mathf.Lerp( 0.2f, 1, angle );

			pawnSprite.color = new Color( 1, 1, 1, angle );
			pawnObj.transform.localScale = new Vector3( 1, scaleY, 1 );
			pawnObj.transform.localPosition = new Vector3( pawnDefPos.x, pawnDefPos.y + offsetY, pawnDefPos.z );

			shadowSprite.color = new Color( 1, 1, 1, angle );
			shadowSprite.scale = Vector3.one * alpha;
		}
		else
		{
			// Once the timer passes the duration, the end values are set exactly and the timer
			// restarts for the next step; leftover time is dropped.
			pawnSprite.color = Color.white;
			pawnObj.transform.localScale = new Vector3( 1, 0.75f, 1 );
			pawnObj.transform.localPosition = pawnDefPos;

			shadowSprite.color = Color.white;
			shadowSprite.scale = Vector3.one;

			//回転を戻す
			animationTimer = 0;
			//ステップを進める
			animState += 1;
		}
	}

	private void InAnim01()
	{
		if( animationTimer < animationTime )
		{
			// Same sine ease: the pawn rises 10 units and stretches to 1.2 in y while the shadow
			// shrinks to 0.8.
			float angle = Mathf.Sin( 90 / animationTime * animationTimer * Mathf.Deg2Rad );
			float offsetY = Mathf.Lerp( 0, 10, angle );
			float scaleY = Mathf.Lerp( 0.75f, 1.2f, angle );
			float scale = Mathf.Lerp( 1.0f, 0.8f, angle );

			pawnObj.transform.localScale = new Vector3( 1, scaleY, 1 );
			pawnObj.transform.localPosition = new Vector3( pawnDefPos.x, pawnDefPos.y + offsetY, pawnDefPos.z );

			shadowSprite.scale = Vector3.one * scale;
		}
		else
		{
			//回転を戻す
			animationTimer = 0;
			//ステップを進める
			animState += 1;
		}
	}

	private void InAnim02()
	{
		if( animationTimer < animationTime )
		{
			// This step uses 1 - cos, slow at first and fast at the end, for the fall back to
			// rest; halfway through, 1 - cos 45° ≈ 0.29.
			float angle = 90 / animationTime * animationTimer;
			float offsetY = Mathf.Lerp( 10, 0, 1 - Mathf.Cos( angle * Mathf.Deg2Rad ) );
			float scaleY = Mathf.Lerp( 1.2f, 1, 1 - Mathf.Cos( angle * Mathf.Deg2Rad ) );
			float scale = Mathf.Lerp( 0.8f, 1, 1 - Mathf.Cos( angle * Mathf.Deg2Rad ) );

			pawnObj.transform.localScale = new Vector3( 1, scaleY, 1 );
			pawnObj.transform.localPosition = new Vector3( pawnDefPos.x, pawnDefPos.y + offsetY, pawnDefPos.z );

			shadowSprite.scale = Vector3.one * scale;
		}
		else
		{
			// Scale returns fully to one here, unlike the 0.75 y scale held after the first step.
			pawnObj.transform.localScale = Vector3.one;
			pawnObj.transform.localPosition = pawnDefPos;

			shadowSprite.scale = Vector3.one;

			//タイム初期化
			animationTimer = 0;
			//ステップ初期化
			animState = 0;

			//フラグを下す
			isInAnimation = false;
			
			//なんらかの再生終了時に呼ばれる関数があればコールバック関数呼び出し
			if( inEnd != null ) {
				// The callback is cleared after use so it fires once per In call; afterwards only
				// Gold rarity starts the idle light loop.
				inEnd();
				inEnd = null;
			}

			//ゴールドレア以上なら拡大し始める
			if( rarityRank == GameUtility.RarityRank.Gold ) {
				//アイドルアニメを始める
				isIdleAnimation = true;
			}
		}
	}

	//--------------------------------
	// アウトアニメーション.
	//--------------------------------
	private void OutAnimation( float deltaTime )
	{
		if( !isOutAnimation )
			return;

		// Out shares animState and animationTimer with In, and Out has set both to 0 before this
		// runs.
		animationTime = outAnimTime[animState];

		//タイム加算
		animationTimer += deltaTime;

		PawnAnimAction[] animAction = new PawnAnimAction[]	{
			new PawnAnimAction( OutAnim00 ),
			new PawnAnimAction( OutAnim01 ),
		};
		
		PawnAnimAction action = animAction[animState];
		if( action != null ) {
			action();
		}
	}

	private void OutAnim00()
	{
		if( animationTimer < animationTime )
		{
			// Sine ease: the pawn rises 20 units and the shadow shrinks from 1 to 0.65.
			float angle = Mathf.Sin( 90 / animationTime * animationTimer * Mathf.Deg2Rad );
			float offsetY = Mathf.Lerp( 0, 20, angle );
			float alpha = Mathf.Lerp( 1.0f, 0.65f, angle );

			pawnObj.transform.localPosition = new Vector3( pawnDefPos.x, pawnDefPos.y + offsetY, pawnDefPos.z );

			shadowSprite.scale = Vector3.one * alpha;
		}
		else
		{
			//回転を戻す
			animationTimer = 0;
			//ステップを進める
			animState += 1;
		}
	}

	private void OutAnim01()
	{
		if( animationTimer < animationTime )
		{
			float angle = Mathf.Sin( 90 / animationTime * animationTimer * Mathf.Deg2Rad );
			// offsetX is the x scale, narrowing the pawn to zero width while both sprites fade;
			// halfway through 0.1 s, angle ≈ 0.71 gives x ≈ 0.29 and shadow scale ≈ 0.33.
			float offsetX = Mathf.Lerp( 1, 0, angle );
			float scale = Mathf.Lerp( 0.65f, 0.2f, angle );

			pawnObj.transform.localScale = new Vector3( offsetX, 1, 1 );

			pawnSprite.color = new Color( 1, 1, 1, 1 - angle );

			shadowSprite.color = new Color( 1, 1, 1, 1 - angle );
			shadowSprite.scale = Vector3.one * scale;
		}
		else
		{
			//回転を戻す
			animationTimer = 0;
			//ステップを初期化
			animState = 0;
			
			//フラグを下す
			isOutAnimation = false;
			
			//なんらかの再生終了時に呼ばれる関数があればコールバック関数呼び出し
			if( outEnd != null ) {
				// The callback runs before the object is deactivated, then is cleared so it fires
				// once.
				outEnd();
				outEnd = null;
			}

			// Deactivating triggers OnDisable, which clears all three animation flags.
			this.gameObject.SetActive( false );
		}
	}

	//--------------------------------
	// アイドルアニメーション.
	//--------------------------------
	private void IdleAnimation( float deltaTime )
	{
		if( !isIdleAnimation )
			return;

		//タイム加算
		intervalTimer += deltaTime;

		// Within each 0.8 s cycle every light whose delay has passed is switched on once, tracked
		// by lightFlgs; at 0.2 s lights 0, 1 and 3 are on.
		if( intervalTimer < intervalTime ) {
			for( int i = 0; i < startLightTime.Length; ++i ) {
				if( !lightFlgs[i] ) {
					if( intervalTimer > startLightTime[i] ){
						if( lights[i] != null )
							lights[i].On();
						lightFlgs[i] = true;
					}
				}
			}
		} else {
			// A new flag array re-arms every light for the next cycle, and the timer restarts at 0
			// with leftover time dropped.
			lightFlgs = new bool[5];
			intervalTimer = 0;
		}
	}


	//===============================================================
	// Public Method
	//===============================================================
	public void Build( GameUtility.RarityRank _rarityRank )
	{
		// Stores the rarity and hides the object until In activates it.
		rarityRank = _rarityRank;

		//いらないので止めておく
		this.gameObject.SetActive(false);
	}

	public void In( System.Action _inEnd )
	{
		// A call made while the in animation runs is ignored, including its callback.
		if( isInAnimation )
			return;

		if( !this.gameObject.activeSelf ) {
			this.gameObject.SetActive(true);
		}

		isIdleAnimation = false;

		inEnd = _inEnd;

		// The sprite name comes from the rarity's integer value, zero-padded: a value of 3 gives
		// pawn_l03.
		pawnSprite.spriteId = pawnSprite.GetSpriteIdByName( string.Format( "pawn_l{0:D2}", (int)rarityRank ) );

		// Starts invisible, 100 units up, with a small transparent shadow, matching the first
		// frame of InAnim00.
		pawnSprite.color = new Color( 1, 1, 1, 0 );
		pawnObj.transform.localPosition = new Vector3( pawnDefPos.x, pawnDefPos.y + 100, pawnDefPos.z );

		shadowSprite.color = new Color( 1, 1, 1, 0 );
		shadowSprite.scale = Vector3.one * 0.2f;

		// Lights are hidden at the start of each in animation and come back only through the idle
		// loop.
		foreach( var lightObj in lightObjs ) {
			lightObj.SetActive( false );
		}

		animState		= 0;
		animationTimer	= 0;
		isInAnimation	= true;
	}

	public void Out( System.Action _outEnd )
	{
		// A call made while the out animation runs is ignored.
		if( isOutAnimation )
			return;

		isIdleAnimation = false;

		outEnd	= _outEnd;

		foreach( var lightObj in lightObjs ) {
			lightObj.SetActive( false );
		}

		// The drop sound plays at once when Out starts, before any out step runs.
		SoundManager.Instance.PlayOneShot( dropSE );

		animState		= 0;
		animationTimer	= 0;
		isOutAnimation	= true;
	}
}
