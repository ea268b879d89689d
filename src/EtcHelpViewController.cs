/*
 * Shows the help screen: a header with a fixed title and a three-entry simple list whose labels
 * come from the titles array. The first Initialize builds both parts once; each Initialize then
 * shows them, and Finish hides them, with completion reported by the list animation.
 * RecievedMessage only returns early while an animation is running and takes no further action.
 */
using UnityEngine;

public class EtcHelpViewController : UIViewController 
{
	private const string TAG = "EtcHelpViewController";
	
	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;

	//リストメニュー
	public GameObject simpleMenuObj;
	private SimpleMenuController simpleMenu;
	
	private bool isInitialized;
	
	/// <summary>
	/// Needs at least three entries, because the list labels read indexes 0 to 2.
	/// </summary>
	public string [] titles;
	
	
	protected override void Awake()
	{
		base.Awake ();
		simpleMenu = simpleMenuObj.GetComponent<SimpleMenuController>();
	}
	
	
	private void Init()
	{
		CreateHeader();
		CreateItems();
	}
	
	private void CreateHeader()
	{
		GameObject clone = Instantiate(headerPrefab) as GameObject;
		clone.transform.parent = gameObject.transform;
		clone.transform.localPosition = Vector3.zero;
		
		headerView = clone.GetComponent<ContentsHeaderViewController>();
		
		headerView.Build(null);
		headerView.SetTilte("meh_f_hlp");
		
		headerView.SetOffset(-50, 290);
	}

	private void CreateItems()
	{
		MenuItemDescription [] menuInfo = new MenuItemDescription [3];
		
		// Each label is a lambda, so titles is read when the menu asks for the text rather than
		// here, and later changes to the array show up. The empty action makes the entry do
		// nothing when touched.
		menuInfo[0] = new MenuItemDescription(() => {return titles[0];}, () => {}, null);
		menuInfo[1] = new MenuItemDescription(() => {return titles[1];}, () => {}, null);
		menuInfo[2] = new MenuItemDescription(() => {return titles[2];}, () => {}, null);
		
		simpleMenu.Setup(menuInfo);
	}

	
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		if(!isInitialized)
		{
			Init();
			isInitialized = true;
		}

		
		headerView.Show(animated);
		simpleMenu.Show(animated, delegate() {
			FinishShowAnimation();
		});
	}
	
	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		if(headerView != null) headerView.Hide(animated);
		
		simpleMenu.Hide(animated, delegate() {
			FinishHideAnimation();
		});
		
	}
	
	public void RecievedMessage(int index)
	{
		if(IsAnimation())
		{
			return;
		}

	}
}
