/*
 * Displays one guild ranking row: the rank as a medal background and icon for ranks 1 to 3, an
 * icon for ranks 4 to 10, or a text number beyond that. The row also shows the guild name, level,
 * total and daily points, and a unit cell. Awake resolves the components, Start fills the fixed
 * titles, and Setup fills everything else from the model.
 */
using UnityEngine;

public class GuildRankingListItemController : MonoBehaviour
{
	//背景
	public GameObject bgObj;
	private tk2dSprite bg;
	
	//ランキング
	public GameObject numberSpriteObj;
	private tk2dSprite numberSprite;
	
	public GameObject numberLabelObj;
	private UIShadowTextController numberLabel;

	//名前
	public GameObject nameLabelObj;
	private UIShadowTextController nameLabel;

	//レベルタイトル
	public GameObject rankTitleObj;
	private UIShadowTextController rankTitle;

	//レベル値
	public GameObject rankLabelObj;
	private UIShadowTextController rankLabel;

	//累計タイトル
	public GameObject totalBpTitleObj;
	private UIShadowTextController totalBpTitle;

	//累計値
	public GameObject totalBpLabelObj;
	private UIShadowTextController totalBpLabel;
	
	//今日タイトル
	public GameObject todayBpTitleObj;
	private UIShadowTextController todayBpTitle;

	//今日値
	public GameObject todayBpLabelObj;
	private UIShadowTextController todayBpLabel;
	
	//ユニット
	public GameObject unitObj;
	private UnitCellController unit;
	
	
	private GuildRankingListModel model;
	
	/// <summary>
	/// Reads the model, so it is only valid after Setup.
	/// </summary>
	public long Ranking{
		get{ return model.rank; }
	}

	void Awake()
	{
		bg = bgObj.GetComponent<tk2dSprite>();
		
		// The number sprite and label are optional, but ranks up to 10 use numberSprite and ranks
		// above 10 use numberLabel.
		if(numberSpriteObj != null) numberSprite = numberSpriteObj.GetComponent<tk2dSprite>();
		if(numberLabelObj != null) numberLabel = numberLabelObj.GetComponent<UIShadowTextController>();

		nameLabel      = nameLabelObj     .GetComponent<UIShadowTextController>();
		rankTitle      = rankTitleObj     .GetComponent<UIShadowTextController>();
		rankLabel      = rankLabelObj     .GetComponent<UIShadowTextController>();
		totalBpTitle   = totalBpTitleObj  .GetComponent<UIShadowTextController>();
		totalBpLabel   = totalBpLabelObj  .GetComponent<UIShadowTextController>();
		todayBpTitle   = todayBpTitleObj  .GetComponent<UIShadowTextController>();
		todayBpLabel   = todayBpLabelObj  .GetComponent<UIShadowTextController>();
		unit           = unitObj          .GetComponent<UnitCellController>();

	}
	
	void Start()
	{
		rankTitle   .Text = StringUtility.GUILD_LEVEL_UNIT;
		totalBpTitle.Text = StringUtility.EARNED_BP_TITLE;
		todayBpTitle.Text = StringUtility.TODAY_BP_TITLE;
	}

	public void Setup(GuildRankingListModel _model)
	{
		model = _model;

		// Rank 2 gives the background "mbr_base02" and the icon "mbr_ico_2". Any rank up to 3,
		// including zero or negative values, takes this branch.
		if(model.rank <= 3)
		{
			//1～3位
			bg.SetSprite("mbr_base0" + model.rank);
			numberSprite.SetSprite(string.Format("mbr_ico_{0}", model.rank));
		}else
		if(model.rank <= 10)
		{
			//4～10位
			numberSprite.SetSprite(string.Format("mbr_ico{0:D2}", model.rank - 3));
		}else{
			//10位以下
			numberLabel.Text = string.Format(StringUtility.NUMBERING_FORMAT, model.rank);
			// Beyond rank 10 the number is text, so the sprite object is hidden when present.
			if(numberSpriteObj != null) numberSpriteObj.SetActive(false);
		}

		nameLabel .Text = model.name;
		rankLabel .Text = model.lv.ToString();
		totalBpLabel.Text = model.point.ToString();
		todayBpLabel.Text = model.dPoint.ToString();
		// The unit cell is filled from the master unit found by the model's uLMid.
		unit.SetupMaster(MasterManager.Instance.GetUnit(model.uLMid));
	}
}
