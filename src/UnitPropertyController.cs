/*
 * Fills the labels, icons, gauge and attack arrows of one unit display from a UnitModel or a
 * master record. Every UI reference is optional: Awake resolves components only for the objects
 * assigned, and each update step skips the missing ones. UpdateParam writes the values that change
 * as the unit grows. Setup adds fixed data looked up in MasterManager by unit id, and
 * SetupWithBuff layers boosted HP and attack over Setup. Clear hides most parts until the next
 * update turns them on again.
 */
using UnityEngine;
using System.Text;

//! cell property controller
public class UnitPropertyController : MonoBehaviour
{
	#region object
	
	public GameObject unitObj;
	UnitCellController unit;
	
	public GameObject lvLabelObj;
	UIShadowTextController lvLabel;
	
	public GameObject slvLabelObj;
	UIShadowTextController slvLabel;
	
	public GameObject costLabelObj;
	UIShadowTextController costLabel;
	
	public GameObject hpLabelObj;
	UIShadowTextController hpLabel;
	/// <summary>
	/// Inspector color of the HP label, saved in Awake so UpdateParam can restore it after
	/// SetupWithBuff has tinted the label.
	/// </summary>
	Color hpLabelColor;
	
	public GameObject atkLabelObj;
	UIShadowTextController atkLabel;
	Color atkLabelColor;
	
	public GameObject nextExpLabelObj;
	UIShadowTextController nextExpLabel;
	
	public GameObject leaderSkillLabelObj;
	UIShadowTextController leaderSkillLabel;
	
	public GameObject attackArrowsObj;
	AttackArrowsController attackArrows;
	
	public GameObject skillMarkObj;
	
	public GameObject leaderSkillMarkObj;
	tk2dSprite leaderSkillMark;
	
	public GameObject abilityMarkObj;
	tk2dSprite abilityMark;
	
	public GameObject gaugeObj;
	MenuGaugeController gauge;

	/// <summary>
	/// When set, the leader skill icon is shown even for units without a leader skill.
	/// </summary>
	public bool alwaysDispLeaderSkillIcon = false;
	
	#endregion
	
	UnitModel unitModel = null;
	
	#region Unity lifecycle

	protected virtual void Awake()
	{	
		if (unitObj != null) {
			unit = unitObj.GetComponent<UnitCellController>();
		}
		
		if (lvLabelObj != null) {
			lvLabel = lvLabelObj.GetComponent<UIShadowTextController>();
		}
		
		if (slvLabelObj != null) {
			slvLabel = slvLabelObj.GetComponent<UIShadowTextController>();
		}
		
		if (costLabelObj != null) {
			costLabel = costLabelObj.GetComponent<UIShadowTextController>();
		}

		if (hpLabelObj != null) {
			hpLabel = hpLabelObj.GetComponent<UIShadowTextController>();
			if (hpLabel != null) {
				// Colors are captured once here, before any update changes them.
				hpLabelColor = hpLabel.color;
			}
		}

		if (atkLabelObj != null) {
			atkLabel = atkLabelObj.GetComponent<UIShadowTextController>();
			if (atkLabel != null) {
				atkLabelColor = atkLabel.color;
			}
		}
		
		if (nextExpLabelObj != null) {
			nextExpLabel = nextExpLabelObj.GetComponent<UIShadowTextController>();
		}
		
		if (leaderSkillLabelObj != null) {
			leaderSkillLabel = leaderSkillLabelObj.GetComponent<UIShadowTextController>();
		}

		if (leaderSkillMarkObj != null) {
			leaderSkillMark = leaderSkillMarkObj.GetComponent<tk2dSprite>();
		}

		

		if (attackArrowsObj != null) {
			attackArrows = attackArrowsObj.GetComponent<AttackArrowsController>();
		}

		if (abilityMarkObj != null) {
			abilityMark = abilityMarkObj.GetComponent<tk2dSprite>();
		}

		if (gaugeObj != null) {
			gauge = gaugeObj.GetComponent<MenuGaugeController>();
		}
	}
	
	#endregion
	
	public void UpdateParam(UnitModel model)
	{
		unitModel = model;
		
		if (lvLabel != null) {
			// Each label is reactivated here because Clear deactivates it.
			lvLabelObj.SetActive (true);
			// At max level the label shows the MAX text in green. Otherwise it shows current over
			// max level in pale cream: level 12 of 50 gives 12/50.
			if (model.IsMaxLv) {
                lvLabel.color = new Color(126f / 255f, 1f, 40f / 255f);
                lvLabel.Text = StringUtility.NUMBER_MAX;
			}
			else {
                var param = new StringBuilder();
				param.Append(model.Lv);
				param.Append("/");
				param.Append(model.MaxLv);
                lvLabel.color = new Color(253f / 255f, 249f / 255f, 211f / 255f);
				lvLabel.Text = param.ToString();
			}
		}

		if (slvLabel != null) {
			slvLabelObj.SetActive (true);	
			// Skill level 0 shows the empty marker, a maxed skill shows MAX, and anything else
			// shows the number, such as 3.
			if (model.SLv == 0) {
				slvLabel.Text = StringUtility.NUMBER_EMPTY;
			}
			else if (GameUtility.IsSkillMax(model)) {
				slvLabel.Text = StringUtility.NUMBER_MAX;
			}
			else {
				slvLabel.Text = model.SLv.ToString();
			}
		}

		if (hpLabel != null) {
			hpLabelObj.SetActive (true);
			hpLabel.Text = model.Hp.ToString();
			hpLabel.color = hpLabelColor;
		}

		if (atkLabel != null) {
			atkLabelObj.SetActive (true);
            atkLabel.Text = string.Format(StringUtility.ATK_CNT_FORMAT, model.Atk, model.AtkCnt);
            atkLabel.color = atkLabelColor;
		}
		
		if (nextExpLabel != null) {
			nextExpLabelObj.SetActive (true);
			// No further experience is needed at max level, so the remaining count is fixed at 0.
			if(model.IsMaxLv) {
				nextExpLabel.Text = "0";
			}
			else {
				nextExpLabel.Text = model.GetExpLeft().ToString();
			}
		}

		if (gauge != null) {
			// unitModel was just set to model, so the gauge uses the same unit as the labels.
			float ratio = unitModel.GetExpRemainderRatio();
			gauge.SetValue(ratio);
		}
	}
	
	public void Setup(UnitModel model)
	{
		UpdateParam(model);
		
		if (unit != null) {
			unit.Setup (model);
		}

		if (costLabel != null) {
			costLabelObj.SetActive (true);
			costLabel.Text = model.Cost.ToString();
		}

		// Skill and leader skill presence come from the master record for the unit id, not from
		// the user's unit.
		UnitMasterModel unitMasterModel = MasterManager.Instance.GetUnit(model.Id);
				
		if (skillMarkObj != null) {
			skillMarkObj.SetActive (unitMasterModel.HasSkill());
		}
		
		bool hasLSkill = unitMasterModel.HasLSkill();

		if (leaderSkillLabel != null) {
			if (hasLSkill) {
				LeaderSkillMasterModel leaderSkillModel = MasterManager.Instance.GetLeaderSkill(unitMasterModel.lSkill);	
				leaderSkillLabel.Text = leaderSkillModel.name;
			}
			else {
				leaderSkillLabel.Text = StringUtility.NONE;
			}
		}

		if (leaderSkillMarkObj != null) {
            // With alwaysDispLeaderSkillIcon set, the icon is shown and its sprite is looked up
            // from model.LSkill even when the unit has no leader skill.
            bool spriteDisp = (hasLSkill || alwaysDispLeaderSkillIcon);
			leaderSkillMarkObj.SetActive (spriteDisp);
			if (spriteDisp) {
				leaderSkillMark.spriteId = leaderSkillMark.GetSpriteIdByName(GameUtility.GetLeaderSkillSpriteName (model.LSkill));
			}
		}
		
		if (abilityMark != null) {
			bool hasAbility = model.HasAbility ();
			abilityMarkObj.SetActive (hasAbility);
			if (hasAbility) {
				abilityMark.spriteId = abilityMark.GetSpriteIdByName(GameUtility.GetAbilitySpriteName (model.Ability));
			}
		}

		if (attackArrows != null) {
			attackArrowsObj.SetActive (true);
			attackArrows.Setup(model);
		}
	}

	public void SetupWithBuff (UnitModel model, int hpBuff, int atkBuff)
	{
		// Setup runs first so the buff overrides only HP and attack. A buff of 0 or less leaves
		// the base value and the original color.
		Setup(model);

		if (hpLabel != null && 0 < hpBuff) {
			// Shows the boosted total in yellow: HP 1200 with a buff of 300 shows 1500.
			hpLabel.Text = (model.Hp + hpBuff).ToString();
			hpLabel.color = new Color(255f / 255f, 234f / 255f, 0f / 255f, 255f / 255f);
		}

		if (atkLabel != null && 0 < atkBuff) {
			atkLabel.Text = string.Format(StringUtility.ATK_CNT_FORMAT, model.Atk + atkBuff, model.AtkCnt);
			atkLabel.color = new Color(255f / 255f, 234f / 255f, 0f / 255f, 255f / 255f);
		}
	}

	public void SetupMaster (UnitMasterModel model)
	{
		// Builds a UnitModel from the master id so the level, HP and attack labels and the attack
		// arrows can reuse the UnitModel path.
		UnitModel unitModel = UnitModel.GetUnitModel (model.id, 0, 1, 1, 0, 0, 0);

		UpdateParam (unitModel);
		
		if (unit != null) {
			unit.SetupMaster(model);
		}

		if (costLabel != null) {
			costLabelObj.SetActive (true);
			costLabel.Text = model.cost.ToString();
		}
		
		bool hasLSkill = model.HasLSkill ();

		if (leaderSkillLabel != null) {
			if (hasLSkill) {
				LeaderSkillMasterModel leaderSkillModel = MasterManager.Instance.GetLeaderSkill(model.lSkill);	
				leaderSkillLabel.Text = leaderSkillModel.name;
			}
			else {
				leaderSkillLabel.Text = StringUtility.NONE;
			}
		}

		if (leaderSkillMarkObj != null) {
            bool hasLSkillSprite = (hasLSkill || alwaysDispLeaderSkillIcon);
			leaderSkillMarkObj.SetActive (hasLSkillSprite);
			if (hasLSkillSprite) {
				leaderSkillMark.spriteId = leaderSkillMark.GetSpriteIdByName(GameUtility.GetLeaderSkillSpriteName(model.lSkill));
			}
		}
		
		if (abilityMark != null) {
			bool hasAbility = model.HasAbility ();
			abilityMarkObj.SetActive (hasAbility);
			if (hasAbility) {
				abilityMark.spriteId = abilityMark.GetSpriteIdByName(GameUtility.GetAbilitySpriteName (model.ability));
			}
		}

		if (attackArrows != null) {
			attackArrowsObj.SetActive (true);
			attackArrows.Setup(unitModel);
		}
	}
		
	public void Clear()
	{
		// Resets the held model, clears the unit cell, and hides the level, skill level, cost, HP,
		// attack, arrow and leader skill icon objects.
		unitModel = null;
		
		if (unit != null) {
			unit.Clear ();
		}
		
		if (lvLabelObj != null) {
			lvLabelObj.SetActive (false);
		}
		
		if (slvLabelObj != null) {
			slvLabelObj.SetActive (false);
		}

		if (costLabelObj != null) {
			costLabelObj.SetActive (false);
		}

		if (hpLabelObj != null) {
			hpLabelObj.SetActive (false);
		}

		if (lvLabelObj != null) {
			lvLabelObj.SetActive (false);
		}

		if (atkLabelObj != null) {
			atkLabelObj.SetActive (false);
		}
		
		if (attackArrowsObj != null) {
			attackArrowsObj.SetActive (false);
		}

		if (leaderSkillMarkObj != null) {
			leaderSkillMarkObj.SetActive (false);
		}
	}
}
