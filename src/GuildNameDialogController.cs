/*
 * A text-input dialog: it fills its title, explanation and button labels, then watches each text
 * the input field submits and enables the yes button only while that text passes a check. The last
 * submitted text is kept in inputText. When a button message arrives, a handler is hooked onto
 * HidEvent, so the cancel or submit callback runs once the dialog has hidden, and submit receives
 * that kept text.
 */
using UnityEngine;
using System;

public class GuildNameDialogController : UIDialogViewController {
	#region DEBUG
	private const string TAG = "GuildNameDialogController";
	#endregion

	public GameObject titleLabelObj;
	private UIShadowTextController titleLabel;
	public GameObject explainLabelObj;
	private tk2dTextMesh explainLabel;
	public GameObject yesLabelObj;
	private tk2dTextMesh yesLabel;
    public GameObject yesButtonObj;
    private tk2dUIButton yesButton;
	public GameObject noLabelObj;
	private tk2dTextMesh noLabel;
	public GameObject inputLabelObj;
	private UITextLabel inputLabel;
    /// <summary>
    /// Callbacks and validator stored by SetupInput; SetupGuildName leaves them unset, which is why
    /// ReceivedMessage null-checks the callbacks.
    /// </summary>
    private Action<string> whenSubmit;
    private Action whenCanceled;
    private Func<string, bool> textChecker;
    /// <summary>
    /// Holds the most recent string from the input field's onSubmit, valid or not; it is what
    /// submit hands to whenSubmit.
    /// </summary>
    private string inputText = string.Empty;
    public string InputText
    {
        get
        {
            return this.inputText;
        }
    }

	void OnDisable()
	{
	}

	void OnEnable()
	{
	}

	void OnDestroy()
	{
	}

	/// <summary>
	/// Caches the components behind the inspector-assigned objects; every Setup method relies on
	/// these, so each object must be assigned.
	/// </summary>
	void Awake()
	{
		titleLabel = titleLabelObj.GetComponent<UIShadowTextController>();
		explainLabel = explainLabelObj.GetComponent<tk2dTextMesh>();
		yesLabel = yesLabelObj.GetComponent<tk2dTextMesh>();
        yesButton = yesButtonObj.GetComponent<tk2dUIButton>();
		noLabel = noLabelObj.GetComponent<tk2dTextMesh>();
		inputLabel = inputLabelObj.GetComponent<UITextLabel>();
	}

	protected override void Start() {
		base.Start();
	}

    /// <summary>
    /// Variant that validates with IsValidName and sets no callbacks, so pressing a button only
    /// runs the base handling.
    /// </summary>
    public void SetupGuildName(string title, string explain,
        string _yesLabel, string _noLabel, Camera viewCamera)
	{
		titleLabel.Text = title;

		explainLabel.text = explain;
		explainLabel.Commit();

		yesLabel.text = _yesLabel;
		yesLabel.Commit();
        // The yes button starts disabled and only a submitted text that passes the check enables
        // it.
        yesButton.Disable = true;

		noLabel.text = _noLabel;
		noLabel.Commit();

		inputLabel.viewCamera = viewCamera;
		inputLabel.onSubmit = (string str) => {
			inputText = str;
			if (IsValidName(str))
			{
				yesButton.Disable = false;
			}
			else
			{
				yesButton.Disable = true;
			}
		};
	}

    public void SetupInput(string title, string explain,
                                 string _yesLabel, string _noLabel,
                                 Camera viewCamera, Action<string> _whenSubmit, Action _whenCanceled, Func<string, bool> _textChecker = null)
    {
        titleLabel.Text = title;
        
        explainLabel.text = explain;
        explainLabel.Commit();
        
        yesLabel.text = _yesLabel;
        yesLabel.Commit();
        yesButton.Disable = true;
        
        noLabel.text = _noLabel;
        noLabel.Commit();
        
        inputLabel.viewCamera = viewCamera;
        // The lambda reads this.textChecker when it runs, not now, so it sees the checker assigned
        // at the end of this method.
        inputLabel.onSubmit = (string str) =>
        {
            inputText = str;
            if (this.textChecker == null)
            {
                yesButton.Disable = false;
            }
            else if (this.textChecker(str))
            {
                yesButton.Disable = false;
            }
            else
            {
                yesButton.Disable = true;
            }
        };

        this.whenSubmit = _whenSubmit;
        this.whenCanceled = _whenCanceled;
        // Default check rejects null and empty text, so submitting "" disables yes while "a"
        // enables it.
        if (_textChecker == null)
        {
            _textChecker = (string str) =>
            {
                return !string.IsNullOrEmpty(str);
            };
        }
        this.textChecker = _textChecker;
    }

    /// <summary>
    /// Index 0 schedules cancel and index 1 schedules submit on HidEvent before base handling. Each
    /// call adds another handler.
    /// </summary>
    public override void ReceivedMessage(int index)
    {
        if (index == 0)
        {
            this.HidEvent += (UIDialogViewController source) =>
            {
                if (this.whenCanceled != null)
                    this.whenCanceled();
            };
        }
        else if (index == 1)
        {
            this.HidEvent += (UIDialogViewController source) =>
            {
                if (this.whenSubmit != null)
                    this.whenSubmit(this.inputText);
            };
        }
        base.ReceivedMessage(index);
    }

	private bool IsValidName(string name)
	{
		return !string.IsNullOrEmpty(name);
	}
}
