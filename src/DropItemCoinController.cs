/*
 * Shows a coin reward that comes out of a treasure box. The box is built from TBoxPrefab in Awake
 * and starts hidden. In plays its entrance and then its idle loop. Out opens the box. When the box
 * animation sends the "item_in" tag, ANum is added to the shown treasure coins, the coin effect
 * plays and timed Invoke calls run the rest in order: the number text rises at 0.4 s, and the box
 * plays its out animation at 1.6 s. Finishing that animation calls Finish, which hands control
 * back to the base class's callback and removal.
 */
using UnityEngine;

public class DropItemCoinController : DropItemController , IAnimationReceiver {
	
	private static readonly string TAG = "DropItemCoinController";
	public GameObject TBoxPrefab;
	private GameObject TBox;
	private AnimationController tBoxAnim;
	
	public GameObject CoinRoot;
	public GameObject CoinObj;
	private GameObject coin;
	
	public GameObject numTextObj;
	private tk2dTextMesh numText;
	
	public AudioClip openSE; 
	public AudioClip appearSE; 
	
	private bool isNumTextAnimation;
	private float numTextAnimationTimer; 
	private float numTextAnimationTime = 0.3f;
	
	void Awake() {
		TBox = Instantiate( TBoxPrefab ) as GameObject;
		TBox.transform.parent = gameObject.transform;
		TBox.transform.localPosition = Vector3.zero;
		tBoxAnim = TBox.GetComponent<AnimationController>();
		
		TBox.SetActive( false );
		
		coin = Instantiate( CoinObj ) as GameObject;
		coin.transform.parent = CoinRoot.transform;
		coin.transform.localPosition = Vector3.zero;
		
		numText = numTextObj.GetComponent<tk2dTextMesh>();
		numTextObj.SetActive( false );
	}

	void OnEnable () {
		// Registers this object so the box animation's tags reach ReceiveMessage; clearing the
		// flag keeps a text rise cut off by a disable from resuming on the next enable.
		tBoxAnim.AttachReceiver( this );
		isNumTextAnimation = false;
	}
	
	void OnDisable () {
		EffectController effect = coin.GetComponent<EffectController>();
		effect.Stop();
		numTextObj.SetActive( false );
	}

	void Start () {
	
	}

	void Update () {
		if ( !isNumTextAnimation ) return;
		numTextAnimationTimer += Time.deltaTime;
		if ( numTextAnimationTimer < numTextAnimationTime ) {
			// Ease-out curve, t = sin(90° × progress): at 0.15 s of 0.3 s, t = sin 45° ≈ 0.707, so
			// the text sits at about 21.2 of its 30-unit rise.
			float t = Mathf.Sin(90.0f * numTextAnimationTimer /numTextAnimationTime * Mathf.Deg2Rad);
			float result = Mathf.Lerp( 0, 30.0f, t );
			numTextObj.transform.localPosition = new Vector3( 0, result , 0.0f);
		}
		else {
			// The last frame can pass the end time, so the text snaps to exactly 30 and stays
			// shown 0.6 s more before CoinNumHide hides it.
			numTextObj.transform.localPosition = new Vector3( 0, 30.0f , 0.0f);
			numTextAnimationTimer = 0.0f;
			isNumTextAnimation = false;
			Invoke( "CoinNumHide", 0.6f );
		}
	}
	
	void CoinNumHide( ) {
		numTextObj.SetActive( false );
	}

	public override void In() {
		tBoxAnim.Play( "tbox_in", null );
		tBoxAnim.PushAnim( "tbox_idle" );
	}
	
	public override void Out( DropItemController.DropItemHandler m, Vector3 ePos ) {
		base.Out( m, ePos);
		SoundManager.Instance.PlayOneShot( openSE );
		tBoxAnim.Play( "tbox_open", null );
	}
	
	public void ReceiveMessage( AnimationController subject, string tag ) {
		if ( tag == "item_in" ) {
			SoundManager.Instance.PlayOneShot( appearSE );
			GamePlayManager.Instance.AddTreasureShowCoin( ANum );
			
			EffectController effect = coin.GetComponent<EffectController>();
			effect.Play();
			
			// Both steps are timed from this tag, so the box starts closing 1.2 s after the text
			// starts rising.
			Invoke( "StartTextAnimation", 0.4f );
			Invoke( "Closed", 1.6f );
		}
	}
	
	void Closed() {
		tBoxAnim.PlayToDisable( "tbox_out", ClosedCallBack );
	}
	
	void ClosedCallBack() {
		Finish( 1.0f );
	}
	
	void StartTextAnimation() {
		if ( !numTextObj.activeSelf ) {
			numTextObj.SetActive( true );
		}
		numTextObj.transform.localPosition = Vector3.zero;
		// The text shows GetTreasureCoin's value for ANum rather than ANum itself; Commit applies
		// the new text to the tk2d mesh.
		numText.text = GamePlayManager.Instance.GetTreasureCoin( ANum, false ).ToString();
		numText.Commit();
		
		isNumTextAnimation = true;
		numTextAnimationTimer = 0.0f;
	}
}
