/*
 * Configures a one-button message dialog. Awake caches the text meshes for the explanation and the
 * button caption, and Setup writes both and moves the dialog's anchor to the given local position.
 */
using UnityEngine;

public class SimpleDialogController : UIDialogViewController
{
	#region Definition
	#endregion

	#region Properties
	#endregion

	#region Member Variables
	// 説明ラベル
	public GameObject	explainTextObj;
	private tk2dTextMesh	explainText;

	// ボタンラベル
	public GameObject	buttonLabelObj;
	private tk2dTextMesh	buttonLabel;

	// ダイアログの位置アンカー
	public GameObject	anchorObj;
	#endregion

	#region Functions
	private void Awake()
	{
		explainText = explainTextObj.GetComponent<tk2dTextMesh>();
		buttonLabel = buttonLabelObj.GetComponent<tk2dTextMesh>();
	}

	protected override void Start()
	{
		base.Start();
	}
	#endregion

	#region Methods
	/// <summary>
	/// The anchor move uses localPosition, so pos is an offset within the anchor's parent rather
	/// than a world position.
	/// </summary>
	public void Setup(string explain, string buttonLabel, Vector3 pos)
	{
		SetExplain(explain);
		SetButtonLabel(buttonLabel);
		anchorObj.transform.localPosition = pos;
	}

	/// <summary>
	/// Places the anchor at its parent's local origin.
	/// </summary>
	public void Setup(string explain, string buttonLabel)
	{
		Setup(explain, buttonLabel, Vector3.zero);
	}

	/// <summary>
	/// Commit pushes the changed string to the rendered tk2d mesh.
	/// </summary>
	public void SetExplain(string explain)
	{
		explainText.text = explain;
		explainText.Commit();
	}

	public void SetButtonLabel(string label)
	{
		buttonLabel.text = label;
		buttonLabel.Commit();
	}
	#endregion
}
