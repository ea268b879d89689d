using UnityEngine;

/// <summary>
/// RewardSlotItemController.
/// </summary>
public class RewardSlotItemController : MonoBehaviour {

	//Unit
	public GameObject itemRoot;

	//Item
	public GameObject itemSpriteObj;
	private tk2dSprite itemSprite;
	public GameObject itemLabelObj;
	private tk2dTextMesh itemLabel;

	//Monster
	public GameObject unitCellObj;
	private UnitCellController unitCell;


	void Awake()
	{
		itemSprite = itemSpriteObj.GetComponent<tk2dSprite>();
		itemLabel = itemLabelObj.GetComponent<tk2dTextMesh>();
		unitCell = unitCellObj.GetComponent<UnitCellController>();
	}


	/// <summary>
	/// Setup the specified reward.
	/// </summary>
	/// <param name="type">Reward type.</param>
	/// <param name="id">Id.</param>
	/// <param name="count">Count.</param>
	public void Setup(GameUtility.RewardType type, int id, int count) {
		// The None slot only hides both roots; the Monster and item branches re-enable
		// their own root when the slot is reused for another type.
		if (type == GameUtility.RewardType.None) {
			//None
			itemRoot.SetActive(false);
			unitCellObj.SetActive(false);
		}
		else if(type == GameUtility.RewardType.Monster){
			//Monster
			itemRoot.SetActive(false);

			//Slot
			UnitMasterModel unitMaster = MasterManager.Instance.GetUnit (id);
			// unitCellObj is reactivated here, since a slot that was set to None or an item
			// had hidden it.
			unitCellObj.SetActive(true);
			unitCell.SetupMaster (unitMaster);
		}
		else {
			//Item
			unitCellObj.SetActive(false);
			itemRoot.SetActive(true);

			//Sprite
			if (type == GameUtility.RewardType.Coin) {
				// Reward types other than Coin, Point and Bp keep whatever sprite was set before.
				itemSprite.spriteId = itemSprite.GetSpriteIdByName("mbh_ico20");
			} else if (type == GameUtility.RewardType.Point) {
				itemSprite.spriteId = itemSprite.GetSpriteIdByName("mbh_ico18");
			} else if (type == GameUtility.RewardType.Bp) {
				itemSprite.spriteId = itemSprite.GetSpriteIdByName("mbh_ico19");
			}

			//Count
			itemLabel.text = count.ToString();
			// The tk2d text mesh does not rebuild until Commit is called after changing text.
			itemLabel.Commit();
		}
	}
}
