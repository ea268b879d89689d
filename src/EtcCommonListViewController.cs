/*
 * Shows a menu screen made of a header and a simple list, both filled from item descriptions and a
 * title that the caller passes in. Setup must run before the first Initialize, which builds the
 * header and list once and then shows both on every call. The show-animation completion is
 * reported when the list's animation ends, and Finish hides both parts the same way. Taps passed
 * to RecievedMessage call the tapped item's OnTouch unless an animation is running.
 */
using UnityEngine;

public class EtcCommonListViewController : UIViewController 
{
	private const string TAG = "EtcCommonListViewController";
	
	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;
	
	//リストメニュー
	public GameObject simpleMenuObj;
	private SimpleMenuController simpleMenu;
	
	private bool isInitialized;

	private MenuItemDescription[] menuInfo;

	/// <summary>
	/// Default header title, kept when Setup receives a null or empty title.
	/// </summary>
	private string headerTitle = "meu_f_usj";
	
	protected override void Awake()
	{
		base.Awake ();
		simpleMenu = simpleMenuObj.GetComponent<SimpleMenuController>();
	}
	
	/// <summary>
	/// Only stores values; Init reads them once on the first Initialize, so a later Setup call does
	/// not rebuild an already built screen.
	/// </summary>
	public void Setup(MenuItemDescription[] _menuInfo, string _headerTitle)
	{
		menuInfo = _menuInfo;
		if (!string.IsNullOrEmpty(_headerTitle))
		{
			headerTitle = _headerTitle;
		}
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
		headerView.SetTilte(headerTitle);
		
		headerView.SetOffset(-50, 290);
	}
	
	private void CreateItems()
	{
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
		// FinishShowAnimation is tied to the list animation only, not to the header's.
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

	public void RecievedMessage(GameObject obj)
	{
		if(IsAnimation())
		{
			return;
		}

		MenuItemController cell = obj.GetComponent<MenuItemController>();
		cell.OnTouch();
	}

}
