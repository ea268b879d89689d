/*
 * Base class for dropped items. Build stores the amount read through ANum, In shows the item, and
 * Out stores the completion callback and the target position. Subclasses call Finish when their
 * exit ends, which fires the callback and then removes the object through the factory after
 * delayTime seconds.
 */
using UnityEngine;

public abstract class DropItemController : MonoBehaviour {

	public delegate void DropItemHandler();
	private DropItemController.DropItemHandler outCallBack;
	protected Vector3 endPoint;
	
	public GameUtility.DropItem Type;
	private int aNum;
	public int ANum{ get { return aNum; } }

	protected DropItemController() {
	}

	void Start () {
	
	}

	void Update () {
	
	}

	public void Build( int aNum ) {
		this.aNum = aNum;
	}
	
	public virtual void In() {
	}
	
	public virtual void Out( DropItemController.DropItemHandler m, Vector3 ePos ) {
		this.outCallBack = m;
		this.endPoint = ePos;
	}
	
	/// <summary>
	/// Clearing the callback after calling it stops a second Finish from firing it again, but each
	/// Finish call still schedules a removal.
	/// </summary>
	protected virtual void Finish( float delayTime = 1.0f ) {
		if ( outCallBack != null ) {
			outCallBack();
			outCallBack = null;
		}
		Invoke("Remove", delayTime );
	}
	
	void Remove() {
		GameFactory.Instance.DestroyDropItem( gameObject );
	}
}
