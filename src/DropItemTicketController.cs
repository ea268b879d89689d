/*
 * A ticket reward that opens a treasure box in the same way as the coin drop. On the box's
 * "item_in" tag it adds ANum to the shown ticket total and plays the ticket's in and idle
 * animations. 1.2 s later, Closed plays out animations on both the ticket and the box, and each of
 * them ends in ClosedCallBack. countingSemaphore, reset to 2 on every enable, makes only the
 * second of those callbacks call Finish.
 */
using UnityEngine;

public class DropItemTicketController : DropItemController , IAnimationReceiver {
	
	public GameObject TBoxPrefab;
	private GameObject TBox;
	private AnimationController tBoxAnim;
	
	public GameObject TicketPrefab;
	private GameObject Ticket;
	private AnimationController ticketAnim;
	
	private int countingSemaphore;
	public AudioClip openSE; 
	public AudioClip appearSE; 

	void Awake() {
		TBox = Instantiate( TBoxPrefab ) as GameObject;
		TBox.transform.parent = gameObject.transform;
		TBox.transform.localPosition = Vector3.zero;
		
		//チケットもプレ作っとく
		Ticket = Instantiate( TicketPrefab ) as GameObject;
		Ticket.transform.parent = gameObject.transform;
		Ticket.transform.localPosition = new Vector3(0.0f,0.0f,-1.0f );

		tBoxAnim = TBox.GetComponent<AnimationController>();
		ticketAnim = Ticket.GetComponent<AnimationController>();
		
		TBox.SetActive( false );
		Ticket.SetActive( false );
	}

	void OnEnable () {
		// Two, one for each of the out animations started in Closed.
		countingSemaphore = 2;
		Ticket.SetActive( false );
		tBoxAnim.AttachReceiver( this );
	}

	void Start () {
	
	}

	void Update () {
	
	}

	public override void In() {
		tBoxAnim.Play( "tbox_in", null );
		tBoxAnim.PushAnim( "tbox_idle" );
	}
	
	public override void Out( DropItemController.DropItemHandler m, Vector3 ePos ) {
		base.Out(m, ePos);
		SoundManager.Instance.PlayOneShot( openSE );
		tBoxAnim.Play( "tbox_open", null);
	}
	
	public void ReceiveMessage( AnimationController subject, string tag ) {
		if ( tag == "item_in" ) {
			SoundManager.Instance.PlayOneShot( appearSE );
			GamePlayManager.Instance.AddShowTotalTicket( ANum );
			ticketAnim.Play( "Ticket_s01_in", null );
			ticketAnim.PushAnim( "Ticket_s01_idle" );
			
			
			Invoke( "Closed", 1.2f );
		}
	}
	
	void Closed() {
		ticketAnim.PlayToDisable( "Ticket_s01_out", ClosedCallBack );
		tBoxAnim.PlayToDisable( "tbox_out", ClosedCallBack);
	}
	
	void ClosedCallBack() {
		// The first callback takes the count from 2 to 1 and returns; the second takes it to 0 and
		// calls Finish.
		if ( --countingSemaphore > 0 ) return;
		Finish(1.0f);
	}
}
