/*
 * Applies each side's leader skill at battle setup and tracks its reuse interval turn by turn. The
 * skill comes from the first unit flagged Leader in a unit set. Dynamic skills write buff flags
 * and values on the matching live units, while other types may raise team-wide coin, ticket or
 * experience bonuses. The player uses unit set 0 and the enemy has one set per area, with
 * AreaIndex picking the current set.
 */
using UnityEngine;
using System.Collections.Generic;

using LeaderSkillType = LeaderSkill.LeaderSkillType;

public class LeaderSkillHelper {

	private LeaderSkillHelper()
	{
	}
	
	private static readonly string TAG = "LeaderSkillHelper";
	
	public static LeaderSkillHelper Build()
	{
		return new LeaderSkillHelper();
	}

	/// <summary>
	/// When no leader skill is found, nothing is applied and LeaderSkillInterval is left untouched.
	/// </summary>
	public void DoSetPlayer()
	{
		PlayerModel model = GamePlayManager.Instance.Player;

		GameUnitModel[] units = model.Units(0);
		
		LeaderSkillMasterModel lSkill = GetLeaderSkill(units);
		if (lSkill == null) {
			return;
		}

		DoSet (units, lSkill, GameUtility.UnitStand.Player);

		// リーダースキルの間隔をセット
		model.LeaderSkillInterval = lSkill.intervals;
	}

	public void DoSetEnemy()
	{
		PlayerModel model = GamePlayManager.Instance.Enemy;

		// Every area's unit set gets its leader skill applied up front, and an area with no skill
		// is skipped rather than ending the loop.
		for (int i = 0; i < GamePlayManager.Instance.AreaNum; i++) {
			GameUnitModel[] units = model.Units(i);
		
			LeaderSkillMasterModel lSkill = GetLeaderSkill(units);
			if (lSkill == null) {
				continue;
			}

			DoSet (units, lSkill, GameUtility.UnitStand.Enemy);

			// とりあえず最初のエリアのスキル間隔をセット
			if (i == 0) {
				model.LeaderSkillInterval = lSkill.intervals;
			}
		}
	}
	
	/// <summary>
	/// Reloads the enemy interval from the current area's leader. With no skill, the previous
	/// interval is kept.
	/// </summary>
	public void AreaReset()
	{
		PlayerModel model = GamePlayManager.Instance.Enemy;
		GameUnitModel[] units = model.Units(GamePlayManager.Instance.AreaIndex);

		LeaderSkillMasterModel lSkill = GetLeaderSkill(units);
		if (lSkill == null) {
			return;
		}

		// リーダースキルの間隔をセット
		model.LeaderSkillInterval = lSkill.intervals;
	}

	public void PlayerTurn()
	{
		PlayerModel model = GamePlayManager.Instance.Player;

		// リーダースキルの間隔で実行が可能でなければ間隔を減らして処理終了
		if (model.LeaderSkillInterval > 0) {
			model.LeaderSkillInterval--;
			return;
		}

		GameUnitModel[] units = model.Units(0);
		
		LeaderSkillMasterModel lSkill = GetLeaderSkill(units);
		if (lSkill == null) {
			return;
		}
		
		// リーダースキルの間隔をセット
		model.LeaderSkillInterval = lSkill.intervals;
	}

	public void EnemyTurn()
	{
		PlayerModel model = GamePlayManager.Instance.Enemy;
		
		// リーダースキルの間隔で実行が可能でなければ間隔を減らして処理終了
		if (model.LeaderSkillInterval > 0) {
			model.LeaderSkillInterval--;
			return;
		}
		
		GameUnitModel[] units = model.Units(GamePlayManager.Instance.AreaIndex);
		
		LeaderSkillMasterModel lSkill = GetLeaderSkill(units);
		if (lSkill == null) {
			return;
		}
		
		// リーダースキルの間隔をセット
		model.LeaderSkillInterval = lSkill.intervals;
	}
	
	/// <summary>
	/// Dynamic skills buff each target unit; all other types go to the team-wide bonus path.
	/// </summary>
	private void DoSet(GameUnitModel[] units, LeaderSkillMasterModel lSkill, GameUtility.UnitStand stand)
	{
		// 対象キャラ取得
		GameUnitModel[] targets = getTargetUnits(lSkill.target, units);

		// タイプに応じた処理
		if (lSkill.sType == LeaderSkillType.Dynamic) {
			SetBuff(targets, lSkill);
		} else {
			SetStaticBuff (targets, lSkill, stand);
		}
	}

	public static LeaderSkillMasterModel GetPlayerLeaderSkill()
	{
		PlayerModel model = GamePlayManager.Instance.Player;
		
		GameUnitModel[] units = model.Units(0);
		
		LeaderSkillMasterModel lSkill = GetLeaderSkill(units);

		return lSkill;
	}

	// リーダースキル情報を取得
	private static LeaderSkillMasterModel GetLeaderSkill(GameUnitModel[] units)
	{
		GameUnitModel targetUnit = null;
		
		// Only the first unit with Leader set counts.
		foreach (GameUnitModel unit in units) {
			if (unit.Leader == true) {
				targetUnit = unit;
				break;
			}
		}
		
		// Null covers three cases: no leader, a leader without a skill, or a Dynamic skill whose
		// leader is dead. Non-Dynamic skills are returned even when the leader is dead.
		if (targetUnit == null || targetUnit.HasLSkill() == false) {
			return null;
		}
		
		// リーダースキル情報を取得
		LeaderSkillMasterModel lSkill = MasterManager.Instance.GetLeaderSkill (targetUnit.LSkill);
		
		// 永続タイプで死んでいる場合は発動させない
		if (lSkill.sType == LeaderSkillType.Dynamic
		    && targetUnit.Dead == true) {
			return null;
		}
		
		return lSkill;
	}
	
	// 対象より対象キャラクター取得
	private GameUnitModel[] getTargetUnits(int target, GameUnitModel[] units)
	{
		List<GameUnitModel> targets = new List<GameUnitModel> ();
		
		foreach (GameUnitModel unit in units) {
			if (IsTarget (target, unit) == true) {
				targets.Add (unit);
			}
		}
		
		return targets.ToArray ();
	}
	
	// 対象が指定キャラクターか判定
	private bool IsTarget(int target, GameUnitModel unit)
	{
		// Bits 1, 2, 4, 8 and 16 select Fire, Water, Wood, Holy and Dark. For example, target 5
		// accepts Fire and Wood units.
		if (target == 0) {
			// 0はチームを表し、全員対象とする
			return true;
		}

		if ((target & 1) > 0
		    && unit.Attr == GameUtility.Attr.Fire) {
			return true;
		}
		if ((target & 2) > 0
		    && unit.Attr == GameUtility.Attr.Water) {
			return true;
		}
		if ((target & 4) > 0
		    && unit.Attr == GameUtility.Attr.Wood) {
			return true;
		}
		if ((target & 8) > 0
		    && unit.Attr == GameUtility.Attr.Holy) {
			return true;
		}
		if ((target & 16) > 0
		    && unit.Attr == GameUtility.Attr.Dark) {
			return true;
		}
		
		return false;
	}
	
	// バフタイプ
	private void SetBuff(GameUnitModel[] units, LeaderSkillMasterModel lSkill)
	{
		// Each type ORs its flag into LeaderStatus, so earlier flags stay. Its value pair goes to
		// the row given by GetBuffTypeIndex, so when two types share a row, the later pair
		// remains.
		foreach (GameUnitModel unit in units) {
			// 死んでいれば処理しない
			if (unit.Dead == true) {
				continue;
			}
			
			// 状態1
			if (lSkill.type1 > 0) {
				unit.LeaderStatus |= (int)lSkill.type1;
				int typeIdx = GameUtility.GetBuffTypeIndex(lSkill.type1);
				unit.LeaderStatusVal[typeIdx,0] = lSkill.val11;
				unit.LeaderStatusVal[typeIdx,1] = lSkill.val12;
			}
			// 状態2
			if (lSkill.type2 > 0) {
				unit.LeaderStatus |= (int)lSkill.type2;
				int typeIdx = GameUtility.GetBuffTypeIndex(lSkill.type2);
				unit.LeaderStatusVal[typeIdx,0] = lSkill.val21;
				unit.LeaderStatusVal[typeIdx,1] = lSkill.val22;
			}
			// 状態3
			if (lSkill.type3 > 0) {
				unit.LeaderStatus |= (int)lSkill.type3;
				int typeIdx = GameUtility.GetBuffTypeIndex(lSkill.type3);
				unit.LeaderStatusVal[typeIdx,0] = lSkill.val31;
				unit.LeaderStatusVal[typeIdx,1] = lSkill.val32;
			}
		}
	}

	// バフ設定の処理
	private void SetStaticBuff(GameUnitModel[] units, LeaderSkillMasterModel lSkill, GameUtility.UnitStand stand)
	{
		// Only types carrying the 262144 bit pass their values on as a bonus, and the side is
		// marked IsStaticLeaderSkill if at least one did.
		bool isBuff = false;

		// 状態1
		if (lSkill.type1 > 0 && ((int)lSkill.type1 & 262144) > 0) {
			SetBonusUpLeaderSkill(lSkill.val11, lSkill.val12);
			isBuff = true;
		}
		// 状態2
		if (lSkill.type2 > 0 && ((int)lSkill.type2 & 262144) > 0) {
			SetBonusUpLeaderSkill(lSkill.val21, lSkill.val22);
			isBuff = true;
		}
		// 状態3
		if (lSkill.type3 > 0 && ((int)lSkill.type3 & 262144) > 0) {
			SetBonusUpLeaderSkill(lSkill.val31, lSkill.val32);
			isBuff = true;
		}
		
		if (isBuff) {
			if (stand == GameUtility.UnitStand.Player) {
				GamePlayManager.Instance.Player.IsStaticLeaderSkill = true;
			} else {
				GamePlayManager.Instance.Enemy.IsStaticLeaderSkill = true;
			}
		}
	}

	private void SetBonusUpLeaderSkill(int val1, int val2)
	{
		// val2 picks the bonus kind and val1 is its amount. Any val2 other than 1, 2 or 3 is
		// ignored.
		switch (val2) {
		// コインアップ
		case 1:
			GamePlayManager.Instance.SetLeaderSkillCoinBonus(val1);
			break;
		// チケットアップ
		case 2:
			GamePlayManager.Instance.SetLeaderSkillTicketBonus(val1);
			break;
		// 経験値アップ
		case 3:
			GamePlayManager.Instance.SetLeaderSkillExpBonus(val1);
			break;
		}
	}
}
