/*
 * Fills a two-button confirmation dialog with an explanation text and one unit's master data shown
 * in a unit cell. Awake caches the text mesh and the unit cell from their assigned objects, and
 * Setup depends on those cached references. Setup writes the text, looks the unit up by id through
 * MasterManager, activates the second button group and labels its two buttons.
 */
using UnityEngine;

public class SelectUnitDialogController : UIDialogViewController
{
	#region Definition

	#endregion

	#region Properties

	#endregion

	#region Member Variables

	// タイトルラベル
	private UIShadowTextController	titleLabel;

	// 説明ラベル
	public GameObject	explainLabelObj;
	private tk2dTextMesh	explainLabel;

	//ボタンオブジェクト
	public GameObject[]	ButtonObjects;

	//ユニット
	public GameObject		unitObj;
	private UnitCellController	unitCell;

	#endregion

	#region Functions
	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected virtual void Awake()
	{
		//説明ラベル
		explainLabel = explainLabelObj.GetComponent<tk2dTextMesh>();

		//ユニット
		unitCell = unitObj.GetComponent<UnitCellController>();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start()
	{
		base.Start();
	}
	#endregion

	#region Methods

	/// <summary>
	/// Returns before changing anything when the second entry of ButtonObjects is null, so the text
	/// and the unit keep their previous contents. Buttons[0] of the group gets buttonNo and
	/// Buttons[1] gets buttonYes, so the negative choice is in the first slot.
	/// </summary>
	public void Setup(string explain, int id, string buttonYes, string buttonNo)
	{

		//ボタンが無効ならなにもしない
		if(ButtonObjects[1] == null)
		{
			return;
		}

		//テキストの設定
		SetExplainText(explain);

		//ユニットの設定
		SetUnit(id);

	
		ButtonObjects[1].SetActive(true);
		DialogButtonController button2 = ButtonObjects[1].GetComponent<DialogButtonController>();

		CommonDialogButtonController button2_0 = button2.Buttons[0].GetComponent<CommonDialogButtonController>();
		button2_0.SetLabel(buttonNo);

		CommonDialogButtonController button2_1 = button2.Buttons[1].GetComponent<CommonDialogButtonController>();
		button2_1.SetLabel(buttonYes);
	}

	/// <summary>
	/// Sets the explain text.
	/// </summary>
	/// <param name="explain">Explain.</param>
	private void SetExplainText(string explain)
	{
		// Commit applies the new string to the rendered tk2d mesh.
		explainLabel.text = explain;
		explainLabel.Commit();
	}

	/// <summary>
	/// Sets the unit.
	/// </summary>
	/// <param name="id">Identifier.</param>
	private void SetUnit(int id)
	{
		// The unit cell is filled from the master record for this id, not from an owned-unit
		// model.
		UnitMasterModel model = MasterManager.Instance.GetUnit(id);
		unitCell.SetupMaster(model);
	}

	#endregion
}
