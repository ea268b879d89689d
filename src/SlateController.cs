/*
 * Drives one slate pickup: SetUp resets state, picks a rank from the play manager's slate count
 * and creates the child effects, Show drops the slate in, and Get or Remove take it away. A player
 * pickup plays an out animation while Update lifts the anchor in two eased stages; the "effect_in"
 * message from the slate animation then starts the get effect, and LateUpdate hands the object
 * back to the factory once that effect has ended. Enemy pickups and animated removal destroy it
 * from the animation's completion callback instead.
 */
using UnityEngine;

public class SlateController: MonoBehaviour, IAnimationReceiver {

	public GameObject Anchor;
	public GameObject SlateAnchor;

	public GameObject slatePfb;
	AnimationController	slate;

	public GameObject msPfb;
	EffectController	ms;

	public GameObject rareSlateEffectPfb;
	EffectController	rareSlateEffect;

	public GameObject getShowEffectPfb;
	EffectController	getShowEffect;

	private bool isRemove;

	/// <summary>
	/// Rank selects the animation set through animName; for example, rank 2 with "idle" gives
	/// "tablet02_idle". Ranks above 1 also use the rare effect.
	/// </summary>
	int rank = 1;
	string animName {
		get {
			return string.Format("tablet{0:D2}_", rank);
		}
	}

	public AudioClip getSE;
	public AudioClip dropSE;

	readonly float getAnimTime01 = 0.3f;
	readonly float getAnimTime02 = 0.16f;

	private float animationTimer;
	private bool isPlayerGetAnim;
	private bool isEnemyGetAnim;
	/// <summary>
	/// False during the player rise, true during the settle that follows.
	/// </summary>
	private bool animCounter;

	protected Vector3 endPoint;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		float time = Time.deltaTime;

		PlayerGetAnimation( time );
		EnemyGetAnimation( time );
	}

	private void PlayerGetAnimation( float deltaTime ) {
		if ( !isPlayerGetAnim ) return;

		animationTimer += deltaTime;
		if( !animCounter ) {
			if( animationTimer < getAnimTime01 ) {
				float rad = Mathf.Sin ( 90f * animationTimer / getAnimTime01 * Mathf.Deg2Rad );
				float y = Mathf.Lerp ( 0f, 172f, rad );
				SlateAnchor.transform.localPosition = new Vector3 ( 0f, y, 0f );
			}
			else {
				SlateAnchor.transform.localPosition = new Vector3 ( 0f, 172f, 0f );
				animCounter = true;
				animationTimer = 0;
			}
		}
		else {
			if( animationTimer < getAnimTime02 ) {
				// Cosine runs from 1 to 0, so the anchor settles from 172 back to 142 over 0.16 s
				// after the 0.3 s rise.
				float rad = Mathf.Cos ( 90f * animationTimer / getAnimTime02 * Mathf.Deg2Rad );
				float y = Mathf.Lerp ( 142f, 172f, rad );
				SlateAnchor.transform.localPosition = new Vector3 ( 0f, y, 0f );
			}
			else {
                SlateAnchor.transform.localPosition = new Vector3(0f, 142f, 0f);
				animationTimer = 0;
				animCounter = false;
				isPlayerGetAnim = false;
			}
		}
	}

	private void EnemyGetAnimation( float deltaTime ) {
		if ( !isEnemyGetAnim ) return;
		
		animationTimer += deltaTime;
		// The enemy pickup is a single 0.3 s sine-eased rise to 132, sharing animationTimer with
		// the player animation.
		if( animationTimer < getAnimTime01 ) {
			float rad = Mathf.Sin ( 90f * animationTimer / getAnimTime01 * Mathf.Deg2Rad );
			float y = Mathf.Lerp ( 0f, 132f, rad );
            SlateAnchor.transform.localPosition = new Vector3(0f, y, 0f);
		}
		else {
            SlateAnchor.transform.localPosition = new Vector3(0f, 132f, 0f);
			animationTimer = 0;
			isEnemyGetAnim = false;
		}
	}

	void LateUpdate() {
		if ( isRemove ) {
			// Waits for the get effect to end before handing the object back, so the effect is not
			// cut off.
			if ( !getShowEffect.IsAlive ) {
				isRemove = false;
				GameFactory.Instance.DestroySlate ( gameObject );
			}
		}
	}

	public void SetUp(bool showed) {
		isRemove = false;
		animationTimer = 0f;
		isPlayerGetAnim = false;
		isEnemyGetAnim = false;
		animCounter = false;
        SlateAnchor.transform.localPosition = new Vector3(0f, 0f, 0f);

		// Counts below 5 give rank 1, 5 to 9 give rank 2, and 10 or more give rank 3.
		if ( GamePlayManager.Instance.SlateCnt < 5 ) {
			rank = 1;
		}
		else if ( GamePlayManager.Instance.SlateCnt < 10 ) {
			rank = 2;
		}
		else {
			rank = 3;
		}

		// Children are created only on the first SetUp; later calls reuse them.
		if ( slate == null ) {
			GameObject go = Instantiate ( slatePfb ) as GameObject;
			go.transform.parent = SlateAnchor.transform;
			go.transform.localPosition = Vector3.zero;
			slate = go.GetComponent<AnimationController>();
			slate.AttachReceiver(this);
		}
		slate.gameObject.SetActive(false);

		if ( ms == null ) {
			GameObject go = Instantiate ( msPfb ) as GameObject;
			go.transform.parent = Anchor.transform;
			go.transform.localPosition = new Vector3 ( 0, -18, 0 );
			ms = go.GetComponent<EffectController>();
		}

		if ( rareSlateEffect == null ) {
			GameObject go = Instantiate ( rareSlateEffectPfb ) as GameObject;
			go.transform.parent = SlateAnchor.transform;
			go.transform.localPosition = new Vector3 ( 0, 0, -10 );
			rareSlateEffect = go.GetComponent<EffectController>();
		}

		if ( getShowEffect == null ) {
			GameObject go = Instantiate ( getShowEffectPfb ) as GameObject;
			go.transform.parent = SlateAnchor.transform;
			go.transform.localPosition = new Vector3 ( 0, 0, -10 );
			getShowEffect = go.GetComponent<EffectController>();
		}

		// An already shown slate goes straight to its idle loop; otherwise only the ms effect
		// plays until Show is called.
		if ( showed ) {
			slate.Play ( animName + "idle" );
			if(rank > 1) rareSlateEffect.Play();
			ms.Stop();
		}
		else {
			ms.Play();
		}

		
	}

	public void Show() {
		slate.Play ( animName + "in" );
		if(rank > 1) rareSlateEffect.Play();
		SoundManager.Instance.PlayOneShot(dropSE);
		ms.Stop();
	}

	public void Get(GameUtility.UnitStand stand) {

		if ( stand == GameUtility.UnitStand.Player ) {
			slate.Play ( animName + "out1" );
			isPlayerGetAnim = true;
		}
		else {
			slate.Play ( animName + "out2", () => {
				if(rank > 1) rareSlateEffect.Stop();
				GameFactory.Instance.DestroySlate ( gameObject );
			});
			isEnemyGetAnim = true;
		}
	}

	public void Remove(bool animated) {
		if(rank > 1) rareSlateEffect.Stop();
		
		if (animated ) {
			slate.PlayToDisable( animName + "out", ()=>{
				GameFactory.Instance.DestroySlate ( gameObject );
			});
		}
		else {
			slate.Stop();
			GameFactory.Instance.DestroySlate ( gameObject );
		}
	}

	public void ReceiveMessage(AnimationController subject, string tag) {
		// Raised by the slate animation through the receiver attached in SetUp; it counts the
		// slate as shown, switches to the get effect and arms the removal in LateUpdate.
		if ( tag == "effect_in" ) {
			GamePlayManager.Instance.AddShowTotalSlate();
			if(rank > 1) rareSlateEffect.Stop();

			SoundManager.Instance.PlayOneShot(getSE);
			getShowEffect.Play();
			isRemove = true;
		}
	}
}
