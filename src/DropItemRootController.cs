/*
 * Creates dropped items under this object and queues them as they appear. GetDropItem empties the
 * queue and starts each item's Out 0.2 s after the one before, aimed at PawnCountObject's
 * position. Each item's finish counts a shared counter down, and when it reaches zero the caller's
 * handler runs 0.8 s later. With an empty queue the handler runs at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DropItemRootController : GameMainSubController {

	public delegate void DropItemRootHandler();

	private static readonly string TAG = "DropItemRootController";
	
	private int countingSemaphore;
	private DropItemRootController.DropItemRootHandler getDropItemCallBack;
	private Queue dropItems = new Queue();
	
	public GameObject PawnCountObject;
	public AudioClip DropSE;
	
	protected override void Start () {
		base.Start();
	}

	void Update () {
	}
	
	public void AddDropItem( GameUtility.DropItem itemId, Vector2 pos, int val ) {
		GameObject obj = GameFactory.Instance.CreateDropItem( itemId );
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = pos;
		DropItemController item = obj.GetComponent<DropItemController>();
		item.Build( val );
		item.In();
		SoundManager.Instance.PlayOneShot( DropSE );
		dropItems.Enqueue( item );
	}
	
	public void GetDropItem( DropItemRootController.DropItemRootHandler m ) {
		if ( dropItems.Count > 0 ) {
			getDropItemCallBack = m;
			countingSemaphore = 0;
			while( dropItems.Count > 0 ) {
				DropItemController item = dropItems.Dequeue() as DropItemController;
				// For three items the delays are 0, 0.2 and 0.4 s, and the loop leaves
				// countingSemaphore at 3, which the three callbacks count back down.
				StartCoroutine( GetDropItemExec( item, countingSemaphore * 0.2f ) );
				countingSemaphore++;
			}
		}
		else {
			m();
		}
	}
	
	IEnumerator GetDropItemExec( DropItemController item, float delayTime ) {
		yield return new WaitForSeconds( delayTime );
		// Without a PawnCountObject, items fly toward the world origin.
		Vector3 pos = PawnCountObject == null ? Vector3.zero : PawnCountObject.transform.position;
		item.Out( GetDropItemCallBack, pos);
	}
	
	void GetDropItemCallBack() {
		// The prefix decrement checks the count after this item, so only the last finishing item
		// schedules the handler.
		if ( --countingSemaphore <= 0 && getDropItemCallBack != null ) { 
			Invoke( "GetDropItemMessage", 0.8f );
		}
	}
	
	void GetDropItemMessage() {
		getDropItemCallBack();
	}
}
