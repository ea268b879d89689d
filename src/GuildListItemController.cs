/*
 * Displays one guild entry in a list. Awake caches the unit cell and the label components, and
 * Setup stores the model and writes its fields into them.
 */
using UnityEngine;

public class GuildListItemController : MonoBehaviour
{
	public GameObject unitObj;
	UnitCellController unit;
	public GameObject nameLabelObj;
	UIShadowTextController nameLabel;
	public GameObject levelLabelObj;
	UIShadowTextController levelLabel;
	public GameObject guildMasterLabelObj;
	UIShadowTextController guildMasterLabel;
	public GameObject guildMemberLabelObj;
	UIShadowTextController guildMemberLabel;
	public GameObject createdAtLabelObj;
	UIShadowTextController createdAtLabel;

	GuildListModel model;
	public GuildListModel Model { get { return model; } }

	void Awake()
	{
		unit = unitObj.GetComponent<UnitCellController>();
		nameLabel = nameLabelObj.GetComponent<UIShadowTextController>();
		levelLabel = levelLabelObj.GetComponent<UIShadowTextController>();
		guildMasterLabel = guildMasterLabelObj.GetComponent<UIShadowTextController>();
		guildMemberLabel = guildMemberLabelObj.GetComponent<UIShadowTextController>();
		createdAtLabel = createdAtLabelObj.GetComponent<UIShadowTextController>();
	}

	/// <summary>
	/// Awake must run before this, because the label fields written here are assigned there.
	/// </summary>
	public void Setup(GuildListModel _model)
	{
		model = _model;

		// The unit picture comes from master data looked up by the model's uLMid, not from the
		// model itself.
		UnitMasterModel um = MasterManager.Instance.GetUnit(model.uLMid);
		unit.SetupMaster(um);

		nameLabel.Text = model.gName;
		levelLabel.Text = model.gLv.ToString();
		guildMasterLabel.Text = model.uName;
		// Shows member count over capacity; for example, gCnt 12 and gMaxCnt 20 give "12/20".
		guildMemberLabel.Text = string.Format("{0}/{1}", model.gCnt, model.gMaxCnt);
		long createdAt = model.gCreatedAt;
		// The creation time is held as a long and formatted by GameUtility.ToDateString.
		createdAtLabel.Text = GameUtility.ToDateString(createdAt);
	}
}
