/*
 * Options sub-panel of the game menu that slides in and out and saves the options every time it
 * closes. Show keeps the caller's handler, and Hide hands the chosen index back to it after the
 * slide-out finishes. Both calls are ignored while a slide is running or when the panel is already
 * in the requested state.
 */
using UnityEngine;

public class GameMenuOptionViewController : GameMenuView
{
	private OptionController option;

	private UISlideAnimController slideAnim;

	private GameMenuViewController.GameMenuViewHandler hideCallBack;

	private void Awake()
	{
		option = gameObject.GetComponentInChildren<OptionController>();
	}

	private void Start()
	{
		slideAnim = gameObject.GetComponent<UISlideAnimController>();
		// Starts hidden and unanimated, so the first Show slides it in from off-screen.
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
		
		option.Save();
		
		slideAnim.Hide(true, ()=>{
			showing = false;
			if(hideCallBack != null)
			{
				hideCallBack(index);
				// The handler is used once per Show and then dropped.
				hideCallBack = null;
			}
		});
	}
}
