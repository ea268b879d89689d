/*
 * In-game pause menu shown by the overlay controller. Build registers the title labels and buttons
 * as cells of the slide animation, and Show fills the labels from GamePlayManager before sliding
 * them in. Opening a sub-panel (options, items, give-up) instantiates its prefab as Next, slides
 * this menu out and then shows the panel with HidNextView as its handler. HidNextView either
 * slides the menu back or starts the quit request. Complete receives the quit request's result,
 * and QuitCallBack leaves to the menu on success or offers a retry. Escape closes the menu through
 * the helper unless a dialog or a sub-panel is open.
 */
using UnityEngine;
using System.Collections.Generic;

using Game;
using static Constant;
using Game.Info;

/// <summary>
/// Game menu view.
/// </summary>
public class GameMenuViewController : MonoBehaviour, IGameOverlayView, WWWManagerDelegate
{
	// タイトル等オブジェクト
	public GameObject DungeonName;
	public GameObject FloorName;
	public GameObject AreaName;

	// ボタンオブジェクト(弾数,レベル,BP,SP)
	public GameObject[] Buttons;

	/// <summary>
	/// Sub-panel prefabs load from Resources as this folder plus the panel name.
	/// </summary>
	protected string prefabPath = "Prefabs/Game/Menu/";

	private UISlideAnimController slideAnim;

	// Next menu view
	private GameObject next;

	/// <summary>
	/// The setter parents a new sub-panel under this menu at its local origin. Assigning null only
	/// clears the reference, so the caller must destroy the object first.
	/// </summary>
	private GameObject Next
	{
		get { return next; }
		set { next = value; if(next != null) {
				next.transform.parent = gameObject.transform;
				next.transform.localPosition = Vector3.zero;
			}
		}
	}

	private IGameMain helper;

	public delegate void GameMenuViewHandler(int index);
	
	//
	// 再入によるAndroidの戻るキーチェック対策用
	//
	private bool isTouchAndroidReturnKey;
	private bool isAndroidReturnKeyLock;

	//
	// Retry用
	//
	private bool isRetry;
	
	private WWW_RESULT rCode;
	private WWW_ERROR_CODE errorCode;
	
	/// <summary>
	/// Needs slideAnim from Awake, and Show needs the cells set here. Cells go in this order:
	/// dungeon, floor and area names, then every non-null button. The menu then starts hidden
	/// without animation.
	/// </summary>
	public void Build(IGameMain helper)
	{
		this.helper = helper;

		List<GameObject> cells = new List<GameObject>();

		// Name
		if (DungeonName != null)
		{
			cells.Add (DungeonName);
		}
		if (FloorName != null)
		{
			cells.Add(FloorName);
		}
		if(AreaName != null)
		{
			cells.Add(AreaName);
		}

		foreach(GameObject button in Buttons)
		{
			if(button == null)
			{
				continue;
			}
			cells.Add(button);
		}
		slideAnim.SetCell(cells);
		slideAnim.Hide(0, false, null);
	}
	
	//----------------------------------------------------------
	// 
	// Unity interface
	// 
	//----------------------------------------------------------
	void Awake()
	{
		slideAnim = gameObject.GetComponent<UISlideAnimController>();
	}

	void Start()
	{
	}
	
	private void LockAndroidReturnKey(float unlockTime = 0.3f)
	{
		isAndroidReturnKeyLock = true;
		Invoke("UnLockAndroidReturnKey", unlockTime);
	}

	private void UnLockAndroidReturnKey()
	{
		isAndroidReturnKeyLock = false;
	}

	void Update()
	{
		// 選択モーダルビュー中は以下処理は実行しない
		if (DialogManager.Instance.IsShowDialog || Next != null)
		{
			return;
		}

		if(Input.GetKey(KeyCode.Escape))
		{
			if(isTouchAndroidReturnKey == false)
			{
				isTouchAndroidReturnKey = true;
				
				if(isAndroidReturnKeyLock == false)
				{
					Return(0);
					LockAndroidReturnKey();
				}
			}
		}
		else
		{
			isTouchAndroidReturnKey = false;
		}
	}
	
	//----------------------------------------------------------
	// 
	// Public
	// 
	//----------------------------------------------------------
	public void Show(GameOverlayViewController.OverlayViewHandler callback,
	                 bool animated)
	{
		// A Show that arrives during a slide is dropped, and its callback is never called.
		if(slideAnim.Playing == true)
		{
			return;
		}
		
		// ダンジョン名
		if(DungeonName != null)
		{
			tk2dTextMesh mesh = DungeonName.GetComponentInChildren<tk2dTextMesh>();
			mesh.text = GamePlayManager.Instance.DungeonModel.name;
			mesh.Commit();
		}

		// フロア名
		if(FloorName != null)
		{
			tk2dTextMesh mesh = FloorName.GetComponentInChildren<tk2dTextMesh>();
			// The floor name is framed by dashes on both sides.
			mesh.text = "ー " + GamePlayManager.Instance.FloorModel.name + " ー";
			mesh.Commit();
		}

		//　現在エリア名
		if(AreaName != null)
		{
			tk2dTextMesh mesh = AreaName.GetComponentInChildren<tk2dTextMesh>();
			// AreaIndex counts from zero, so it is shown plus one: index 2 of 5 areas reads "3/5".
			mesh.text = string.Format("エリア数{0}/{1}", (GamePlayManager.Instance.AreaIndex + 1).ToString(), GamePlayManager.Instance.AreaNum);
		}
		
		slideAnim.Show(0, animated, ()=>{
			if(callback != null)
			{
				callback();
			}
		});
	}
	
	/// <summary>
	/// Hides the menu.
	/// </summary>
	/// <param name='callback'>Callback.</param>
	public void Hide(GameOverlayViewController.OverlayViewHandler callback)
	{
		// As with Show, a Hide that arrives during a slide is dropped and its callback is not
		// called.
		if(slideAnim.Playing == true)
		{
			return;
		}
		
		slideAnim.Hide(0, true, ()=>{
			callback();
		});
	}
	
	//----------------------------------------------------------
	// 
	// Menu
	// 
	//----------------------------------------------------------
	private void ShowOptionView()
	{
		// The guard stops a second sub-panel from opening. The panel is shown only after this menu
		// has finished sliding out.
		if(slideAnim.Playing == true || Next != null)
		{
			return;
		}
		
		Object prefab = Resources.Load(prefabPath + "OptionView");
		Next = Object.Instantiate(prefab) as GameObject;
		
		slideAnim.Hide(0, true, ()=>{
			GameMenuView view = Next.GetComponent(typeof(GameMenuView)) as GameMenuView;
			view.Show(HidNextView);
		});
	}
	
	private void ShowGetItemView()
	{
		if(slideAnim.Playing == true || Next != null)
		{
			return;
		}

		Object prefab = Resources.Load(prefabPath + "GetItemView");
		Next = Object.Instantiate(prefab) as GameObject;

		slideAnim.Hide(0, true, () => {
			GameMenuView view = Next.GetComponent(typeof(GameMenuView)) as GameMenuView;
			view.Show(HidNextView);
		});
	}

	private void ShowGiveUpView()
	{
		if(slideAnim.Playing == true || Next != null)
		{
			return;
		}

		string path;
		// During a battle, a different give-up prefab is used.
		if(GamePlayManager.Instance.IsBattle == true)
		{
			path = prefabPath + "BattleGiveUpView";
		}
		else
		{
			path = prefabPath + "GiveUpView";
		}
		Object prefab = Resources.Load(path);
		Next = Object.Instantiate(prefab) as GameObject;

		slideAnim.Hide(0, true, () => {
			GameMenuView view = Next.GetComponent(typeof(GameMenuView)) as GameMenuView;
			view.Show(HidNextView);
		});
	}

	/// <summary>
	/// Index 0 means the sub-panel was cancelled, so the menu slides back in. Any other index is
	/// taken as confirming the give-up.
	/// </summary>
	private void HidNextView(int index)
	{
		Destroy (next);
		Next = null;
		if(index == 0)
		{
			slideAnim.Show(0, true, null);
		}
		else
		{
			GiveUp();
		}
	}
	
	// オーバーレイビューの遷移
	private void Return(int index)
	{
		// Returning during a slide is ignored. Otherwise the helper closes the menu.
		if(slideAnim.Playing == true)
		{
			return;
		}
		
		helper.CloseMenu();
	}
	
	// ダンジョン脱出
	private void GiveUp()
	{
		WWWQuitRequest();
	}
	
	/// <summary>
	/// Quits the request.
	/// </summary>
	private void WWWQuitRequest()
	{
		// The loading dialog opened here is hidden again in Complete. When isRetry has been set by
		// the retry dialog, the last request is resent through WWWManager. Otherwise a battle or a
		// normal quit request is sent, with this object as the delegate.
		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
		if(isRetry)
		{
			isRetry = false;
			WWWManager.Instance.Retry(this);
		}
		else
		{
			if(GamePlayManager.Instance.IsBattle == true)
			{
				GamePlayManager.Instance.BattleGiveUpRequest(this);
			}
			else
			{
				GamePlayManager.Instance.QuitRequest(this);
			}
		}
	}
	
	private void QuitCallBack()
	{
		// On failure, choosing retry sets isRetry and sends the request again after the dialog
		// closes. The other choice slides the menu back in, because it was slid out when the
		// sub-panel opened.
		if(rCode != WWW_RESULT.Success)
		{
			DialogManager.Instance.ShowRetryDialog(
				StringUtility.ERROR_COMMUNICATION_TITLE,
				StringUtility.COMMUNICATION_RETRY,
				errorCode,
				()=>{ isRetry = true;
					  DialogManager.Instance.Hide(()=>{
											WWWQuitRequest();
										  });
				}, ()=>{
					slideAnim.Show(0, true, null);
				}, false);
			return;
		}
		
		// Only a successful quit leaves to the menu.
		helper.GoToMenu();
	}
	
	//---------------------------------------------------
	//	WWWManagerDelegateメソッド
	//---------------------------------------------------
	public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		// The codes are stored in fields because QuitCallBack reads them later, once the loading
		// dialog has finished hiding.
		this.rCode = rCode;
		this.errorCode = errorCode;
		
		DialogManager.Instance.Hide(()=>{
			QuitCallBack();
		});
	}
}
