/*
 * Asks for confirmation of a unit composition. Start writes the fixed texts, and Setup fills the
 * unit cells, hides unused cells and the rare notice, and shrinks the panel to the rows in use.
 * The layout assumes four units per row and three rows at most.
 */
using UnityEngine;

public class UnitCompositionDialogController : UIDialogViewController
{
	#region Definition
	#endregion

	#region Properties
	#endregion

	#region Member Variables
	// タイトルラベル
	public GameObject	titleLabelObj;

	// 説明1
	public GameObject	explainLabel1Obj;

	// レア排出有
	public GameObject	rareExistObj;

	// 説明2ラベル
	public GameObject	explainLabel2Obj;

	// 決定ボタン
	public GameObject	yesButtonObj;

	// 取消ボタン
	public GameObject	noButtonObj;

	// ユニット
	public GameObject[]	unitObjs;
	/// <summary>
	/// Holds the UnitCellController of each unit object, in the same order as unitObjs.
	/// </summary>
	private UnitCellController[]	units;

	// ベースパネル
	public GameObject			baseObj;
	private tk2dSlicedSprite	baseSprite;

	// ベースパネル2
	public GameObject			base2Obj;
	private tk2dSlicedSprite	base2Sprite;

	// 合成ユニット位置調整
	public GameObject[]	upperObjs;
	public GameObject[]	lowerObjs;

	// 伸長幅
	const float EXTEND_HEIGHT = 120f;
	
	// 本来の最大行数
	const int MAX_LINE = 3;
	#endregion

	#region Functions
	private void Awake()
	{
		// ユニット
		units = new UnitCellController[unitObjs.Length];
		for(int i=0; i<units.Length; i++)
		{
			units[i] = unitObjs[i].GetComponent<UnitCellController>();
		}

		// 枠のSprite
		baseSprite = baseObj.GetComponent<tk2dSlicedSprite>();
		base2Sprite = base2Obj.GetComponent<tk2dSlicedSprite>();
	}

	protected override void Start()
	{
		base.Start();

		// タイトル表示
		titleLabelObj.GetComponent<UIShadowTextController>().Text = StringUtility.UNIT_COMPOSITION_DIALOG_TITLE;

		// 説明1表示
		tk2dTextMesh TextMesh1 = explainLabel1Obj.GetComponent<tk2dTextMesh>();
		TextMesh1.text = StringUtility.UNIT_COMPOSITION_DIALOG_EXPLAIN1;
		TextMesh1.Commit();

		// レア排出有
		tk2dTextMesh TextMesh3 = rareExistObj.GetComponent<tk2dTextMesh>();
		TextMesh3.text = StringUtility.UNIT_COMPOSITION_DIALOG_EXPLAIN2;
		TextMesh3.Commit();

		// 説明2表示
		tk2dTextMesh TextMesh2 = explainLabel2Obj.GetComponent<tk2dTextMesh>();
		TextMesh2.text = StringUtility.UNIT_COMPOSITION_DIALOG_EXPLAIN3;
		TextMesh2.Commit();

		// ボタン表示
		tk2dTextMesh TextMeshY = yesButtonObj.GetComponent<tk2dTextMesh>();
		TextMeshY.text = StringUtility.UNIT_COMPOSITION_DIALOG_YES;
		TextMeshY.Commit();

		tk2dTextMesh TextMeshN = noButtonObj.GetComponent<tk2dTextMesh>();
		TextMeshN.text = StringUtility.NO;
		TextMeshN.Commit();
	}
	#endregion

	#region Methods
	public void Setup(UnitModel[] unitModels)
	{
		int modelsNum = unitModels.Length;
		bool rare = false;
		// Cells past the number of models are deactivated, and models past the number of cells are
		// ignored. The rare notice stays visible only if some shown model has Rarity 3 or higher.
		for(int i=0; i<units.Length; i++)
		{
			if(i < modelsNum)
			{
				units[i].Setup(unitModels[i]);
				if(unitModels[i].Rarity >= 3)
				{
					rare = true;
				}
			}
			else
			{
				unitObjs[i].SetActive(false);
			}
		}

		if(rare == false)
		{
			rareExistObj.SetActive(false);
		}

		// 表示行数調整
		int nowLine = (modelsNum+3)/4;
		// nowLine rounds modelsNum / 4 up, so 1 to 4 units give 1 and 5 to 8 give 2. Both panels
		// shrink by 120 per unused row, upper objects move down and lower objects move up by half
		// that. Example: 5 units shrink the panels by 120 and move each group 60. The change is
		// relative to the current size, so every further call shrinks the panel again.
		baseSprite.dimensions = baseSprite.dimensions - new Vector2(0, EXTEND_HEIGHT*(MAX_LINE-nowLine));
		base2Sprite.dimensions = base2Sprite.dimensions - new Vector2(0, EXTEND_HEIGHT*(MAX_LINE-nowLine));
		foreach(GameObject obj in upperObjs)
		{
			obj.transform.localPosition -= new Vector3(0, EXTEND_HEIGHT * (MAX_LINE-nowLine)/2, 0);
		}
		foreach(GameObject obj in lowerObjs)
		{
			obj.transform.localPosition += new Vector3(0, EXTEND_HEIGHT * (MAX_LINE-nowLine)/2, 0);
		}
	}
	#endregion

}
