/*
 * One login bonus slot: it shows an optional count and either a fixed sprite for known type codes
 * or, when a unit cell child exists, the unit looked up by that type.
 */
using UnityEngine;

public class LoginBonusItemController : MonoBehaviour {
	public GameObject itemObj;
	private tk2dSprite item;
	public GameObject numberObj;
	private tk2dTextMesh number;
	private UnitCellController unit;

	/// <summary>
	/// Null when no UnitCellController child was found.
	/// </summary>
	public UnitMasterModel unitMasterModel
	{
		get
		{
			if(unit == null) return null;
			return unit.unitMasterModel;
		}
	}

	void Awake()
	{
		item = itemObj.GetComponent<tk2dSprite>();
		if (numberObj != null)
		{
			number = numberObj.GetComponent<tk2dTextMesh>();
		}
		unit = GetComponentInChildren<UnitCellController>();
	}

	/// <summary>
	/// Scale is reset first, so the 0.9 used by one case does not carry over on reuse. Unlisted
	/// types become unit IDs only when a unit cell exists; otherwise the sprite is left unchanged.
	/// </summary>
	public void Setup(int type)
	{
		item.scale = new Vector3(1f, 1f, 1f);
		switch (type) {
		case 400:
			item.spriteId = item.GetSpriteIdByName("mbh_ico18");
			break;
		case 700:
			item.spriteId = item.GetSpriteIdByName("mbh_ico19");
			break;
		case 800:
			item.scale = new Vector3(0.9f, 0.9f, 1f);
			item.spriteId = item.GetSpriteIdByName("msh_stone");
			break;
		case 500:
			item.spriteId = item.GetSpriteIdByName("mbh_ico20");
			break;
		case 900:
			item.spriteId = item.GetSpriteIdByName("mes_icon02");
			break;
		case 901:
			item.spriteId = item.GetSpriteIdByName("mes_icon03");
			break;
		default:
			if (unit != null)
			{
				UnitMasterModel model = MasterManager.Instance.GetUnit(type);
				unit.SetupMaster(model);
				if (numberObj != null) {
					numberObj.SetActive(false);
				}
				itemObj.SetActive(false);
				return;
			}
			break;
		}
		// Sprite-based items hide the unit cell.
		if (unit != null) {
			unit.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Needs numberObj assigned, because Awake leaves number null without it.
	/// </summary>
	public void Setup(int type, int count)
	{
		number.text = count.ToString();
		number.Commit();
		Setup(type);
	}
}
