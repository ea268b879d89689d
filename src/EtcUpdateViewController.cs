/*
 * Shows an update-info screen: a header plus a simple menu with one item, whose text is the first
 * entry of ETC_CONQUEST_INFOS. The first Initialize builds the header and the menu, and every
 * Initialize then shows both, calling FinishShowAnimation when the menu's animation ends. Finish
 * hides both and calls FinishHideAnimation after the menu has hidden.
 */
using UnityEngine;

public class EtcUpdateViewController : UIViewController {
	
	private const string TAG = "EtcUpdateViewController";
	
	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;
	
	public GameObject simpleMenuObj;
	private SimpleMenuController simpleMenu;
	
	private bool isInitialized;
	
	#region CreateParts
	
	protected override void Awake() {
		base.Awake();
		simpleMenu = simpleMenuObj.GetComponent<SimpleMenuController>();
	}
	
	private void Init() {
		CreateHeader();
		CreateItems();
	}
	
	private void CreateHeader() {
		GameObject obj = Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		
		headerView = obj.GetComponent<ContentsHeaderViewController>();
		headerView.Build(null);
		headerView.SetTilte("mea_f_upk");
		headerView.SetOffset(-50f, 290f);
	}
	
	
	private void CreateItems() {
		MenuItemDescription[] items = new MenuItemDescription[1];
		
		// The menu reads the item's text through this lambda, and the item's action is empty, so
		// selecting it has no effect.
		items[0] = new MenuItemDescription(() => {
			return StringUtility.ETC_CONQUEST_INFOS[0];
		}, () => {
		}, null);
		
		simpleMenu.Setup(items);
	}

	#endregion
	
	#region SequenceMethods
	
	protected override void Initialize(int arg, bool animated) {
		base.Initialize(arg, animated);
		if (!isInitialized) {
			Init();
			isInitialized = true;
		}
		headerView.Show(animated);
		// Completion of the show follows the menu's animation, not the header's.
		simpleMenu.Show(animated , () => {
			FinishShowAnimation();
		});
	}
	
	protected override void Finish(bool animated) {
		base.Finish(animated);
		
		// headerView exists only after Init, so the check covers Finish before the first
		// Initialize.
		if (headerView != null) {
			headerView.Hide(animated);
		}
		simpleMenu.Hide(animated, () => {
			FinishHideAnimation();
		});
	}
	#endregion
	
	public void RecievedMessage(int index) {
		if (IsAnimation()) { 
			return;
		}	
	}
}
