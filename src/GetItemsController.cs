/*
 * HUD counters for coins, pawns, tickets and slates collected in the dungeon. The totals are
 * polled from GamePlayManager every frame. Start seeds the fields directly, so nothing animates at
 * first. After that, the setters update the text only when a value changes and queue a small
 * effect: a vertical stretch per pawn gained, a hop per ticket gained, and a spin for any slate
 * change. In battle the object deactivates itself. Update also moves the anchor when the left-hand
 * setting changes.
 */
using UnityEngine;

public class GetItemsController : MonoBehaviour
{
	// Coin
	public GameObject coinObj;
	private UINumberTextController coinText;
	private tk2dCustomSprite coinSprite;
	private int coin;

	// Pawn
	public GameObject pawnObj;
	private tk2dTextMesh pawnText;
	private tk2dCustomSprite pawnSprite;
	private int pawn;
	/// <summary>
	/// Pending pawn stretches, one per unit gained. Update starts them one at a time.
	/// </summary>
	private int pawnAnimCnt;

	// Ticket
	public GameObject ticketObj;
	private tk2dTextMesh ticketText;
	private tk2dCustomSprite ticketSprite;
	private int ticket;
	private int ticketAnimCnt;

	// Slate
	public GameObject slateObj;
	private UINumberTextController slateText;
	private tk2dCustomSprite slateSprite;
	private int slate;

	// アンカー
	public GameObject Anchor;

	// 左手モード
	private bool isLeftHand = false;

	// Pawnのアニメーション用
	private bool isPawnAnimation;
	private float pawnAnimationTimer;
	private readonly float pawnAnimationTime = 0.2f;

	// Ticketのアニメーション用
	private bool isTicketAnimation;
	private float ticketAnimationTimer;
	private readonly float ticketAnimationTime = 0.2f;

	// Slateのアニメーション用
	private bool isSlateAnimation;
	private float slateAnimationTimer;
	private readonly float slateAnimationTime = 0.6f;

	// Coin値末端手続き(用)
	private int Coin
	{
		// Coin and Slate pass true to SetVal here, while Start passes false.
		set
		{
			if(coin == value)
			{
				return;
			}
			
			coin = value;
			coinText.SetVal(coin, true);
		}
	}

	// Pawn値末端手続き(用)
	private int Pawn
	{
		set
		{
			if(pawn == value)
			{
				return;
			}

			// Going from 3 to 5 queues 2 stretches. A decrease lowers the count, and later gains
			// first make up for it.
			pawnAnimCnt += value - pawn;
			
			pawn = value;
			pawnText.text = pawn.ToString();
			pawnText.Commit();
		}
	}

	// Ticket値末端手続き(用)
	private int Ticket
	{
		set
		{
			if(ticket == value)
			{
				return;
			}
			
			ticketAnimCnt += value - ticket;
			
			ticket = value;
			ticketText.text = ticket.ToString();
			ticketText.Commit();
		}
	}

	// Slate値末端手続き(用)
	private int Slate
	{
		set
		{
			if(slate == value)
			{
				return;
			}
			
			// Any slate change restarts the single spin; changes are not queued.
			slateAnimationTimer = 0;
			isSlateAnimation = true;

			slate = value;
			slateText.SetVal(slate, true);
		}
	}
	
	void Awake()
	{
		coinText   = coinObj.GetComponentInChildren<UINumberTextController>();
		coinSprite = coinObj.GetComponentInChildren<tk2dCustomSprite>();
		pawnText   = pawnObj.GetComponentInChildren<tk2dTextMesh>();
		pawnSprite = pawnObj.GetComponentInChildren<tk2dCustomSprite>();
		ticketText   = ticketObj.GetComponentInChildren<tk2dTextMesh>();
		ticketSprite = ticketObj.GetComponentInChildren<tk2dCustomSprite>();
		slateText   = slateObj.GetComponentInChildren<UINumberTextController>();
		slateSprite = slateObj.GetComponentInChildren<tk2dCustomSprite>();
	}
	
	void Start () 
	{
		if(GamePlayManager.Instance.IsBattle == true)
		{
			// The object stays inactive for the battle, and Update also returns early in battle.
			gameObject.SetActive(false);
			return;
		}

		coin = GamePlayManager.Instance.ShowTotalCoin;
		coinText.SetVal(coin, false);

		pawn = GamePlayManager.Instance.ShowTotalPawn.Count;
		pawnText.text = pawn.ToString();
		pawnText.Commit();

		ticket = GamePlayManager.Instance.ShowTotalTicket;
		ticketText.text = ticket.ToString();
		ticketText.Commit();

		slate = GamePlayManager.Instance.ShowTotalSlate;
		slateText.SetVal(slate, false);
	}
	
	void Update () 
	{
		if(GamePlayManager.Instance.IsBattle == true)
			return;
		
		Coin   = GamePlayManager.Instance.ShowTotalCoin;
		Pawn   = GamePlayManager.Instance.ShowTotalPawn.Count;
		Ticket = GamePlayManager.Instance.ShowTotalTicket;
		Slate  = GamePlayManager.Instance.ShowTotalSlate;

		// Only a change in the setting moves the anchor: x is +40 in left-hand mode, 0 otherwise,
		// and y stays at −45.
		if(isLeftHand != GameManager.Instance.isLeftHand)
		{
			isLeftHand = GameManager.Instance.isLeftHand;
			if(isLeftHand == true){
			      Anchor.transform.localPosition = new Vector3(+40f, -45f, 0f);
			}
			else {
				Anchor.transform.localPosition = new Vector3( 0f, -45f, 0f);
			}
		}

		// Pawnのアニメーション
		if(isPawnAnimation == false
		   && pawnAnimCnt > 0)
		{
			pawnAnimCnt -= 1;
			pawnAnimationTimer = 0;
			isPawnAnimation = true;
		}

		// Ticketのアニメーション
		if(isTicketAnimation == false
		   && ticketAnimCnt > 0)
		{
			ticketAnimCnt -= 1;
			ticketAnimationTimer = 0;
			isTicketAnimation = true;
		}

		float deltaTime = Time.deltaTime;
		PawnAnimation(deltaTime);
		TicketAnimation(deltaTime);
		SlateAnimation(deltaTime);
	}

	private void PawnAnimation(float deltaTime)
	{
		if(isPawnAnimation == false)
		{
			return;
		}
		pawnAnimationTimer += deltaTime;
		
		if(pawnAnimationTimer < pawnAnimationTime)
		{
			// sin(180°·t/T) rises from 0 to 1 and back to 0, so the sprite stretches to 1.4×
			// height at t = 0.1 s and returns to 1.
			float s = Mathf.Sin(180 * pawnAnimationTimer / pawnAnimationTime * Mathf.Deg2Rad);
			float scaleY = Mathf.Lerp(1f, 1.4f, s);
			pawnSprite.scale = new Vector3(1, scaleY, 1);
		}
		else
		{
			pawnSprite.scale = Vector3.one;
			pawnAnimationTimer = 0;
			isPawnAnimation = false;
		}
	}

	private void TicketAnimation(float deltaTime)
	{
		if(isTicketAnimation == false)
		{
			return;
		}
		
		ticketAnimationTimer += deltaTime;
		if(ticketAnimationTimer < ticketAnimationTime)
		{
			float s = Mathf.Sin(180 * ticketAnimationTimer / ticketAnimationTime * Mathf.Deg2Rad);
			// Same curve as the pawn stretch, but the sprite rises up to 14 units and drops back.
			float posY = Mathf.Lerp(0f, 14f, s);
			ticketSprite.gameObject.transform.localPosition = new Vector3(0, posY, 0);
		}
		else
		{
			ticketSprite.gameObject.transform.localPosition = Vector3.zero;
			ticketAnimationTimer = 0;
			isTicketAnimation = false;
		}
	}

	private void SlateAnimation(float deltaTime)
	{
		if(isSlateAnimation == false)
		{
			return;
		}

		slateAnimationTimer += deltaTime;
		if(slateAnimationTimer < slateAnimationTime)
		{
			// A linear turn from 0° to 720° about Y over 0.6 s, which is two full spins; at 0.3 s
			// it is at 360°.
			float s = Mathf.Lerp(0f, 720f, slateAnimationTimer / slateAnimationTime);
			slateSprite.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, s, 0));
		}
		else
		{
			slateSprite.gameObject.transform.localRotation = Quaternion.identity;
			slateAnimationTimer = 0;
			isSlateAnimation = false;
		}
	}
}
