/*
 * Tells the player the unit box is over its limit. The first line formats the count, and the
 * second is picked from five messages by UnitBoxLimitType.
 */
using UnityEngine;

public class UnitBoxLimitDialogController : UIDialogViewController
{
	#region Definition
	#endregion

	#region Properties
	#endregion

	#region Member Variables
	// 説明Aラベル
	public GameObject	explainAObj;
	private tk2dTextMesh	explainAText;

	// 説明Bラベル
	public GameObject	explainBObj;
	private tk2dTextMesh	explainBText;
	#endregion

	#region Functions
	protected virtual void Awake()
	{
		explainAText = explainAObj.GetComponent<tk2dTextMesh>();
		explainBText = explainBObj.GetComponent<tk2dTextMesh>();
	}

	protected override void Start()
	{
		base.Start();
	}
	#endregion

	#region Methods
	public void Setup(int over, UnitBoxLimitType type)
	{
		explainAText.text = string.Format(StringUtility.UNITBOX_LIMIT_OVER_EXPLAIN, over);
		explainAText.Commit();

		// The enum value is used directly as the array index: 0 dungeon, 1 gacha, 2 info, 3
		// search, 4 slate. Any other value throws IndexOutOfRangeException.
		string[] texts = new string[]{
			StringUtility.UNITBOX_LIMIT_OVER_EXPLAIN_DUNGEON,
			StringUtility.UNITBOX_LIMIT_OVER_EXPLAIN_GACHA,
			StringUtility.UNITBOX_LIMIT_OVER_EXPLAIN_INFO,
			StringUtility.UNITBOX_LIMIT_OVER_EXPLAIN_SEARCH,
			StringUtility.UNITBOX_LIMIT_OVER_EXPLAIN_SLATE,
		};

		explainBText.text = texts[(int)type];
		explainBText.Commit();
	}
	#endregion
}
