/*
 * Fills one member row from any of three member models: the full guild member, the lighter
 * member-list entry or a join request. Each setup stores its model for the matching getter, looks
 * up the unit picture by lMid in master data, picks the attribute icon by name and writes the
 * name, level and BP labels. The access-time label and the master mark are optional objects, and
 * each setup skips them when they are not assigned.
 */
using UnityEngine;

public class GuildMemberItemController : MonoBehaviour
{
	public GameObject unitObj;
	UnitCellController unit;
	public GameObject attrObj;
	tk2dSprite attr;
	public GameObject nameLabelObj;
	UIShadowTextController nameLabel;
	public GameObject rankLabelObj;
	UIShadowTextController rankLabel;
	public GameObject totalBpLabelObj;
	UIShadowTextController totalBpLabel;
	public GameObject todayBpLabelObj;
	UIShadowTextController todayBpLabel;
	public GameObject accessedAtLabelObj;
	tk2dTextMesh accessedAtLabel;
	public GameObject masterMarkObj;

	GuildMemberModel model;
	public GuildMemberModel Model { get { return model; } }

	GuildSimpleMemberListModel simpleModel;
	public GuildSimpleMemberListModel SimpleModel { get { return simpleModel; } }

	GuildRequestMemberModel requestModel;
	public GuildRequestMemberModel RequestModel { get { return requestModel; } }

	public System.Action<bool> checkedEvent;

	public bool MasterMark {
		// Reads activeSelf, so it reports the mark's own active flag even when a parent object is
		// hidden.
		get { return masterMarkObj.activeSelf; }
		set { masterMarkObj.SetActive(value); }
	}

	void Awake()
	{
		unit = unitObj.GetComponent<UnitCellController>();
		attr = attrObj.GetComponent<tk2dSprite>();
		nameLabel = nameLabelObj.GetComponent<UIShadowTextController>();
		rankLabel = rankLabelObj.GetComponent<UIShadowTextController>();
		totalBpLabel = totalBpLabelObj.GetComponent<UIShadowTextController>();
		todayBpLabel = todayBpLabelObj.GetComponent<UIShadowTextController>();
		// The access-time label is optional. When no object is assigned, the field stays null and
		// every setup skips it.
		if (accessedAtLabelObj != null) {
			accessedAtLabel = accessedAtLabelObj.GetComponent<tk2dTextMesh>();
		}
	}

	public void Setup(GuildMemberModel member)
	{
		model = member;

		unit.SetupMaster(MasterManager.Instance.GetUnit(model.lMid));
		// The full model's attr is passed as is, while the other two models cast their attr to
		// GameUtility.Attr.
		attr.spriteId = attr.GetSpriteIdByName(GameUtility.AttrFileName(model.attr));
		nameLabel.Text = model.name;
		rankLabel.Text = model.lv.ToString();
		totalBpLabel.Text = model.rgeBPoint.ToString();
		todayBpLabel.Text = model.dailyBPoint.ToString();
		if (accessedAtLabel != null) {
			accessedAtLabel.text = GameUtility.GetAccessedAtLabel(model.accessedAt);
			// Commit applies the new text to the text mesh, whereas the shadow-text labels are
			// updated through their Text property.
			accessedAtLabel.Commit();
		}

		if (masterMarkObj != null) {
			// Only the full model carries master status, so SetupSimple and SetupRequestMember
			// always clear the mark.
			MasterMark = model.IsMaster;
		}
	}

	public void SetupSimple(GuildSimpleMemberListModel member)
	{
		simpleModel = member;
		
		unit.SetupMaster(MasterManager.Instance.GetUnit(simpleModel.lMid));
		attr.spriteId = attr.GetSpriteIdByName(GameUtility.AttrFileName((GameUtility.Attr)simpleModel.attr));
		nameLabel.Text = simpleModel.name;
		rankLabel.Text = simpleModel.lv.ToString();
		totalBpLabel.Text = simpleModel.rgeBPoint.ToString();
		todayBpLabel.Text = simpleModel.dailyBPoint.ToString();
		if (accessedAtLabel != null) {
			accessedAtLabel.text = GameUtility.GetAccessedAtLabel(simpleModel.accessedAt);
			accessedAtLabel.Commit();
		}
		
		if (masterMarkObj != null) {
			MasterMark = false;
		}
	}

	public void SetupRequestMember(GuildRequestMemberModel member)
	{
		requestModel = member;

		unit.SetupMaster(MasterManager.Instance.GetUnit(requestModel.lMid));
		attr.spriteId = attr.GetSpriteIdByName(GameUtility.AttrFileName((GameUtility.Attr)requestModel.attr));
		nameLabel.Text = requestModel.name;
		rankLabel.Text = requestModel.lv.ToString();
		totalBpLabel.Text = requestModel.rgeBPoint.ToString();
		todayBpLabel.Text = requestModel.dailyBPoint.ToString();
		if (accessedAtLabel != null) {
			accessedAtLabel.text = GameUtility.GetAccessedAtLabel(requestModel.accessedAt);
			accessedAtLabel.Commit();
		}
		
		if (masterMarkObj != null) {
			MasterMark = false;
		}
	}
}
