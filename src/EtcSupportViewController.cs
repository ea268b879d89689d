/*
 * Shows a support screen that fetches a secret code from the server and displays it, and lets the
 * user copy the code or open the FAQ web view. Awake caches the label components, and the first
 * Initialize builds the header and texts. Every Initialize then shows the header and requests the
 * code behind a loading dialog. On success the code is stored and the slide cells animate in,
 * ending in FinishShowAnimation. On error a retry dialog either repeats the request or pops this
 * controller, and Finish hides the header and cells before FinishHideAnimation.
 */
using UnityEngine;

public class EtcSupportViewController : UIViewController {
	
	private const string TAG = "EtcSupportViewController";
	
	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;
	
	public GameObject titleLabelObj;
	private UIShadowTextController titleLable;
	
	public GameObject explainLabelObj;
	private tk2dTextMesh explainLable;
	
	public GameObject explainLabel2Obj;
	private tk2dTextMesh explainLable2;
	
	public GameObject secretCodeLabelObj;
	private tk2dTextMesh secretCodeLabel;
	
	public GameObject buttonLabelObj;
	private tk2dTextMesh buttonLable;

	public GameObject noticeLabelObj;
	public GameObject buttonObj;
	private UIShadowTextController noticeLabel;

	public GameObject[] slideObjs;
	private UISlideAnimController mSlideAnimController;
	
	/// <summary>
	/// Holds the code from the last successful request and stays null until a response arrives.
	/// </summary>
	private string secretCode;
	/// <summary>
	/// Guards Init so the header is instantiated only once, even though Initialize runs each time
	/// the screen is shown.
	/// </summary>
	private bool isInitialized;

	#region CreateParts
	
	protected override void Awake() {
		base.Awake();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		titleLable = titleLabelObj.GetComponent<UIShadowTextController>();
		explainLable = explainLabelObj.GetComponent<tk2dTextMesh>();
		explainLable2 = explainLabel2Obj.GetComponent<tk2dTextMesh>();
		secretCodeLabel = secretCodeLabelObj.GetComponent<tk2dTextMesh>();
		buttonObj.SetActive(false);
		noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();
	}
	
	private void Init() {
		CreateHeader();
		mSlideAnimController.SetCell(slideObjs);
		// The cells start hidden so that Show(0, ...) in the success callback can reveal them
		// after the code is filled in.
		mSlideAnimController.Hide(0);
		titleLable.Text = StringUtility.ETC_SUPPORT_SECRET_CODE_TITLE;
		
		explainLable.text = StringUtility.ETC_SUPPORT_SECRET_CODE_EXPLAIN;
		explainLable.Commit();
		
		explainLable2.text = StringUtility.ETC_SUPPORT_SECRET_CODE_EXPLAIN2;
		explainLable2.Commit();

		noticeLabel.Text = StringUtility.MEMO_NOTICE;
	}
	
	private void CreateHeader() {
		GameObject obj = Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		
		headerView = obj.GetComponent<ContentsHeaderViewController>();
		headerView.Build(null);
		headerView.SetTilte("meu_f_spt");
		headerView.SetOffset(-50f, 290f);
	}
	
	#endregion
	
	#region OverrideMethods

	protected override void Initialize(int arg, bool animated) {
		base.Initialize(arg, animated);
		if (!isInitialized) {
			Init();
			isInitialized = true;
		}
		headerView.Show(animated);
		
		// Declared as null first so the lambda can call itself: the retry dialog runs
		// attempt(true), which passes the retry flag on to RequestGetSecretCode.
		System.Action<bool> attempt = null;
		attempt = (bool retry) => {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
			MenuManager.Instance.RequestGetSecretCode((SecretCodeResultModel res) => {
				secretCode = res.sCode;
				// The label is set before the loading dialog hides, so the cells slide in with the
				// code already shown.
				secretCodeLabel.text = secretCode;
				secretCodeLabel.Commit();
				DialogManager.Instance.Hide(() => {
					mSlideAnimController.Show(0, animated, () => {
						FinishShowAnimation();
					});
				});
			}, (WWW_ERROR_CODE errorCode) => {
				DialogManager.Instance.Hide(() => {
					DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode,
					() => {
						attempt(true);
					},
					() => {
						// When the user gives up, the show sequence is still finished before the
						// controller is popped.
						FinishShowAnimation();
						navigation.PopViewController(true);
					}, true);
				});
			}, retry);
		};
		attempt(false);
	}
	
	protected override void Finish(bool animated) {
		base.Finish(animated);
		
		// headerView is only created in Init, so it is null if Finish runs before the first
		// Initialize.
		if (headerView != null) {
			headerView.Hide(animated);
		}
		
		mSlideAnimController.Hide(0, animated, () => {
			FinishHideAnimation();
		});
	}
	
	#endregion
	
	public void ReceivedMessage(int index) {
		// Taps are ignored while IsAnimation reports true.
		if (IsAnimation()) { 
			return;
		}
		
		DialogManager.Instance.ShowWebView(GameUtility.URL_FAQ);
	}
	
	public void CopyMessage(int index) {
		if (IsAnimation()) { 
			return;
		}
		// Nothing is copied until a code has been received.
		if (string.IsNullOrEmpty(secretCode)) { 
			return;
		}
		GameUtility.CopyToClipBoard(secretCode);
	}
	
}
