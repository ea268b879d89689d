/*
 * Shows one slate reward row: the required slate count, the reward as a unit name or as an item
 * name and amount, and one of three states chosen from the owned count and the received list.
 * Setup stores the callbacks, so it must run before the touch handlers are useful; the button
 * reports this row's object, and a long press on a unit cell reports the unit id.
 */
using UnityEngine;

/// <summary>
/// SlateListItemController.
/// </summary>
public class SlateListItemController : MonoBehaviour {
	public GameObject titleLabelObj;
	private UIShadowTextController titleLabel;
	public GameObject numLabelObj;
	private UIShadowTextController numLabel;
	public GameObject rewardTitleObj;
	private UIShadowTextController rewardTitle;
	public GameObject rewardNumObj;
	private UIShadowTextController rewardNum;
	public GameObject bonusItemObj;
	private LoginBonusItemController bonusItem;
	public GameObject buttonObj;
	public GameObject receivedObj;
	public GameObject receivedIconObj;
	public GameObject notAchievedObj;

	//Param
	private SlateRewardMasterModel model;
	private System.Action<int> whenUnitDetail;
	private System.Action<GameObject> whenButtonPressed;
	
	private readonly string TAG = "SlateListItemController";
	
	public SlateRewardMasterModel slateRewardMasterModel {
		get {
			return model;
		}
	}
	
	void Awake()
	{
		titleLabel = titleLabelObj.GetComponent<UIShadowTextController>();
		numLabel = numLabelObj.GetComponent<UIShadowTextController>();
		rewardTitle = rewardTitleObj.GetComponent<UIShadowTextController>();
		rewardNum = rewardNumObj.GetComponent<UIShadowTextController>();
		bonusItem = bonusItemObj.GetComponent<LoginBonusItemController>();
	}

	/// <summary>
	/// Delegates to the bonus item set up from reType; Setup treats a non-null value as a unit
	/// reward.
	/// </summary>
	public UnitMasterModel unitMasterModel { get
		{
			if (bonusItem == null) return null;
			return bonusItem.unitMasterModel;
		}
	}

	public void Setup(SlateRewardMasterModel _model, int ownedSlate, int[] receivedSlates, System.Action<int> _whenUnitDetail, System.Action<GameObject> _whenButtonPressed)
	{
		//Param
		model = _model;
		
		//String
		titleLabel.Text = StringUtility.SLATE_LIST_ITEM_TITLE;
		numLabel.Text = model.sCnt + StringUtility.SLATE_UNIT;
		
		bonusItem.Setup(model.reType);

		if (unitMasterModel != null) {
			rewardTitle.Text = unitMasterModel.name;
			rewardNum.Text = string.Empty;
		} else {
			rewardTitle.Text = GameUtility.GetLoginBonusItemName((GameUtility.LoginBonusType)model.reType);
			rewardNum.Text = GameUtility.GetLoginBonusItemNumber((GameUtility.LoginBonusType)model.reType, model.reCnt);
		}

		//Object
		if (GameUtility.SlateReceivable(model, ownedSlate, receivedSlates)) {	//受け取り可能
			// Receivable is tested before received, so a slate passing both checks still shows the
			// button.
			buttonObj.SetActive(true);
			receivedObj.SetActive(false);
			receivedIconObj.SetActive(true);
			notAchievedObj.SetActive(false);
		} else if (GameUtility.HasSlateBeenReceived(model, receivedSlates)) {	// 受け取り済み
			buttonObj.SetActive(false);
			receivedObj.SetActive(true);
			receivedIconObj.SetActive(true);
			notAchievedObj.SetActive(false);
		} else { 																// 未到達
			buttonObj.SetActive(false);
			receivedObj.SetActive(false);
			receivedIconObj.SetActive(false);
			notAchievedObj.SetActive(true);
		}
		
		//Param
		whenUnitDetail = _whenUnitDetail;
		this.whenButtonPressed = _whenButtonPressed;
	}
	
	/// <summary>
	/// Switches to the received look without rechecking the model, matching the received branch of
	/// Setup.
	/// </summary>
	public void Receive()
	{
		buttonObj.SetActive(false);
		receivedObj.SetActive(true);
		receivedIconObj.SetActive(true);
		notAchievedObj.SetActive(false);
	}
	
	/// <summary>
	/// Objects with no UnitCellController or no unit model, and rows without a detail callback, are
	/// ignored.
	/// </summary>
	private void RecievedCellLongMessage(GameObject obj)
	{
		UnitCellController cell = obj.GetComponent<UnitCellController>();
		if (cell == null) return;			//変身先キューブ無し
		if(cell.unitMasterModel == null) return;	//変身先キューブ無し
		if (whenUnitDetail == null) return;	//無反応

		whenUnitDetail (cell.unitMasterModel.id);
	}
	
	private void ButtonMessage()
	{
		// Passing gameObject lets one shared listener tell which row was pressed.
		if (whenButtonPressed != null) whenButtonPressed(gameObject);
	}
}
