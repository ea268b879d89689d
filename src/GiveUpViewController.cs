/*
 * Give-up confirmation sub-panel of the game menu, optionally with an item view placed under
 * itemViewRoot. It slides in and out like the other sub-panels. Hide passes its index to the
 * stored handler, and in GameMenuViewController an index of 0 returns to the menu while any other
 * index gives up.
 */
using UnityEngine;

public class GiveUpViewController : GameMenuView 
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

	private void Start() 
	{
		slideAnim = gameObject.GetComponent<UISlideAnimController>();
		// Starts hidden without animation, so Show can slide it in.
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
				// The handler fires once per Show.
				hideCallBack = null;
			}
		});
	}
}
