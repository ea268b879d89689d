/*
 * A dropped pawn: a child pawn is built with a rarity taken from Type. In lowers the item by 50
 * units and starts the pawn's entrance, and OutOK sets a flag 0.1 s after the entrance ends. Out
 * only marks the exit as requested, so Update starts the pawn's exit once both flags are set,
 * whichever came first. When the pawn's exit ends, the item flies along a curve to the end point
 * while shrinking. It then adds the pawn to the shown count and calls Finish with no delay.
 */
using UnityEngine;

public class DropItemPawnController : DropItemController {
	
	public GameObject PawnPrefab;
	
	private DropPawnController pawn;
	private bool isOutOk;
	private bool isStartOut;
	
	private float animationTimer;
	private float animationTime = 0.4f;
	private bool isOutAnimation;
	private Vector3 startMovePos;
	private Vector3 endMovePos;
	private Vector3 offMovePos;
	
	void Awake() {
		GameObject obj = Instantiate( PawnPrefab ) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		pawn = obj.GetComponent<DropPawnController>();
		obj.SetActive( false );
	}

	void OnEnable () {
		pawn.gameObject.SetActive( false );
	}

	void Start () {
	
	}

	void Update () {
		// Both flags are needed because Out can arrive before the entrance is done. Clearing them
		// makes the exit start exactly once.
		if ( isStartOut && isOutOk ) {
			pawn.Out(() => {
				StartMoveOutAnimation();
			} );
			isStartOut = false;
			isOutOk = false;

		}

		OutAnimation( Time.deltaTime );
	}

	private void OutAnimation( float deltaTime ) {
		if ( !isOutAnimation ) return;

		animationTimer += deltaTime;
		if ( animationTimer < animationTime ) {
			// Same ease-out as the other animations. Halfway, t ≈ 0.707, so the scale is 0.2 +
			// Lerp(0.8, 0, 0.707) ≈ 0.434, shrinking from 1.0 toward 0.2.
			float t = Mathf.Sin(90.0f *  animationTimer / animationTime * Mathf.Deg2Rad);
			Vector3 result = GameUtility.BSplineCurve( startMovePos, endMovePos, offMovePos, t);
			gameObject.transform.position = result;
			
			gameObject.transform.localScale = Vector3.one * ( 0.2f + Mathf.Lerp( 0.8f, 0.0f, t ) );
		}
		else {
			animationTimer = 0.0f;
			isOutAnimation = false;
			// The scale is reset to 1 so the next use of this object does not start small.
			gameObject.transform.localScale = Vector3.one;
			GamePlayManager.Instance.AddShowPawn( (int)Type - 2 );
			Finish( 0.0f );

		}
	}

	private GameUtility.RarityRank RarityRank {
		get {
			switch( Type ) {
			case GameUtility.DropItem.Pawn01:	return GameUtility.RarityRank.Gold;		//金
			case GameUtility.DropItem.Pawn02:	return GameUtility.RarityRank.Silver;	//銀
			case GameUtility.DropItem.Pawn03:	return GameUtility.RarityRank.Bronze;	//銅
			case GameUtility.DropItem.Pawn04:	return GameUtility.RarityRank.Normal;	//鉄
			}
			// Any Type other than Pawn01 to Pawn04 falls back to Normal, the same rank as Pawn04.
			return GameUtility.RarityRank.Normal;
		}
	}

	public override void In() {
		pawn.gameObject.SetActive( true );
		pawn.Build( RarityRank );
		isOutOk = false;
		isStartOut = false;
		isOutAnimation = false;
		
		Vector3 currentPos = gameObject.transform.position;
		// This lowered position is also where the exit flight starts, since StartMoveOutAnimation
		// reads the current position.
		gameObject.transform.position = new Vector3( currentPos.x, currentPos.y - 50.0f, currentPos.z );
		
		pawn.In( () => {
			Invoke( "OutOK", 0.1f );
		} );
	}
	
	void OutOK() {
		isOutOk = true;
	}

	public override void Out( DropItemController.DropItemHandler m, Vector3 ePos ) {
		base.Out(m, ePos);
		isStartOut = true;
	}

	private void StartMoveOutAnimation() {
		Vector3 currentPos = gameObject.transform.position;
		startMovePos = new Vector3( currentPos.x, currentPos.y, currentPos.z );
		endMovePos = new Vector3( endPoint.x, endPoint.y, currentPos.z );
		// The third point takes its x from the start and its y from the target. All three points
		// keep the item's current z, so the flight stays in its depth layer.
		offMovePos = new Vector3( currentPos.x, endPoint.y, currentPos.z );
		animationTimer = 0.0f;
		isOutAnimation = true;
	}
}
