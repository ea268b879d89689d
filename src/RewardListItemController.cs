/*
 * Fills one reward row of a list from either rank reward data or class reward data. Both setups
 * place the title, fill five reward slots from the re1 to re5 fields, pass the camera to every
 * unit object's touch controller, and store a callback. A long press on a unit cell later reaches
 * that callback as a unit master id.
 */
using UnityEngine;

public class RewardListItemController : MonoBehaviour
{
	#region CONSTANTS
	/// <summary>
	/// Rank rows hide the grade sprite and put the title at x -207. Class rows show the grade
	/// sprite and start the title at -141.
	/// </summary>
	const float TitleRankRewardX = -207;
	const float TitleClassRewardX = -141;
	#endregion
	
	#region INSPECTOR
	public GameObject gradeSpriteObj;
	private tk2dSprite gradeSprite;
	public GameObject titleLabelObj;
	private tk2dTextMesh titleLabel;
	public GameObject[] rewardSlotsObj;
	private RewardSlotItemController[] rewardSlots;
	public GameObject[] unitObjs;
	#endregion

	#region UNITY_CALLBACK
	void Awake()
	{
		gradeSprite = gradeSpriteObj.GetComponent<tk2dSprite>();
		titleLabel = titleLabelObj.GetComponent<tk2dTextMesh>();
		// rewardSlots matches rewardSlotsObj index for index. Both setups write slots 0 to 4, so
		// at least five entries must be assigned.
		rewardSlots = new RewardSlotItemController[rewardSlotsObj.Length];
		for(int i=0; i<rewardSlotsObj.Length; i++)
		{
			rewardSlots[i] = rewardSlotsObj[i].GetComponent<RewardSlotItemController>();
		}
	}
	#endregion
	
	#region PUBLIC_METHOD
	/// <summary>
	/// Set by either setup and read only by RecievedCellLongMessage. Passing null turns long
	/// presses off.
	/// </summary>
	private System.Action<int> whenUnitDetail;

	public void Setup(string title
	                  , BattleRewardData reward
	                  , Camera _camera
	                  , System.Action<int> _whenUnitDetail)
	{
		titleLabel.text = title;
		titleLabel.Commit();
		// Only x changes; the title keeps its y and z.
		titleLabelObj.transform.localPosition = new Vector3(
			TitleRankRewardX,
			titleLabelObj.transform.localPosition.y,
			titleLabelObj.transform.localPosition.z);

		gradeSpriteObj.SetActive(false);
		// Each slot gets one reward: the integer reNType is cast to GameUtility.RewardType and
		// passed with that reward's id and count.
		rewardSlots[0].Setup((GameUtility.RewardType)reward.re1Type, reward.re1Id, reward.re1Cnt);
		rewardSlots[1].Setup((GameUtility.RewardType)reward.re2Type, reward.re2Id, reward.re2Cnt);
		rewardSlots[2].Setup((GameUtility.RewardType)reward.re3Type, reward.re3Id, reward.re3Cnt);
		rewardSlots[3].Setup((GameUtility.RewardType)reward.re4Type, reward.re4Id, reward.re4Cnt);
		rewardSlots[4].Setup((GameUtility.RewardType)reward.re5Type, reward.re5Id, reward.re5Cnt);

		foreach (GameObject o in unitObjs)
		{
			// Each unit object needs a UITouchCellController, because the result is used without a
			// null check.
			UITouchCellController touch = o.GetComponent<UITouchCellController>();
			touch.viewCamera = _camera;
		}
		// Replaces any callback stored by an earlier setup of this row.
		whenUnitDetail = _whenUnitDetail;
	}
	
	public void SetupClass(string title
	                       , ClassRewardData reward
	                       , Camera _camera
	                       , System.Action<int> _whenUnitDetail)
	{
		titleLabel.text = title;
		titleLabel.Commit();
		titleLabelObj.transform.localPosition = new Vector3(
			TitleClassRewardX,
			titleLabelObj.transform.localPosition.y,
			titleLabelObj.transform.localPosition.z);
		
		gradeSpriteObj.SetActive(true);
		// The grade sprite is chosen by the name GameUtility gives for the reward's class.
		gradeSprite.spriteId = gradeSprite.GetSpriteIdByName(
			GameUtility.GetClassSpriteName(reward.cls));
		rewardSlots[0].Setup((GameUtility.RewardType)reward.re1Type, reward.re1Id, reward.re1Cnt);
		rewardSlots[1].Setup((GameUtility.RewardType)reward.re2Type, reward.re2Id, reward.re2Cnt);
		rewardSlots[2].Setup((GameUtility.RewardType)reward.re3Type, reward.re3Id, reward.re3Cnt);
		rewardSlots[3].Setup((GameUtility.RewardType)reward.re4Type, reward.re4Id, reward.re4Cnt);
		rewardSlots[4].Setup((GameUtility.RewardType)reward.re5Type, reward.re5Id, reward.re5Cnt);
		
		foreach (GameObject o in unitObjs)
		{
			UITouchCellController touch = o.GetComponent<UITouchCellController>();
			touch.viewCamera = _camera;
		}
		whenUnitDetail = _whenUnitDetail;
	}
	#endregion

	#region RECIEVED_MESSAGE
	/// <summary>
	/// Takes the object passed by name-based messaging. It returns quietly when that object has no
	/// UnitCellController, the cell has no master model, or no callback is set. Otherwise it passes
	/// the master model's id on.
	/// </summary>
	void RecievedCellLongMessage(GameObject obj)
	{
		UnitCellController cell = obj.GetComponent<UnitCellController>();
		if (cell == null) return;
		if (cell.unitMasterModel == null) return;
		if (whenUnitDetail == null) return;
		whenUnitDetail(cell.unitMasterModel.id);
	}
	#endregion
}
