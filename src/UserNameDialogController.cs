/*
 * Lets the player enter a user name through a UITextLabel input field. Setup gives a yes/no
 * layout, and SetupRegist gives a single centred yes button with a second explanation line. Both
 * store the input camera and the submit callback, disable yes and open the input once the dialog
 * is shown. OnSubmit stores the entered text and enables yes only for a non-empty name.
 * ReceivedMessage passes that name to whenSubmit after the dialog hides when index is 1, and
 * closes the input for other indices.
 */
using UnityEngine;

public class UserNameDialogController : UIDialogViewController
{
	#region Definition
	private const string TAG = "UserNameDialogController";
	#endregion

	#region Properties
	#endregion

	#region Member Variables
	// タイトルラベル
	public GameObject	titleLabelObj;
	private UIShadowTextController	titleLabel;

	// 説明ラベル
	public GameObject	explainLabelObj;
	private tk2dTextMesh	explainLabel;

	// 説明ラベル2
	public GameObject	explainLabel2Obj;
	private tk2dTextMesh	explainLabel2;

	// はいラベル
	public GameObject	yesLabelObj;
	private tk2dTextMesh	yesLabel;

	// はいボタン
	public GameObject	yesButtonObj;
	private tk2dUIButton	yesButton;

	// いいえラベル
	public GameObject	noLabelObj;
	private tk2dTextMesh	noLabel;

	// いいえボタン
	public GameObject	noButtonObj;
	private tk2dUIButton	noButton;

	// インプットラベル
	public GameObject	inputLabelObj;
	private UITextLabel	inputLabel;

	/// <summary>
	/// Starts empty and changes only in OnSubmit.
	/// </summary>
	private string userName = string.Empty;

	public System.Action<string> whenSubmit;

	#endregion

	#region Functions
	private void OnDisable()
	{
	}

	private void OnEnable()
	{
	}

	private void OnDestroy()
	{
	}

	private void Awake()
	{
		titleLabel = titleLabelObj.GetComponent<UIShadowTextController>();
		explainLabel = explainLabelObj.GetComponent<tk2dTextMesh>();
		explainLabel2 = explainLabel2Obj.GetComponent<tk2dTextMesh>();
		yesLabel = yesLabelObj.GetComponent<tk2dTextMesh>();
		yesButton = yesButtonObj.GetComponent<tk2dUIButton>();
		noLabel = noLabelObj.GetComponent<tk2dTextMesh>();
		noButton = noButtonObj.GetComponent<tk2dUIButton>();
		inputLabel = inputLabelObj.GetComponent<UITextLabel>();
	}

	protected override void Start()
	{
		base.Start();
	}

	#endregion

	#region Methods
	public void Setup(string title, string explain, string yesLabel_, string noLabel_, Camera viewCamera, System.Action<string> _whenSubmit)
	{
		titleLabel.Text = title;
		explainLabel.text = explain;
		explainLabel.Commit();
		explainLabel2.text = string.Empty;
		explainLabel2.Commit();
		yesLabel.text = yesLabel_;
		yesLabel.Commit();
		noLabel.text = noLabel_;
		noLabel.Commit();
		inputLabel.viewCamera = viewCamera;
		whenSubmit = _whenSubmit;
		// Yes stays disabled until OnSubmit gets a non-empty text. onOpen disables it again each
		// time the input opens, so confirming needs a submit after the latest open.
		yesButton.Disable = true;

		this.ShowedEvent += delegate(UIDialogViewController source)
		{
			inputLabel.Open();
		};

		// Plain assignment replaces any onOpen handler set before, while ShowedEvent handlers
		// accumulate with each call.
		inputLabel.onOpen = delegate()
		{
			yesButton.Disable = true;
		};

	}

	public void SetupRegist(string title, string explain, string explain2, string yesLabel_, Camera viewCamera, System.Action<string> _whenSubmit)
	{
		titleLabel.Text = title;
		explainLabel.text = explain;
		explainLabel.Commit();
		explainLabel2.text = explain2;
		explainLabel2.Commit();
		yesLabel.text = yesLabel_;
		yesLabel.Commit();

		// The registration layout centres the yes button and hides the no button, so only the
		// confirm path remains.
		Vector3 pos = yesButtonObj.transform.localPosition;
		pos.x = 0;
		yesButtonObj.transform.localPosition = pos;
		noButtonObj.transform.gameObject.SetActive(false);


		inputLabel.viewCamera = viewCamera;
		whenSubmit = _whenSubmit;
		yesButton.Disable = true;

		this.ShowedEvent += delegate(UIDialogViewController source)
		{
			inputLabel.Open();
		};

		inputLabel.onOpen = delegate()
		{
			yesButton.Disable = true;
		};

	}

	public override void ReceivedMessage(int index)
	{
		if(index == 1)
		{
			// whenSubmit must be non-null here. It receives userName as it is when the dialog
			// hides.
			this.HidEvent += delegate(UIDialogViewController source)
			{
				whenSubmit(userName);
			};
		}
		else
		{
			// Indices other than 1 close the input before the base handling, while index 1 leaves
			// it to the hide.
			inputLabel.Close();
		}

		base.ReceivedMessage(index);
	}
	#endregion

	private string NgWordCheck(string text)
	{
		// Returns its input unchanged, so OnSubmit stores exactly the submitted text.
		return text;
	}

	/// <summary>
	/// テキストボックスメッセージを受け取る
	/// </summary>
	/// <param name="index"></param>
	private void TextBoxMessage(int index)
	{
	}

	private void OnSubmit(string text)
	{
		userName = NgWordCheck(text);
		inputLabel.Text = userName;

		// Example: submitting "" leaves yes disabled, and submitting any non-empty name enables
		// it.
		if(string.IsNullOrEmpty(userName))
		{
			yesButton.Disable = true;
		}
		else
		{
			yesButton.Disable = false;
		}
	}

}
