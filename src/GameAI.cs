/*
 * Chooses enemy moves on a FIELD_COL by FIELD_ROW grid through strategies derived from GameAI. One
 * strategy approaches the nearest opposing unit, one covers the most item cells, and one reaches
 * the most Player units whose incoming damage meets their Hp. Each has two entry points: one scans
 * every reachable cell for each GameAISeed, the other scores an existing array of GameAIResult
 * moves, so one strategy's output can be narrowed by another. The item and kill strategies score a
 * move by applying it with MoveUnits to a copy of the grid, and all keep every move tied for the
 * best score, returning null when none qualifies.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One candidate move: the unit, the anchor cell it starts from and the anchor cell it ends on.
/// </summary>
public struct GameAIResult
{
    public UnitController unit;        // ユニット情報
    public GameUtility.Number2 fromIndex;      // 開始位置
    public GameUtility.Number2 toIndex;        // 終了位置

    /// <summary>
    /// Set only by the constructor and by Empty, so a default(GameAIResult) reports IsEmpty as
    /// false even though it holds no unit.
    /// </summary>
    private bool isEmpty;

    public GameAIResult(UnitController unit, int fCol, int fRow, int tCol, int tRow)
    {
        this.unit = unit;
        this.fromIndex = new GameUtility.Number2(fCol, fRow);
        this.toIndex = new GameUtility.Number2(tCol, tRow);
        this.isEmpty = false;
    }

    /// <summary>
    /// Sentinel with a null unit and zero indexes; test IsEmpty rather than the indexes, because a
    /// real move between zero cells would carry the same values.
    /// </summary>
    public static GameAIResult Empty
    {
        get
        {
            GameAIResult target;
            target.unit = null;
            target.fromIndex = GameUtility.Number2.zero;
            target.toIndex = GameUtility.Number2.zero;
            target.isEmpty = true;
            return target;
        }
    }

    public bool IsEmpty
    {
        get { return isEmpty; }
    }
}

/// <summary>
/// Base for the strategies: the two DoAction overloads are the entry points, and the protected
/// helpers read a units grid where a non-Normal unit fills a 2x2 block and the cell whose index is
/// 0 is taken as the unit's position.
/// </summary>
public abstract class GameAI
{
    /// <summary>
    /// 選択可能なユニットの行動を処理した結果を返す
    /// </summary>
    /// <param name="units">配置された敵ユニット</param>
    /// <param name="items">配置されたアイテム</param>
    /// <returns>条件をすべて満たしたユニットの行動結果</returns>
    public abstract GameAIResult[] DoAction(GameAISeed[] seeds, AIUnit[,] units, bool[,] items);

    /// <summary>
    /// 選択可能なユニットの行動を処理した結果を返す
    /// </summary>
    /// <param name="seeds">配置された敵ユニットの行動</param>
    /// <param name="units">配置された敵ユニット</param>
    /// <param name="items">配置されたアイテム</param>
    /// <returns>条件をすべて満たしたユニットの行動結果</returns>
    public abstract GameAIResult[] DoAction(GameAIResult[] seeds, AIUnit[,] units, bool[,] items);

    protected GameAI()
    {
    }

    /// <summary>
    /// 総つぎ指定した位置と移動範囲からユニットが移動できるかを調べる
    /// </summary>
    /// <param name="col">列</param>
    /// <param name="row">行</param>
    /// <param name="moveRange">移動範囲</param>
    /// <param name="size">ユニットのサイズ</param>
    /// <returns>true : 移動可能 false : 移動不可</returns>
    protected bool IsInMoveArea(int col, int row, bool[,] moveRange, GameUtility.Size size)
    {
        // A non-Normal unit covers a 2x2 block anchored at (col,row), spreading one column and one
        // row in the positive direction.
        int[,] offset = new int[,] { { 0, 0 }, { 0, 1 }, { 1, 0 }, { 1, 1 } };

        // A Normal unit is checked at (col,row) alone with no bounds check, so callers pass
        // in-field cells; any other size passes only if all four cells of its block are in the
        // field and set in moveRange. Example: a large unit anchored on the last column fails,
        // because col+1 is outside the field.
        switch (size)
        {
            case GameUtility.Size.Normal:
                if (!moveRange[col, row])
                {
                    return false;
                }
                break;
            default:

                // isMove turns true at the first blocked or out-of-field cell, and the method then
                // returns false.
                bool isMove = false;
                for (int i = 0; i < 4; i++)
                {
                    int tmpCol = col + offset[i, 0];
                    int tmpRow = row + offset[i, 1];

                    if (!GameUtility.IsInArea(tmpCol, tmpRow))
                    {
                        isMove = true;
                        break;
                    }

                    if (!moveRange[tmpCol, tmpRow])
                    {
                        isMove = true;
                        break;
                    }
                }
                if (isMove)
                {
                    return false;
                }
                break;
        }
        return true;
    }

    /// <summary>
    /// 指定したユニットの現在の位置を取得する
    /// </summary>
    /// <param name="uid">対象ユニットUid</param>
    /// <param name="units">配置されたユニット</param>
    protected GameUtility.Number2 GetCurrentIndex(int uid, AIUnit[,] units)
    {
        // Scans column by column and returns the first cell whose index is 0 and whose unit has
        // this Uid, so each unit is found by one cell only.
        for (int col = 0; col < GameUtility.FIELD_COL; col++)
        {
            for (int row = 0; row < GameUtility.FIELD_ROW; row++)
            {
                AIUnit unit = units[col, row];
                if (unit == null || unit.index != 0 || unit.unit.Uid != uid)
                {
                    continue;
                }
                return new GameUtility.Number2(col, row);
            }
        }
        // Reached when no such cell exists, for example when the unit is not on the grid.
        return GameUtility.Number2.Empty;
    }

    /// <summary>
    /// 配列をコピーする
    /// </summary>
    /// <param name="units">コピーするユニット</param>
    /// <returns>コピーした結果</returns>
    protected AIUnit[,] CopyUnits(AIUnit[,] units)
    {
        // Fresh grid of the fixed field size, filled cell by cell, so MoveUnits can rearrange the
        // copy while the caller's grid keeps its layout; the entries are assigned, not cloned.
        AIUnit[,] copy = new AIUnit[GameUtility.FIELD_COL, GameUtility.FIELD_ROW];

        for (int col = 0; col < GameUtility.FIELD_COL; col++)
        {
            for (int row = 0; row < GameUtility.FIELD_ROW; row++)
            {
                copy[col, row] = units[col, row];
            }
        }
        return copy;
    }

    /// <summary>
    /// Counts Player units by their index-0 cell only, so a 2x2 unit counts once rather than four
    /// times.
    /// </summary>
    protected int GetPlayerUnitNum(AIUnit[,] units)
    {
        int num = 0;
        for (int col = 0; col < GameUtility.FIELD_COL; col++)
        {
            for (int row = 0; row < GameUtility.FIELD_ROW; row++)
            {
                AIUnit unit = units[col, row];
                if (unit == null || unit.index != 0 || unit.unit.Stand != GameUtility.UnitStand.Player)
                {
                    continue;
                }
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// Moves a unit from anchor (fCol,fRow) to (tCol,tRow) in place, with no bounds or occupancy
    /// checks; whatever sat in the destination cells is overwritten.
    /// </summary>
    public static void MoveUnits(AIUnit[,] units, int fCol, int fRow, int tCol, int tRow, GameUtility.Size size)
    {
        switch (size)
        {
            case GameUtility.Size.Normal:
                // Reading before clearing keeps the entry when from and to are the same cell, a
                // case the item and kill scans try.
                AIUnit from0 = units[fCol, fRow];
                units[fCol, fRow] = null;
                units[tCol, tRow] = from0;
                break;
            default:
                // All four source cells are read before any is cleared, so a destination block
                // that overlaps the source keeps the unit's four entries in the same relative
                // layout. Example: from (2,2) to (3,2), cell (3,2) is saved as args[2] before
                // (2,2)'s entry lands there.
                AIUnit[] args =
                {
                    units[fCol, fRow],
                    units[fCol, fRow + 1],
                    units[fCol + 1, fRow],
                    units[fCol + 1, fRow + 1]
                };
                units[fCol, fRow] = null;
                units[fCol, fRow + 1] = null;
                units[fCol + 1, fRow] = null;
                units[fCol + 1, fRow + 1] = null;

                units[tCol, tRow] = args[0];
                units[tCol, tRow + 1] = args[1];
                units[tCol + 1, tRow] = args[2];
                units[tCol + 1, tRow + 1] = args[3];
                break;
        }
    }
}

/// <summary>
/// Approach strategy: only the seeds whose nearest opposing unit is farthest away move, each to the
/// reachable cells closest to an opposing unit.
/// </summary>
public sealed class GameAIFarToNearMove : GameAI
{
    public GameAIFarToNearMove()
        : base()
    {
    }

    public override GameAIResult[] DoAction(GameAISeed[] seeds, AIUnit[,] units, bool[,] items)
    {
        // Stays null until some seed yields a move, which is why the method returns null rather
        // than an empty array.
        List<GameAIResult> results = null;

        // 最も遠い位置にいるユニットを絞り込む
        GameAISeed[] searchedSeeds = SearchFarMoveUnits(seeds, units);

        // 対象となるユニット全てについて処理を行う
        foreach (GameAISeed s in searchedSeeds)
        {
            // 現在の位置情報を取得する
            GameUtility.Number2 from = GetCurrentIndex(s.unit.Uid, units);

            // 自ユニットから最も近くにいるユニットまでの最短距離を算出する
            ResultContainer answer = ResultContainer.Empty;
            // Tries every cell except the current anchor that IsInMoveArea accepts and keeps the
            // cells with the smallest Manhattan distance to a unit of another stand. Example:
            // cells at distances 3, 2 and 2 leave the two cells at 2.
            for (int x = 0; x < GameUtility.FIELD_COL; x++)
            {
                for (int y = 0; y < GameUtility.FIELD_ROW; y++)
                {
                    if (x == from.col && y == from.row)
                    {
                        continue;
                    }

                    if (!IsInMoveArea(x, y, s.moveRange, s.unit.Size))
                    {
                        continue;
                    }

                    // Measured on the unchanged grid from the candidate anchor; the unit's own
                    // cells share its stand and are skipped, and -1 means no opposing unit exists,
                    // so the cell is dropped.
                    int len = SearchNearMoveUnitLength(x, y, units, s.unit.Stand);
                    if (len < 0)
                    {
                        continue;
                    }

                    // A strictly smaller distance replaces the whole list with a new container; an
                    // equal one is appended below.
                    if (answer.IsEmpty || len < answer.len)
                    {
                        answer = new ResultContainer(len);
                        answer.Attach(new GameAIResult(s.unit, from.col, from.row, x, y));
                        continue;
                    }

                    if (len == answer.len)
                    {
                        answer.Attach(new GameAIResult(s.unit, from.col, from.row, x, y));
                    }
                }
            }

            // 解答が出ているならリストに結合する
            if (!answer.IsEmpty)
            {
                if (results == null)
                {
                    results = new List<GameAIResult>();
                }

                foreach (GameAIResult result in answer.results)
                {
                    results.Add(result);
                }
            }
        }

        return results == null ? null : results.ToArray();
    }

    /// <summary>
    /// Scores moves chosen elsewhere: keeps those that change cell and whose start is farthest from
    /// an opposing unit, then measures from each destination.
    /// </summary>
    public override GameAIResult[] DoAction(GameAIResult[] seeds, AIUnit[,] units, bool[,] items)
    {
        List<GameAIResult> results = null;

        GameAIResult[] searchedSeeds = SearchFarMoveUnits(seeds, units);

        // 対象となるユニット全てについて処理を行う
        foreach (GameAIResult s in searchedSeeds)
        {
            // 現在の位置情報を取得する
            GameUtility.Number2 from = s.fromIndex;

            // 自ユニットから最も近くにいるユニットまでの最短距離を算出する
            ResultContainer answer = ResultContainer.Empty;

            // 移動していないユニットなら次の処理へ
            if (s.toIndex.col == from.col && s.toIndex.row == from.row)
            {
                continue;
            }

            int len = SearchNearMoveUnitLength(s.toIndex.col, s.toIndex.row, units, s.unit.Stand);
            if (len < 0)
            {
                continue;
            }

            // answer is reset for each seed, so this branch is always taken and every searched
            // move with an opposing unit on the board is added, whatever its distance.
            if (answer.IsEmpty || len < answer.len)
            {
                answer = new ResultContainer(len);
                answer.Attach(s);
            }
            else if (len == answer.len)
            {
                answer.Attach(s);
            }


            // 解答が出ているならリストに結合する
            if (!answer.IsEmpty)
            {
                if (results == null)
                {
                    results = new List<GameAIResult>();
                }

                foreach (GameAIResult result in answer.results)
                {
                    results.Add(result);
                }
            }
        }

        return results == null ? null : results.ToArray();
    }

    /// <summary>
    /// 最も遠い位置にいるユニットを絞り込む
    /// </summary>
    private GameAISeed[] SearchFarMoveUnits(GameAISeed[] seeds, AIUnit[,] units)
    {
        // maxLength starts at 0, so the first seed that sees an opposing unit sets or ties it;
        // seeds that cannot reach another cell or see no opposing unit are skipped. Example:
        // nearest distances 3, 5 and 5 keep the two seeds at 5.
        int maxLength = 0;
        List<GameAISeed> best = new List<GameAISeed>();

        // 距離算出
        foreach (GameAISeed seed in seeds)
        {
            GameUtility.Number2 cIndex = GetCurrentIndex(seed.unit.Uid, units);
            if (!CanMove(seed, units, cIndex))
            {
                continue;
            }

            // 最も近いユニットとの距離算出
            int length = -1;
            // Nearest distance from the current anchor to any cell of another stand; every cell of
            // a large opposing unit counts, not only its anchor.
            for (int col = 0; col < GameUtility.FIELD_COL; col++)
            {
                for (int row = 0; row < GameUtility.FIELD_ROW; row++)
                {
                    AIUnit unit = units[col, row];
                    if (unit == null || unit.unit.Stand == seed.unit.Stand)
                    {
                        continue;
                    }

                    // 同陣営なら無視
                    int len = GetLength(cIndex.col, cIndex.row, col, row);
                    if (length < 0 || len < length)
                    {
                        length = len;
                    }
                }
            }

            if (length < 0)
            {
                continue;
            }

            if (length > maxLength)
            {
                best.Clear();
                best.Add(seed);
                maxLength = length;
            }
            else if (length == maxLength)
            {
                best.Add(seed);
            }
        }
        return best.ToArray();
    }

    /// <summary>
    /// True as soon as any cell other than the current anchor passes IsInMoveArea, so a seed whose
    /// range holds only its own cell is never moved.
    /// </summary>
    private bool CanMove(GameAISeed seed, AIUnit[,] units, GameUtility.Number2 cIndex)
    {
        for (int col = 0; col < GameUtility.FIELD_COL; col++)
        {
            for (int row = 0; row < GameUtility.FIELD_ROW; row++)
            {
                if (col == cIndex.col && row == cIndex.row)
                {
                    continue;
                }

                if (IsInMoveArea(col, row, seed.moveRange, seed.unit.Size))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same selection as the seed overload, but the position is the move's fromIndex, and a move
    /// counts as movable only when its destination differs.
    /// </summary>
    private GameAIResult[] SearchFarMoveUnits(GameAIResult[] seeds, AIUnit[,] units)
    {
        int maxLength = 0;
        List<GameAIResult> best = new List<GameAIResult>();

        // 距離算出
        foreach (GameAIResult seed in seeds)
        {
            GameUtility.Number2 cIndex = seed.fromIndex;
            if (!CanMove(seed))
            {
                continue;
            }

            // 最も近いユニットとの距離算出
            int length = -1;
            for (int col = 0; col < GameUtility.FIELD_COL; col++)
            {
                for (int row = 0; row < GameUtility.FIELD_ROW; row++)
                {
                    AIUnit unit = units[col, row];
                    if (unit == null || unit.unit.Stand == seed.unit.Stand)
                    {
                        continue;
                    }

                    // 同陣営なら無視
                    int len = GetLength(cIndex.col, cIndex.row, col, row);
                    if (length < 0 || len < length)
                    {
                        length = len;
                    }
                }
            }

            if (length < 0)
            {
                continue;
            }

            if (length > maxLength)
            {
                best.Clear();
                best.Add(seed);
                maxLength = length;
            }
            else if (length == maxLength)
            {
                best.Add(seed);
            }
        }
        return best.ToArray();
    }

    /// <summary>
    /// Compares anchor cells only.
    /// </summary>
    private bool CanMove(GameAIResult seed)
    {

        if (seed.fromIndex.col == seed.toIndex.col && seed.fromIndex.row == seed.toIndex.row)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 最も近い位置にいるユニットと自分の距離を調べる
    /// </summary>
    private int SearchNearMoveUnitLength(int fCol, int fRow, AIUnit[,] units, GameUtility.UnitStand stand)
    {
        // -1 until a unit of another stand is found; afterwards it holds the smallest Manhattan
        // distance from (fCol,fRow) to any cell such a unit occupies.
        int value = -1;
        for (int col = 0; col < GameUtility.FIELD_COL; col++)
        {
            for (int row = 0; row < GameUtility.FIELD_ROW; row++)
            {
                AIUnit unit = units[col, row];
                if (unit == null || unit.unit.Stand == stand)
                {
                    continue;
                }

                int length = GetLength(fCol, fRow, col, row);
                if (value < 0 || length < value)
                {
                    value = length;
                }
            }
        }
        return value;
    }

    /// <summary>
    /// 距離を調べる
    /// </summary>
    private int GetLength(int fCol, int fRow, int tCol, int tRow)
    {
        // Manhattan distance: from (2,3) to (5,1) gives 3 + 2 = 5.
        return Mathf.Abs(tCol - fCol) + Mathf.Abs(tRow - fRow);
    }

    /// <summary>
    /// Best distance found so far, with every move reaching it; Empty has no list, so Attach is
    /// only called on a container made by the constructor.
    /// </summary>
    private struct ResultContainer
    {
        public List<GameAIResult> results;
        public int len;

        private bool isEmpty;

        public ResultContainer(int len)
        {
            this.len = len;
            this.results = new List<GameAIResult>();
            isEmpty = false;
        }

        public void Attach(GameAIResult result)
        {
            results.Add(result);
        }

        public static ResultContainer Empty
        {
            get
            {
                ResultContainer container;
                container.results = null;
                container.len = 0;
                container.isEmpty = true;
                return container;
            }
        }

        public bool IsEmpty {
            get {
                return isEmpty;
            }
        }
    }
}

/// <summary>
/// Item strategy: keeps the moves after which the most item cells are covered by units.
/// </summary>
public sealed class GameAIItem : GameAI
{
    public GameAIItem()
        : base()
    {
    }

    /// <summary>
    /// Every cell IsInMoveArea accepts is tried, the current anchor included, and counts are
    /// compared across all seeds, so the result holds the best moves of any unit.
    /// </summary>
    public override GameAIResult[] DoAction(GameAISeed[] seeds, AIUnit[,] units, bool[,] items)
    {

        ResultContainer answer = ResultContainer.Empty;

        foreach (GameAISeed s in seeds)
        {
            // 現在の位置情報を取得する
            GameUtility.Number2 from = GetCurrentIndex(s.unit.Uid, units);

            for (int x = 0; x < GameUtility.FIELD_COL; x++)
            {
                for (int y = 0; y < GameUtility.FIELD_ROW; y++)
                {
                    if (!IsInMoveArea(x, y, s.moveRange, s.unit.Size))
                    {
                        continue;
                    }

                    // ダミー配列を作成
                    AIUnit[,] dummy = CopyUnits(units);
                    // Applied to a fresh copy, so each candidate starts from the caller's layout
                    // rather than from the previous candidate.
                    GameAI.MoveUnits(dummy, from.col, from.row, x, y, s.unit.Size);

                    int number = 0;
                    // number covers the whole board, so item cells already under other units add
                    // the same amount to every candidate.
                    Search(dummy, items, ref number);

                    // A move that covers no item never opens the container; after that, equal
                    // counts append and higher counts replace the list. Example: counts 0, 2, 1, 2
                    // keep the second and fourth moves.
                    if (answer.IsEmpty)
                    {
                        if (number > 0)
                        {
                            answer = new ResultContainer(number);
                            answer.Attach(new GameAIResult(s.unit, from.col, from.row, x, y));
                        }
                    }
                    else if (answer.num == number)
                    {
                        answer.Attach(new GameAIResult(s.unit, from.col, from.row, x, y));
                    }
                    else if (number > answer.num)
                    {
                        answer = new ResultContainer(number);
                        answer.Attach(new GameAIResult(s.unit, from.col, from.row, x, y));
                    }
                }
            }
        }
        return answer.IsEmpty ? null : answer.results.ToArray();
    }

    /// <summary>
    /// Scores each given move the same way on its own copy of the grid; moves that leave the unit
    /// in place are scored too.
    /// </summary>
    public override GameAIResult[] DoAction(GameAIResult[] seeds, AIUnit[,] units, bool[,] items)
    {
        ResultContainer answer = ResultContainer.Empty;

        foreach (GameAIResult s in seeds)
        {
            // ダミー配列を作成
            AIUnit[,] dummy = CopyUnits(units);
            GameAI.MoveUnits(dummy, s.fromIndex.col, s.fromIndex.row, s.toIndex.col, s.toIndex.row, s.unit.Size);

            int number = 0;
            Search(dummy, items, ref number);

            if (answer.IsEmpty)
            {
                if (number > 0)
                {
                    answer = new ResultContainer(number);
                    answer.Attach(s);
                }
            }
            else if (answer.num == number)
            {
                answer.Attach(s);
            }
            else if (number > answer.num)
            {
                answer = new ResultContainer(number);
                answer.Attach(s);
            }
        }

        return answer.IsEmpty ? null : answer.results.ToArray();
    }

    /// <summary>
    /// アイテムを取得したかを調べる
    /// </summary>
    /// <param name="units">ユニットの状態</param>
    /// <param name="items">アイテムの状態</param>
    /// <param name="num">取得した個数</param>
    private void Search(AIUnit[,] units, bool[,] items, ref int num)
    {
        GameUtility.Number2 number = GameUtility.Number2.Empty;
        // Counts cells, not units: a 2x2 unit over two item cells adds 2, and units of any stand
        // count. It adds to num without resetting it, so callers pass 0.
        for (int col = 0; col < GameUtility.FIELD_COL; col++)
        {
            for (int row = 0; row < GameUtility.FIELD_ROW; row++)
            {
                AIUnit unit = units[col, row];
                if (units[col, row] == null || !items[col, row])
                {
                    continue;
                }
                num++;
            }
        }
    }

    /// <summary>
    /// Same shape as the approach container, keyed by the covered-item count; a count of 0 is never
    /// stored.
    /// </summary>
    private struct ResultContainer
    {
        public List<GameAIResult> results;
        public int num;

        private bool isEmpty;

        public ResultContainer(int num)
        {
            this.num = num;
            this.results = new List<GameAIResult>();
            isEmpty = false;
        }

        public void Attach(GameAIResult result)
        {
            results.Add(result);
        }

        public static ResultContainer Empty
        {
            get
            {
                ResultContainer container;
                container.results = null;
                container.num = 0;
                container.isEmpty = true;
                return container;
            }
        }

        public bool IsEmpty {
            get {
                return isEmpty;
            }
        }
    }
}

/// <summary>
/// Kill strategy: keeps the moves after which the most Player units would take expected damage at
/// least equal to their Hp from adjacent Enemy units.
/// </summary>
public sealed class GameAIKillUnit : GameAI
{
    public GameAIKillUnit()
        : base()
    {
    }

    public override GameAIResult[] DoAction(GameAISeed[] seeds, AIUnit[,] units, bool[,] items)
    {
        ResultContainer answer = ResultContainer.Empty;

        foreach (GameAISeed s in seeds)
        {
            // 現在の位置情報を取得する
            GameUtility.Number2 from = GetCurrentIndex(s.unit.Uid, units);

            // Each accepted cell, current anchor included, is tried on a fresh copy of the grid,
            // and the count is taken over the whole board, not only around the moved unit.
            for (int x = 0; x < GameUtility.FIELD_COL; x++)
            {
                for (int y = 0; y < GameUtility.FIELD_ROW; y++)
                {
                    if (!IsInMoveArea(x, y, s.moveRange, s.unit.Size))
                    {
                        continue;
                    }

                    // ダミー配列を作成
                    AIUnit[,] dummy = CopyUnits(units);
                    GameAI.MoveUnits(dummy, from.col, from.row, x, y, s.unit.Size);

                    int number = Search(dummy);

                    // A move that defeats no one is skipped; the other cells are still tried.
                    if (number < 1)
                    {
                        continue;
                    }

                    // A higher count replaces the list and an equal count appends. Example: counts
                    // 1, 2, 2 keep the last two moves.
                    if (answer.IsEmpty || number > answer.count)
                    {
                        answer = new ResultContainer(number);
                        answer.Attach(new GameAIResult(s.unit, from.col, from.row, x, y));
                    }
                    else if (number == answer.count)
                    {
                        answer.Attach(new GameAIResult(s.unit, from.col, from.row, x, y));
                    }
                }
            }
        }
        return answer.IsEmpty ? null : answer.results.ToArray();
    }

    /// <summary>
    /// Scores given moves the same way, each on its own copy; the best count across all of them
    /// wins.
    /// </summary>
    public override GameAIResult[] DoAction(GameAIResult[] seeds, AIUnit[,] units, bool[,] items)
    {
        ResultContainer answer = ResultContainer.Empty;

        foreach (GameAIResult s in seeds)
        {
            // ダミー配列を作成
            AIUnit[,] dummy = CopyUnits(units);
            GameAI.MoveUnits(dummy, s.fromIndex.col, s.fromIndex.row, s.toIndex.col, s.toIndex.row, s.unit.Size);

            int number = Search(dummy);

            // A move that defeats no one is skipped; the other moves are still tried.
            if (number < 1)
            {
                continue;
            }

            if (answer.IsEmpty || number > answer.count)
            {
                answer = new ResultContainer(number);
                answer.Attach(s);
            }
            else if (number == answer.count)
            {
                answer.Attach(s);
            }
        }

        return answer.IsEmpty ? null : answer.results.ToArray();
    }

    /// <summary>
    /// 倒せる数を調べる
    /// </summary>
    private int Search(AIUnit[,] units)
    {
        // The eight neighbours of a Player anchor, from (-1,-1) to (1,1).
        int[,] offset = new int[,] { { -1, -1 }, { -1, 0 }, { -1, 1 }, { 0, -1 }, { 0, 1 }, { 1, -1 }, { 1, 0 }, { 1, 1 } };

        // calc[i] is (1 - offset[i,0], 1 - offset[i,1]), the Player's place in the neighbour's 3x3
        // attack range with the neighbour itself at [1,1]. Example: a neighbour at offset (-1,0),
        // one column lower, reads atkRange[2,1], the cell one column higher than itself.
        int[,] calc = new int[,] { { 2, 2 }, { 2, 1 }, { 2, 0 }, { 1, 2 }, { 1, 0 }, { 0, 2 }, { 0, 1 }, { 0, 0 } };

        int num = 0;

        // 敵ユニットのねらえるマスを調べる
        for (int col = 0; col < GameUtility.FIELD_COL; col++)
        {
            for (int row = 0; row < GameUtility.FIELD_ROW; row++)
            {
                AIUnit unit = units[col, row];
                // Only Player anchors are checked, so each Player unit is counted at most once,
                // against the damage summed over all its neighbours.
                if (unit == null || unit.index != 0 || unit.unit.Stand != GameUtility.UnitStand.Player)
                {
                    continue;
                }

                UnitController n = unit.unit;

                int value = 0;
                for (int i = 0; i < 8; i++)
                {
                    int aCol = col + offset[i, 0];
                    int aRow = row + offset[i, 1];

                    if (!GameUtility.IsInArea(aCol, aRow))
                    {
                        continue;
                    }

                    AIUnit target = units[aCol, aRow];
                    // Paralysed enemies cannot attack and add no damage, as in the other AI
                    // searches.
                    if (target == null || target.unit.Stand != GameUtility.UnitStand.Enemy || (target.unit.Status & (int)BuffType.Paralysis) > 0)
                    {
                        continue;
                    }

                    // Read with indexes 0 to 2 only, so the range must be at least 3x3.
                    int[,] atkRange = target.GetAtkRange();
                    if (atkRange[calc[i, 0], calc[i, 1]] > 0)
                    {
                        value += target.unit.GetExpectDmg(n.Attr, n.Sub1Attr, n.Sub1AttrLv, n.Sub2Attr, n.Sub2AttrLv);
                    }
                }

                // Example: neighbours expecting 40 and 35 damage against Hp 70 give 75, so this
                // unit counts as defeated.
                if (value >= n.Hp)
                {
                    num++;
                }
            }
        }
        return num;
    }

    /// <summary>
    /// Same container shape as the others, keyed by the number of Player units defeated.
    /// </summary>
    private struct ResultContainer
    {
        public List<GameAIResult> results;
        public int count;

        private bool isEmpty;

        public ResultContainer(int count)
        {
            this.count = count;
            this.results = new List<GameAIResult>();
            isEmpty = false;
        }

        public void Attach(GameAIResult result)
        {
            results.Add(result);
        }

        public static ResultContainer Empty
        {
            get
            {
                ResultContainer container;
                container.results = null;
                container.count = 0;
                container.isEmpty = true;
                return container;
            }
        }

        public bool IsEmpty {
            get {
                return isEmpty;
            }
        }
    }
}
