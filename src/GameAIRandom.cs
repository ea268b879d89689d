/*
 * Lists every move each seed's unit could make. Each cell in the unit's move area other than its
 * current one becomes a GameAIResult starting from the unit's current position. When nothing
 * qualifies, one stay-in-place result for the first seed is added, so the first overload does not
 * return an empty array. The second overload passes its input through.
 */
using System;
using System.Collections.Generic;

public sealed class GameAIRandom : GameAI
{
    /// -------------------------------------------------------------
    /// Main
    /// -------------------------------------------------------------
    public GameAIRandom() {}

    public override GameAIResult[] DoAction(GameAISeed[] seeds, AIUnit[,] units, bool[,] items)
    {
        // 정답을 담을 배열
        List<GameAIResult> results = new List<GameAIResult>();
        foreach (GameAISeed seed in seeds)
        {
            // 유닛의 현재 인덱스 파악
            GameUtility.Number2 current = GetCurrentIndex(seed.unit.Uid, units);

            for (int i = 0; i < GameUtility.FIELD_COL; ++i)
            {
                for (int j = 0; j < GameUtility.FIELD_ROW; ++j)
                {
                    // 현재 유닛의 자기자신의 위치라면 중복느낌
                    if (i == current.col && j == current.row) continue;

                    // 이동하지 못하는 지역
                    if (false == IsInMoveArea(i, j, seed.moveRange, seed.unit.Size)) continue;

                    if (results.Count < 1 || current.col != i || current.row != j)
                    {
                        results.Add(new GameAIResult(seed.unit, current.col, current.row, i, j));
                    }
                }
            }
        }

        if(results.Count == 0)
        {
            GameUtility.Number2 seedUnitIndex = GetCurrentIndex(seeds[0].unit.Uid, units);
            // Start and destination are both the unit's current cell, giving a move that leaves it
            // in place.
            results.Add(new GameAIResult(seeds[0].unit, seedUnitIndex.col, seedUnitIndex.row, seedUnitIndex.col, seedUnitIndex.row));
        }

        return results.ToArray();
    }

    public override GameAIResult[] DoAction(GameAIResult[] seeds, AIUnit[,] units, bool[,] items)
    {
        // 그건 복잡하니깐 그냥 지나감
        return seeds;
    }
}
