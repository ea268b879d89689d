/*
 * Scripted tutorial move: each seed whose unit stands at column 1, row 0 gets a result moving it
 * to (0, 0). Other seeds are ignored. A null result means no such seed exists. The second overload
 * always returns null.
 */
using System.Collections.Generic;

public sealed class GameAITutorial01 : GameAI
{
    /// -------------------------------------------------------------
    /// Main
    /// -------------------------------------------------------------
    public GameAITutorial01() { }

    public override GameAIResult[] DoAction(GameAISeed[] seeds, AIUnit[,] units, bool[,] items)
    {
        List<GameAIResult> results = null;

        foreach (GameAISeed seed in seeds)
        {
            // 유닛의 현재 인덱스 파악
            GameUtility.Number2 current = GetCurrentIndex(seed.unit.Uid, units);

            // 튜토리얼 유닛은 1,0 번에 있는 유닛
            if (1 != current.col || 0 != current.row) continue;

            // The list is created lazily, so a null list means no seed matched and maps to a null
            // return.
            if (null == results) results = new List<GameAIResult>();
            results.Add(new GameAIResult(seed.unit, current.col, current.row, 0, 0));            
        }

        return (null == results) ? null :results.ToArray();
    }

    public override GameAIResult[] DoAction(GameAIResult[] seeds, AIUnit[,] units, bool[,] items)
    {
        // 그건 복잡하니깐 그냥 지나감
        return null;
    }
}
