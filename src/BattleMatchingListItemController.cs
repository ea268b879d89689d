/*
 * Fills one row of the battle matching list from a BattleUserModel. Awake caches the components of
 * the Inspector-assigned objects. Setup stores the model and writes the leader unit, attribute
 * icon, name, level and reward points. Update then rewrites the two reward labels every frame, so
 * they follow a change in GameManager's fever flag while the row is visible. Setup has to run
 * before the row's first Update, because UpdatePointLabel reads the model.
 */
using UnityEngine;

/** @class BattleMatchingListItemController
 *
 */
public class BattleMatchingListItemController : MonoBehaviour
{
	/** 
	  * @name unit 
	  * ユニットGameObject/Component.
	  */
	public GameObject unitObj;
	private UnitCellController unit;
	
	/** 
	  * @name attrSprite 
	  * 属性スプライトGameObject/Component.
	  */
	public GameObject attrSpriteObj;
	private tk2dSprite attrSprite;
	
	/** 
	  * @name nameLabel 
	  * ユーザ名ラベルGameObject/Component.
	  */
	public GameObject nameLabelObj;
	private UIShadowTextController nameLabel;
	
	/** 
	  * @name rankTitle 
	  * 順位タイトルラベルGameObject/Component.
	  */
	public GameObject rankTitleObj;
	private UIShadowTextController rankTitle;
	
	/** 
	  * @name rankLabel 
	  * 順位ラベルGameObject/Component.
	  */
	public GameObject rankLabelObj;
	private UIShadowTextController rankLabel;
	
	/** 
	  * @name rewardBpTitle 
	  * 獲得事績ポイントタイトルラベルGameObject/Component.
	  */
	public GameObject rewardBpTitleObj;
	private UIShadowTextController rewardBpTitle;
	
	/** 
	  * @name rewardBpLabel 
	  * 獲得事績ポイントラベルGameObject/Component.
	  */
	public GameObject rewardBpLabelObj;
	private UIShadowTextController rewardBpLabel;
	
	/** 
	  * @name rewardGpTitle 
	  * 獲得ギアポイントタイトルラベルGameObject/Component.
	  */
	public GameObject rewardGpTitleObj;
	private UIShadowTextController rewardGpTitle;
	
	/** 
	  * @name rewardGpLabel 
	  * 獲得ギアポイントラベルGameObject/Component.
	  */
	public GameObject rewardGpLabelObj;
	private UIShadowTextController rewardGpLabel;
	
	// Model.
	private BattleUserModel model;
	public int Id { get { return model.id; } }
	
	public BattleUserModel Model { get { return model; } }
	
	/// <summary>
	/// BP awarded for this opponent. While GameManager reports fever it is bPoint times
	/// GameUtility.BP_FEVER_BONUS_MULTIPLE, otherwise bPoint as stored; for example, with bPoint
	/// 120 and a multiple of 2 it gives 240 during fever and 120 outside it.
	/// </summary>
	public int Bp
	{
		get
		{
			if (GameManager.Instance.IsBpFever)
			{
				return model.bPoint * GameUtility.BP_FEVER_BONUS_MULTIPLE;
			}
			return model.bPoint;
		}
	}

	/// <summary>
	/// Same rule as Bp, applied to model.point, so both values switch together on the same flag.
	/// </summary>
	public int Point 
	{
		get
		{
			if (GameManager.Instance.IsBpFever)
			{
				return model.point * GameUtility.BP_FEVER_BONUS_MULTIPLE;
			}
			return model.point;
		}
	}

	/**
	  * 初期化.
	  */
	private void Awake()
	{
		// Each component is looked up once here and reused by Setup and every Update.
		unit = unitObj.GetComponent<UnitCellController>();
		attrSprite = attrSpriteObj.GetComponent<tk2dSprite>();
		nameLabel = nameLabelObj.GetComponent<UIShadowTextController>();
		rankTitle = rankTitleObj.GetComponent<UIShadowTextController>();
		rankLabel = rankLabelObj.GetComponent<UIShadowTextController>();
		rewardBpTitle = rewardBpTitleObj.GetComponent<UIShadowTextController>();
		rewardBpLabel = rewardBpLabelObj.GetComponent<UIShadowTextController>();
		rewardGpTitle = rewardGpTitleObj.GetComponent<UIShadowTextController>();
		rewardGpLabel = rewardGpLabelObj.GetComponent<UIShadowTextController>();
	}

	private void Update()
	{
		// 獲得事績ポイントと獲得ギアポイントを更新する.
		UpdatePointLabel();
	}

	public void Setup(BattleUserModel _model)
	{
		model = _model;
		
		// The leader is drawn from master data looked up by lMid, not from a unit the opponent
		// owns.
		UnitMasterModel unitMaster = MasterManager.Instance.GetUnit(model.lMid);
		unit.SetupMaster(unitMaster);

		// The numeric attr is cast to GameUtility.Attr, mapped to a sprite name, and then resolved
		// to an id inside this sprite's own collection.
		attrSprite.spriteId = attrSprite.GetSpriteIdByName(GameUtility.AttrFileName((GameUtility.Attr)model.attr));
		nameLabel.Text = model.name;
		// The rank label shows the opponent's lv value.
		rankLabel.Text = model.lv.ToString();
		// Called here as well as in Update, so the labels are correct before the next frame.
		UpdatePointLabel();
	}

	/// <summary>
	/// Reads the same fever flag as Bp and Point, so the labels always agree with those properties.
	/// The fever branch prefixes both labels with "^02". The normal branch uses "^00" for BP and
	/// "^01" for points. Each label then gets its unit string.
	/// </summary>
	private void UpdatePointLabel()
	{
		if (GameManager.Instance.IsBpFever)
		{
			rewardBpLabel.Text = "^02" + (model.bPoint * GameUtility.BP_FEVER_BONUS_MULTIPLE).ToString() + StringUtility.BP_UNIT;
			rewardGpLabel.Text = "^02" + (model.point * GameUtility.BP_FEVER_BONUS_MULTIPLE).ToString() + StringUtility.POINT_UNIT;
		}
		else
		{
			rewardBpLabel.Text = "^00" + model.bPoint.ToString() + StringUtility.BP_UNIT;
			rewardGpLabel.Text = "^01" + model.point.ToString() + StringUtility.POINT_UNIT;
		}
	}
}
