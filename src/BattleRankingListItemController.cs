/*
 * Fills one row of the battle ranking list from a RankingUserModel. Awake caches components and
 * treats the number sprite, attribute sprite and number label as optional objects. Start writes
 * the fixed title texts. Setup draws the leader unit, chooses how the rank is shown, and writes
 * the name, level and two BP figures. The rank display has three bands: ranks up to 3 get their
 * own background and icon, ranks 4 to 10 get a numbered icon, and higher ranks get a text label
 * with the icon object turned off.
 */
using UnityEngine;

/** @class BattleRankingListItemController
 *
 */
public class BattleRankingListItemController : MonoBehaviour
{
	public GameObject bgObj;
	private tk2dSprite bg;
	
	/** 
	  * @name unitCell 
	  * ユニットGameObject/Component.
	  */
	public GameObject unitCellObj;
	private UnitCellController unitCell;
	
	/** 
	  * @name numberSprite 
	  * 数字スプライトGameObject/Component.
	  */
	public GameObject numberSpriteObj;
	private tk2dSprite numberSprite;
	
	/** 
	  * @name attrSprite 
	  * 属性スプライトGameObject/Component.
	  */
	public GameObject attrSpriteObj;
	private tk2dSprite attrSprite;
	
	/** 
	  * @name numberLabel 
	  * 数字ラベルGameObject/Component.
	  */
	public GameObject numberLabelObj;
	private UIShadowTextController numberLabel;
	
	/** 
	  * @name nameLabel 
	  * ユーザ名ラベルGameObject/Component.
	  */
	public GameObject nameLabelObj;
	private UIShadowTextController nameLabel;
	
	/** 
	  * @name levelTitle 
	  * レベルタイトルラベルGameObject/Component.
	  */
	public GameObject levelTitleObj;
	private UIShadowTextController levelTitle;
	
	/** 
	  * @name levelLabel 
	  * レベルラベルGameObject/Component.
	  */
	public GameObject levelLabelObj;
	private UIShadowTextController levelLabel;
	
	/** 
	  * @name totalBpTitle 
	  * 獲得事績ポイントタイトルラベルGameObject/Component.
	  */
	public GameObject totalBpTitleObj;
	private UIShadowTextController totalBpTitle;
	
	/** 
	  * @name totalBpLabel 
	  * 獲得事績ポイントラベルGameObject/Component.
	  */
	public GameObject totalBpLabelObj;
	private UIShadowTextController totalBpLabel;
	
	/** 
	  * @name todayBpTitle 
	  * 当日事績ポイントタイトルラベルGameObject/Component.
	  */
	public GameObject todayBpTitleObj;
	private UIShadowTextController todayBpTitle;
	
	/** 
	  * @name todayBpLabel 
	  * 当日事績ポイントラベルGameObject/Component.
	  */
	public GameObject todayBpLabelObj;
	private UIShadowTextController todayBpLabel;

	// Model.
	private RankingUserModel rankingUserModel;
	public RankingUserModel Model { get { return rankingUserModel; } }

	/**
	  * 初期化.
	  */
	private void Awake()
	{
		bg = bgObj.GetComponent<tk2dSprite>();
		unitCell = unitCellObj.GetComponent<UnitCellController>();
		
		// These three objects are looked up only when assigned, so a row prefab can leave them
		// out.
		if(numberSpriteObj != null) {
			numberSprite = numberSpriteObj.GetComponent<tk2dSprite>();
		}
		if (attrSpriteObj != null) {
			attrSprite = attrSpriteObj.GetComponent<tk2dSprite>();
		}
		if(numberLabelObj != null) {
			numberLabel = numberLabelObj.GetComponent<UIShadowTextController>();
		}
		
		nameLabel = nameLabelObj.GetComponent<UIShadowTextController>();
		
		levelTitle = levelTitleObj.GetComponent<UIShadowTextController>();
		levelLabel = levelLabelObj.GetComponent<UIShadowTextController>();
		
		totalBpTitle = totalBpTitleObj.GetComponent<UIShadowTextController>();
		totalBpLabel = totalBpLabelObj.GetComponent<UIShadowTextController>();
		
		todayBpTitle = todayBpTitleObj.GetComponent<UIShadowTextController>();
		todayBpLabel = todayBpLabelObj.GetComponent<UIShadowTextController>();
	}	
	
	private void Start()
	{
		// The titles are fixed strings, so they are written once here and are not rewritten in
		// Setup.
		levelTitle.Text = StringUtility.RANK;
		totalBpTitle.Text = StringUtility.EARNED_BP_TITLE;
		todayBpTitle.Text = StringUtility.TODAY_BP_TITLE;		
	}

	public void Setup(RankingUserModel model)
	{
		rankingUserModel = model;

		// ユニット
		UnitModel unit = UnitModel.GetUnitModel(model.lMid, 0, 1, 1, 0, 0, 0);
		unitCell.Setup(unit);

		int rank = rankingUserModel.rank;
		// Ranks up to 3 change the background to "mbr_base0" followed by the rank and set the icon
		// "mbr_ico_" followed by the rank; rank 2 gives "mbr_base02" and "mbr_ico_2".
		if (rank <= 3) {
			bg.SetSprite("mbr_base0" + rank.ToString());
			numberSprite.SetSprite(string.Format("mbr_ico_{0}", rank));
		} else if (rank <= 10) {
			// Ranks 4 to 10 subtract 3 and pad to two digits, with no underscore in the name: rank
			// 4 gives "mbr_ico01" and rank 10 gives "mbr_ico07". The background keeps its default
			// sprite.
			numberSprite.SetSprite(string.Format("mbr_ico{0:D2}", (rank - 3)));
		} else {
			// Above 10 the rank goes through StringUtility.NUMBERING_FORMAT into the text label,
			// and the icon object is turned off so only the label is visible.
			numberLabel.Text = string.Format(StringUtility.NUMBERING_FORMAT, rank);
			if(numberSpriteObj != null ) numberSpriteObj.SetActive(false);
		}
		
		attrSprite.spriteId = attrSprite.GetSpriteIdByName(GameUtility.AttrFileName((GameUtility.Attr)model.attr));
		nameLabel.Text = rankingUserModel.name;
		levelLabel.Text = rankingUserModel.lv.ToString();
		// The total label takes rgeBPoint and the today label takes dPoint.
		totalBpLabel.Text = rankingUserModel.rgeBPoint.ToString();
		todayBpLabel.Text = rankingUserModel.dPoint.ToString();
	}
}
