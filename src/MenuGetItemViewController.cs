/*
 * Item sub-panel of the game menu, with an optional item view instantiated under itemViewRoot in
 * Awake. Show keeps the handler and slides the panel in. Hide, also reached through
 * ReceiveMessage, slides it out and then passes the index to the handler.
 */
using UnityEngine;

public class MenuGetItemViewController : GameMenuView 
{
	public GameObject itemViewPrefab;
	public GameObject itemViewRoot;

	private UISlideAnimController slideAnim;
	
	private GameMenuViewController.GameMenuViewHandler hideCallBack;
	
	private void Awake()
	{
		if(itemViewPrefab != null)
		{
			GameObject item = Object.Instantiate(itemViewPrefab) as GameObject;
			item.transform.parent = itemViewRoot.transform;
			item.transform.localPosition = Vector3.zero;
		}
	}
	
	private void Start () 
	{
		slideAnim = gameObject.GetComponent<UISlideAnimController>();
		// Begins hidden without animation.
		slideAnim.Hide(false, null);
	}

	public override void Show(GameMenuViewController.GameMenuViewHandler m)
	{
		if(slideAnim.Playing == true || showing == true)
		{
			return;
		}
		
		hideCallBack = m;
		
		slideAnim.Show(true, ()=>{
			showing = true;
		});
	}

	private void ReceiveMessage(int index)
	{
		Hide(index);
	}

	public override void Hide(int index)
	{
		if(slideAnim.Playing == true || showing == false)
		{
			return;
		}
		
		slideAnim.Hide(true, ()=>{
			showing = false;
			if(hideCallBack != null)
			{
				hideCallBack(index);
				hideCallBack = null;
			}
		});
	}
}
