/*
 * Decides whether a unit's recovery skill should be used now. It finds the skill user by Uid,
 * requires a charged recovery skill whose chain type matches isChain, and gathers the Enemy-stand
 * units in its skill range. It returns true at the first of four health checks that passes: an
 * index-0 target below 80 percent, a target average below 60, the user below 50, or the lowest
 * target below 40.
 */
using SkillKind = Skill.SkillKind;
using SkillType = Skill.SkillType;

public class GameAISkillRecovery : GameAISkill
{
    /// <summary>
    /// Percent thresholds for the four checks below. Each check compares a truncated Hp/MaxHp
    /// percentage using strict less-than.
    /// </summary>
    private int leaderHp = 80;
    private int TeamHp = 60;
    private int selfHp = 50;
    private int mostHp = 40;
    
    public GameAISkillRecovery() { }

    public override bool DoAction(int skillPlayer, AIUnit[,] units, bool isChain)
    {
        // 유닛 찾기
        for (int i = 0; i < GameUtility.FIELD_COL; ++i)
        {
            for (int j = 0; j < GameUtility.FIELD_ROW; ++j)
            {
                AIUnit aiUnit = units[i, j];

                // 검색하려는 대상이 null 이기 때문에 넘어갑니다.
                if (null == aiUnit) continue;

                //=======================================================================================
                // 검색하려는 대상의 유닛 객체를 추출합니다.
                UnitController unitController = aiUnit.unit;

                // playerUnit 의 UId 와 대상의 UId 가 다르면 다른 객체입니다.
                if (unitController.Uid != skillPlayer) continue;

                // 스킬이 없습니다.
                if (unitController.Skill == 0) return false;

                // 스킬 포인트가 다 차지 않았습니다.
                if (unitController.SkillPoint > 0) return false;

                // 스킬이 회복 타입이 아닙니다.
                if (unitController.SKind != SkillKind.Recovery) return false;

                // 체인 체크
                if (isChain)
                {
                    if (unitController.SType != SkillType.Chain) return false;
                }
                else
                {
                    if (unitController.SType == SkillType.Chain) return false;
                }

                // 아군 유닛들을 찾아냄
                AIUnit[] aiUnits = GetTargetUnit(i, j, unitController.SkillRange, units, GameUtility.UnitStand.Enemy);

                // Every later check scans or averages aiUnits, so an empty target set ends here
                // with false, and the average never divides by zero.
                if (aiUnits.Length < 1) return false;

                //=============================================================
                // 리더 HP 체크
                foreach (AIUnit aiUnit_ in aiUnits)
                {
                    if (aiUnit_.index != 0) continue;

                    UnitController targetUnitController = aiUnit_.unit;
                    // Truncation matters at the edge: 79.9 percent becomes 79 and passes, while
                    // 80.4 becomes 80 and does not.
                    if (((int)((float)targetUnitController.Hp / (float)targetUnitController.MaxHp * 100f)) < leaderHp)
                    {
                        return true;
                    }
                }

                // 파티 HP 체크
                float teamAvrg = 0f;
                foreach (AIUnit aiUnit_ in aiUnits)
                {
                    UnitController targetUnitController = aiUnit_.unit;
                    teamAvrg += ((float)targetUnitController.Hp / (float)targetUnitController.MaxHp * 100f);
                }

                // Example: targets at 50 and 80 percent average 65, which is not below 60, so the
                // check falls through.
                if (((int)(teamAvrg / (float)aiUnits.Length)) < TeamHp)
                {
                    return true;
                }

                // 자신 HP 체크
                foreach (AIUnit aiUnit_ in aiUnits)
                {
                    // The user is only checked if GetTargetUnit returned it, which needs its own
                    // cell in the skill range and its stand to be Enemy.
                    if (aiUnit_.unit.Uid != skillPlayer) continue;

                    UnitController targetUnitController = aiUnit_.unit;
                    
                    if (((int)((float)targetUnitController.Hp / (float)targetUnitController.MaxHp * 100f)) < selfHp)
                    {
                        return true;
                    }
                }

                // 체력이 가장 낮은놈 HP 체크
                float lowHp = 100f;
                // lowHp starts at 100, so only targets below full health can lower it.
                foreach (AIUnit aiUnit_ in aiUnits)
                {
                    UnitController targetUnitController = aiUnit_.unit;

                    float hp = (float)targetUnitController.Hp / (float)targetUnitController.MaxHp * 100f;
                    
                    if(lowHp > hp)
                        lowHp = hp;
                }

                if ((int)lowHp < mostHp) return true;

                // No threshold was crossed, and the user's cell has been found, so the search ends
                // here.
                return false;

            }
        }

        return false;
    }
}
