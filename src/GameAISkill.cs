using System.Collections.Generic;

/// <summary>
/// Base for skill-use checks: a subclass decides whether unit skillPlayer should cast now, chained
/// or not.
/// </summary>
public abstract class GameAISkill
{
    private delegate AIUnit[] SkillRangeHandler(int col, int row, AIUnit[,] units);

    public abstract bool DoAction(int skillPlayer, AIUnit[,] units, bool isChain);

    /// <summary>
    /// rge is a bit mask: bit i enables rangeHandlers[i]. E.g. rge = 0b101 scans self (bit 0) and T
    /// (bit 2). Returns the distinct units of targetStand across all enabled shapes.
    /// </summary>
    protected AIUnit[] GetTargetUnit(int col, int row,  int rge, AIUnit[,] units, GameUtility.UnitStand targetStand)
    {
        Dictionary<int, AIUnit> scanList = new Dictionary<int, AIUnit>();

        // The order here fixes each bit's meaning; inserting or reordering entries changes what
        // every stored SkillRange value selects. The trailing null reserves bit 14.
        SkillRangeHandler[] rangeHandlers = 
        {
            new SkillRangeHandler(SkillRange4Self), new SkillRangeHandler(SkillRange4TR), new SkillRangeHandler(SkillRange4T), 
            new SkillRangeHandler(SkillRange4TL), new SkillRangeHandler(SkillRange4R), new SkillRangeHandler(SkillRange4L), 
            new SkillRangeHandler(SkillRange4RB), new SkillRangeHandler(SkillRange4B), new SkillRangeHandler(SkillRange4LB)
            ,new SkillRangeHandler(SkillRange4V), new SkillRangeHandler(SkillRange4H), new SkillRangeHandler(SkillRange4CR)
            ,new SkillRangeHandler(SkillRange4CL), new SkillRangeHandler(SkillRange4ALL), null,
        };

        int rangeHandlersLength = rangeHandlers.Length;
        for (int i = 0; i < rangeHandlersLength; ++i)
        {
            if ((rge & (1 << i)) > 0)
            {
                // 지정한 범위의 유닛들을 스캔
                SkillRangeHandler handler = rangeHandlers[i];

                if (null == handler) continue;

                AIUnit[] scanUnits = handler(col, row, units);
                foreach (AIUnit scanUnit in scanUnits)
                {
                    // 스캔한 유닛의 스텐드가, 찾으려는 유닛의 스텐드가 아니면 추가하지 않는다.
                    if (scanUnit.unit.Stand != targetStand) continue;

                    // 딕셔너리는 Key 값을 바탕으로 갱신한다.. Key는 유닛의 고유 번호
                    scanList[scanUnit.unit.Uid] = scanUnit;
                }
            }
        }

        // Result order follows dictionary enumeration and carries no meaning.
        List<AIUnit> results = new List<AIUnit>(scanList.Values);
        return results.ToArray();
    }

    //=======================================================================================
    private AIUnit[] SkillRange4Self(int col, int row, AIUnit[,] units)
    {
        List<AIUnit> results = new List<AIUnit>();

        results.Add(units[col, row]);

        return results.ToArray();
    }

    /// <summary>
    /// T/B step the column by one and L/R step the row by one, so "top" means a smaller column
    /// index.
    /// </summary>
    private AIUnit[] SkillRange4TL(int col, int row, AIUnit[,] units)
    {
        List<AIUnit> results = new List<AIUnit>();

        int check_Col = col - 1;
        int check_Row = row - 1;

        // 체크하는 부분이 필드 범위 안에 들어오고, null이 아니면 
        if (GameUtility.IsInArea(check_Col, check_Row) && null != units[check_Col, check_Row])
        {
            // 범위상 포함이니 넣어 준다.
            results.Add(units[check_Col, check_Row]);
        }

        return results.ToArray();
    }

    private AIUnit[] SkillRange4T(int col, int row, AIUnit[,] units)
    {
        List<AIUnit> results = new List<AIUnit>();

        int check_Col = col - 1;
        int check_Row = row;

        // 체크하는 부분이 필드 범위 안에 들어오고, null이 아니면 
        if (GameUtility.IsInArea(check_Col, check_Row) && null != units[check_Col, check_Row])
        {
            // 범위상 포함이니 넣어 준다.
            results.Add(units[check_Col, check_Row]);
        }

        return results.ToArray();
    }

    private AIUnit[] SkillRange4TR(int col, int row, AIUnit[,] units)
    {
        List<AIUnit> results = new List<AIUnit>();

        int check_Col = col - 1;
        int check_Row = row + 1;

        // 체크하는 부분이 필드 범위 안에 들어오고, null이 아니면 
        if (GameUtility.IsInArea(check_Col, check_Row) && null != units[check_Col, check_Row])
        {
            // 범위상 포함이니 넣어 준다.
            results.Add(units[check_Col, check_Row]);
        }

        return results.ToArray();
    }

    private AIUnit[] SkillRange4L(int col, int row, AIUnit[,] units)
    {
        List<AIUnit> results = new List<AIUnit>();

        int check_Col = col;
        int check_Row = row - 1;

        // 체크하는 부분이 필드 범위 안에 들어오고, null이 아니면 
        if (GameUtility.IsInArea(check_Col, check_Row) && null != units[check_Col, check_Row])
        {
            // 범위상 포함이니 넣어 준다.
            results.Add(units[check_Col, check_Row]);
        }

        return results.ToArray();
    }

    private AIUnit[] SkillRange4R(int col, int row, AIUnit[,] units)
    {
        List<AIUnit> results = new List<AIUnit>();

        int check_Col = col;
        int check_Row = row + 1;

        // 체크하는 부분이 필드 범위 안에 들어오고, null이 아니면 
        if (GameUtility.IsInArea(check_Col, check_Row) && null != units[check_Col, check_Row])
        {
            // 범위상 포함이니 넣어 준다.
            results.Add(units[check_Col, check_Row]);
        }

        return results.ToArray();
    }

    private AIUnit[] SkillRange4LB(int col, int row, AIUnit[,] units)
    {
        List<AIUnit> results = new List<AIUnit>();

        int check_Col = col + 1;
        int check_Row = row - 1;

        // 체크하는 부분이 필드 범위 안에 들어오고, null이 아니면 
        if (GameUtility.IsInArea(check_Col, check_Row) && null != units[check_Col, check_Row])
        {
            // 범위상 포함이니 넣어 준다.
            results.Add(units[check_Col, check_Row]);
        }

        return results.ToArray();
    }

    private AIUnit[] SkillRange4B(int col, int row, AIUnit[,] units)
    {
        List<AIUnit> results = new List<AIUnit>();

        int check_Col = col + 1;
        int check_Row = row;

        // 체크하는 부분이 필드 범위 안에 들어오고, null이 아니면 
        if (GameUtility.IsInArea(check_Col, check_Row) && null != units[check_Col, check_Row])
        {
            // 범위상 포함이니 넣어 준다.
            results.Add(units[check_Col, check_Row]);
        }

        return results.ToArray();
    }

    private AIUnit[] SkillRange4RB(int col, int row, AIUnit[,] units)
    {
        List<AIUnit> results = new List<AIUnit>();

        int check_Col = col + 1;
        int check_Row = row + 1;

        // 체크하는 부분이 필드 범위 안에 들어오고, null이 아니면 
        if (GameUtility.IsInArea(check_Col, check_Row) && null != units[check_Col, check_Row])
        {
            // 범위상 포함이니 넣어 준다.
            results.Add(units[check_Col, check_Row]);
        }

        return results.ToArray();
    }

    /// <summary>
    /// Covers the whole line along the column axis at this row, excluding the caster's cell.
    /// </summary>
    private AIUnit[] SkillRange4V(int col, int row, AIUnit[,] units)
    {
        List<AIUnit> results = new List<AIUnit>();

        for(int i = 0; i < GameUtility.FIELD_COL; ++i)
        {
            if (i == col) continue;

            int check_Col = i;
            int check_Row = row;

            // 체크하는 부분이 필드 범위 안에 들어오고, null이 아니면 
            if (GameUtility.IsInArea(check_Col, check_Row) && null != units[check_Col, check_Row])
            {
                // 범위상 포함이니 넣어 준다.
                results.Add(units[check_Col, check_Row]);
            }
        }

        return results.ToArray();
    }

    /// <summary>
    /// Covers the whole line along the row axis at this column, excluding the caster's cell.
    /// </summary>
    private AIUnit[] SkillRange4H(int col, int row, AIUnit[,] units)
    {
        List<AIUnit> results = new List<AIUnit>();

        for (int i = 0; i < GameUtility.FIELD_ROW; ++i)
        {
            if (i == row) continue;

            int check_Col = col;
            int check_Row = i;

            // 체크하는 부분이 필드 범위 안에 들어오고, null이 아니면 
            if (GameUtility.IsInArea(check_Col, check_Row) && null != units[check_Col, check_Row])
            {
                // 범위상 포함이니 넣어 준다.
                results.Add(units[check_Col, check_Row]);
            }
        }

        return results.ToArray();
    }

    /// <summary>
    /// Diagonal through the caster in both directions where column and row change together; the
    /// break conditions end each ray at the field edge.
    /// </summary>
    private AIUnit[] SkillRange4CL(int col, int row, AIUnit[,] units)
    {
        List<AIUnit> results = new List<AIUnit>();

        // 좌 상
        for(int i = 0; ;++i)
        {
            int check_Col = col - (i + 1);
            int check_Row = row - (i + 1);

            if (check_Col < 0 || check_Row < 0) break;

            // 체크하는 부분이 필드 범위 안에 들어오고, null이 아니면 
            if (GameUtility.IsInArea(check_Col, check_Row) && null != units[check_Col, check_Row])
            {
                // 범위상 포함이니 넣어 준다.
                results.Add(units[check_Col, check_Row]);
            }
        }

        // 우 하
        for (int i = 0; ; ++i)
        {
            int check_Col = col + (i + 1);
            int check_Row = row + (i + 1);

            if(check_Col >= GameUtility.FIELD_COL || check_Row >= GameUtility.FIELD_ROW) break;

            // 체크하는 부분이 필드 범위 안에 들어오고, null이 아니면 
            if (GameUtility.IsInArea(check_Col, check_Row) && null != units[check_Col, check_Row])
            {
                // 범위상 포함이니 넣어 준다.
                results.Add(units[check_Col, check_Row]);
            }
        }

        return results.ToArray();
    }

    /// <summary>
    /// Anti-diagonal through the caster, where column and row change in opposite directions, each
    /// ray ending at the field edge.
    /// </summary>
    private AIUnit[] SkillRange4CR(int col, int row, AIUnit[,] units)
    {
        List<AIUnit> results = new List<AIUnit>();

        // 좌 하
        for (int i = 0; ; ++i)
        {
            int check_Col = col - (i + 1);
            int check_Row = row + (i + 1);

            if(check_Col < 0 || check_Row >= GameUtility.FIELD_ROW) break;

            // 체크하는 부분이 필드 범위 안에 들어오고, null이 아니면 
            if (GameUtility.IsInArea(check_Col, check_Row) && null != units[check_Col, check_Row])
            {
                // 범위상 포함이니 넣어 준다.
                results.Add(units[check_Col, check_Row]);
            }
        }

        // 우 상
        for (int i = 0; ; ++i)
        {
            int check_Col = col + ( i + 1 );
            int check_Row = row - (i + 1);

            if (check_Col >= GameUtility.FIELD_COL || check_Row < 0) break;

            // 체크하는 부분이 필드 범위 안에 들어오고, null이 아니면 
            if (GameUtility.IsInArea(check_Col, check_Row) && null != units[check_Col, check_Row])
            {
                // 범위상 포함이니 넣어 준다.
                results.Add(units[check_Col, check_Row]);
            }
        }

        return results.ToArray();
    }

    /// <summary>
    /// Every occupied cell, caster included; the stand filter in GetTargetUnit narrows the result.
    /// </summary>
    private AIUnit[] SkillRange4ALL(int col, int row, AIUnit[,] units)
    {
        List<AIUnit> results = new List<AIUnit>();

        for(int i = 0; i < GameUtility.FIELD_COL; ++i)
        {
            for(int j = 0; j < GameUtility.FIELD_ROW; ++j)
            {
                // 체크하는 부분이 필드 범위 안에 들어오고, null이 아니면 
                if (GameUtility.IsInArea(i, j) && null != units[i, j])
                {
                    // 범위상 포함이니 넣어 준다.
                    results.Add(units[i, j]);
                }
            }
        }

        return results.ToArray();
    }

    //=======================================================================================
    protected GameAISkill() { }
}
