/*
 * Wraps one tab's page. The GameObject starts inactive, On activates it, and it is deactivated
 * only once the content UIViewController reports that hiding has finished. The enable flag makes a
 * second On call do nothing.
 */
using UnityEngine;

public class UITabViewController : MonoBehaviour {
	
	public int Index = 0;
	
	// Viewに表示するViewController
	public GameObject ContentsView;
	
	private UIViewController contentsViewController = null;
	public UIViewController ContentsViewController { get { return contentsViewController; } }

	private bool enable;
	public bool Enable {
		get {
			return enable;
		}
	}

	UIViewController.HideDelegate offFinish;


	void Awake () {
		if(ContentsView != null){
			contentsViewController = (UIViewController)ContentsView.GetComponent (typeof(UIViewController));
		}
		gameObject.SetActive(false);
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void On(int arg, bool animated, UIViewController.ShowDelegate m) {
		if(enable) return;
		
		enable = true;
		
		gameObject.SetActive(true);
		
		if(contentsViewController != null) {
			contentsViewController.Show(arg, animated, m);
		}
	}

	/// <summary>
	/// enable stays true until offCallBack runs, so a page that is still hiding still counts as
	/// active for GetActiveView.
	/// </summary>
	public void Off(bool animated, UIViewController.HideDelegate m) {
		if(!enable) return;
		
		offFinish = m;
		
		if(contentsViewController != null) {
			contentsViewController.Hide(animated, offCallBack);
		}
	}
	
	void offCallBack() {
		gameObject.SetActive(false);
		
		enable = false;
		if(offFinish != null) offFinish();
	}

}
