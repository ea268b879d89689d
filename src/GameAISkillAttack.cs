using SkillKind = Skill.SkillKind;
using SkillType = Skill.SkillType;

public class GameAISkillAttack : GameAISkill
{
    public GameAISkillAttack() { }

    /// <summary>
    /// True only when the caster has an attack skill, a full gauge (SkillPoint counts down to 0),
    /// the chain type matching isChain, and at least one player unit in range.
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

                // 스킬이 공격 스킬이 아닙니다.
                if (unitController.SKind != SkillKind.Atk) return false;

                // 체인 체크
                if(isChain)
                {
                    if (unitController.SType != SkillType.Chain) return false;
                }
                else
                {
                    if(unitController.SType == SkillType.Chain) return false;
                }

                // The first cell whose Uid matches is used as the origin, so for multi-cell units
                // ranges are measured from that cell.
                AIUnit[] aiUnits = GetTargetUnit(i, j, unitController.SkillRange, units, GameUtility.UnitStand.Player);

                if(aiUnits.Length < 1) return false;

                return true;
            }
        }

        return false;
    }
}
