/*
 * Shows the options screen by sliding a fixed set of scene objects in and out under a header.
 * Start builds the header and places the slide objects in their hidden positions before
 * base.Start. Each Initialize then shows the header and slides the objects in from index 0,
 * reporting completion when the slide ends, and Finish reverses this.
 */
using UnityEngine;

public class EtcOptionViewController : UIViewController 
{
	private const string TAG = "EtcOptionViewController";
	
	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;

	/// <summary>
	/// Assigned in the inspector; these are the objects the slide animation moves.
	/// </summary>
	public GameObject [] slideObjs;

	private UISlideAnimController mSlideAnimController;

	protected override void Awake()
	{
		base.Awake();
		
		mSlideAnimController = GetComponent<UISlideAnimController>();
	}
	
	protected override void Start()
	{
		CreateHeader();

		mSlideAnimController.SetCell(slideObjs);
		// Puts the objects in their hidden positions before the first Initialize shows them.
		mSlideAnimController.Hide(0);
		base.Start();
	}
	
	private void CreateHeader()
	{
		GameObject clone = Instantiate(headerPrefab) as GameObject;
		clone.transform.parent = gameObject.transform;
		clone.transform.localPosition = Vector3.zero;
		
		headerView = clone.GetComponent<ContentsHeaderViewController>();
		
		headerView.Build (null);
		headerView.SetTilte("mep_f_opt");
		
		headerView.SetOffset(-50, 290);
	}
	
	
	/// <summary>
	/// There is no first-time guard here because the header and slides are built in Start.
	/// </summary>
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		
		
		headerView.Show(animated);
		mSlideAnimController.Show(0, animated, delegate() {
			FinishShowAnimation();
		});
	}
	
	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		if(headerView != null) headerView.Hide(animated);

		mSlideAnimController.Hide(0, animated, delegate() {
			FinishHideAnimation();
		});
		
	}
	
	public void RecievedMessage(int index)
	{
		// Only the animation check runs; a received index has no further effect.
		if(IsAnimation())
		{
			return;
		}

	}


}
