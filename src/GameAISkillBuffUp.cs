using SkillKind = Skill.SkillKind;
using SkillType = Skill.SkillType;

/// <summary>
/// Same gate for BuffUp skills; targets are the caster's own side (Enemy stand), which includes the
/// caster when the range has the self bit.
/// </summary>
public class GameAISkillBuffUp : GameAISkill
{
    public GameAISkillBuffUp() { }

    /// <summary>
    /// Returns true only when the skill is ready, matches isChain and has at least one Enemy-stand
    /// unit in range.
    /// </summary>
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

                // 스킬이 버프 타입이 아닙니다.
                if (unitController.SKind != SkillKind.BuffUp) return false;

                // 체인 체크
                if (isChain)
                {
                    if (unitController.SType != SkillType.Chain) return false;
                }
                else
                {
                    if (unitController.SType == SkillType.Chain) return false;
                }

                AIUnit[] aiUnits = GetTargetUnit(i, j, unitController.SkillRange, units, GameUtility.UnitStand.Enemy);

                if (aiUnits.Length < 1) return false;

                return true;
            }
        }

        return false;
    }
}
