/*
 * A two-button text dialog whose title, explanation and button labels are UIShadowTextController
 * texts. SetupOk turns it into a single-button dialog.
 */
using UnityEngine;

public class MenuDialogController : UIDialogViewController {
	public GameObject titleTextObj;
	private UIShadowTextController titleText;
	public GameObject explainTextObj;
	private UIShadowTextController explainText;
	public GameObject yesLabelObj;
	private UIShadowTextController yesLabel;
	public GameObject noLabelObj;
	private UIShadowTextController noLabel;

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
	/// Caches the four text controllers. Every setter writes through them.
	/// </summary>
	void Awake()
	{
		titleText = titleTextObj.GetComponent<UIShadowTextController>();
		explainText = explainTextObj.GetComponent<UIShadowTextController>();
		yesLabel = yesLabelObj.GetComponent<UIShadowTextController>();
		noLabel = noLabelObj.GetComponent<UIShadowTextController>();
	}

	protected override void Start() {
		base.Start();
	}

	public void Setup(string title, string explain, string yesLabel, string noLabel)
	{
		SetTitle(title);
		SetExplain(explain);
		SetYesLabel(yesLabel);
		SetNoLabel(noLabel);
	}

	/// <summary>
	/// Moves the yes button's parent to the center and deactivates the no button's parent. Setup
	/// does not reactivate it.
	/// </summary>
	public void SetupOk(string title, string explain, string _yesLabel)
	{
		SetTitle(title);
		SetExplain(explain);
		SetYesLabel(_yesLabel);
		yesLabel.gameObject.transform.parent.localPosition = UnityEngine.Vector3.zero;
		noLabel.gameObject.transform.parent.gameObject.SetActive(false);
	}

	public void SetTitle(string title)
	{
		titleText.Text = title;
	}

	public void SetExplain(string explain)
	{
		explainText.Text = explain;
	}

	public void SetYesLabel(string label)
	{
		yesLabel.Text = label;
	}

	public void SetNoLabel(string label)
	{
		noLabel.Text = label;
	}
}
