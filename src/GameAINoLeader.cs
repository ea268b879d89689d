/*
 * Filters candidate moves down to those after which no adjacent enemy can reach the player-stand
 * leader. Each DoAction overload applies one candidate at a time to a grid from CopyUnits via
 * MoveUnits, then calls Search. Search finds the leader and, for each of the eight surrounding
 * enemies whose 3x3 attack range covers the leader's cell, adds GetExpectDmg to a damage total and
 * one to a hit count. Only candidates with zero damage and zero hits are returned. A null result
 * means no candidate qualified or GetPlayerUnitNum reported fewer than two.
 */
using System.Collections.Generic;

public sealed class GameAINoLeader : GameAI
{
    /// -------------------------------------------------------------
    /// Element
    /// -------------------------------------------------------------
    private struct ResultContainer
    {
        public List<GameAIResult> results;
        public int dmg;
        public int combo;

        /// <summary>
        /// Set only by Empty. A constructed container is never empty, so the first qualifying move
        /// switches DoAction from the create branch to the attach branch.
        /// </summary>
        private bool isEmpty;

        public ResultContainer(int dmg, int combo)
        {
            this.dmg = dmg;
            this.combo = combo;
            results = new List<GameAIResult>();
            isEmpty = false;
        }

        public void Attach(GameAIResult result)
        {
            results.Add(result);
        }

        /// <summary>
        /// results is null here, so Attach must not be called until the constructor has replaced
        /// this value.
        /// </summary>
        public static ResultContainer Empty
        {
            get
            {
                ResultContainer temp;
                temp.results = null;
                temp.dmg = 0;
                temp.combo = 0;
                temp.isEmpty = true;

                return temp;
            }
        }

        public bool IsEmpty { get { return isEmpty; } }
    }

    /// -------------------------------------------------------------
    /// Main
    /// -------------------------------------------------------------
    public GameAINoLeader() { }

    public override GameAIResult[] DoAction(GameAISeed[] seeds, AIUnit[,] units, bool[,] items)
    {
        // npc 가 하나면 그냥 움직여
        if (GetPlayerUnitNum(units) < 2) return null;

        ResultContainer container = ResultContainer.Empty;

        foreach (GameAISeed seed in seeds)
        {
            // 유닛의 현재 인덱스 파악
            GameUtility.Number2 current = GetCurrentIndex(seed.unit.Uid, units);

            // Every field cell is tried as a destination for the seed's unit, and IsInMoveArea
            // filters these with the seed's moveRange and the unit's Size.
            for (int i = 0; i < GameUtility.FIELD_COL; ++i)
            {
                for (int j = 0; j < GameUtility.FIELD_ROW; ++j)
                {
                    // 이동하지 못하는 지역
                    if (false == IsInMoveArea(i, j, seed.moveRange, seed.unit.Size)) continue;

                    //=======================================================================================
                    // 해당 위치로 이동했을 경우의 사후 유닛 관계도를 복사
                    AIUnit[,] estimateUnits = CopyUnits(units);

                    // 모의 이동
                    MoveUnits(estimateUnits, current.col, current.row, i, j, seed.unit.Size);

                    int dmg = 0;
                    int combo = 0;
                    // Search only adds into dmg and combo, so both must start at zero for each
                    // candidate.
                    Search(estimateUnits, ref dmg, ref combo);

                    // The first zero-threat move creates the container and later ones are
                    // attached. The result therefore lists every zero-threat cell of every seed in
                    // scan order, and the container's own dmg and combo stay 0.
                    if (container.IsEmpty)
                    {
                        if(dmg == 0 && combo == 0)
                        {
                            container = new ResultContainer(dmg, combo);
                            container.Attach(new GameAIResult(seed.unit, current.col, current.row, i, j));
                        }
                    }
                    else
                    {
                        if (dmg == 0 && combo == 0)
                            container.Attach(new GameAIResult(seed.unit, current.col, current.row, i, j));
                    }
                }
            }
        }

        return container.IsEmpty ? null : container.results.ToArray();
    }

    /// <summary>
    /// Rechecks whole GameAIResult moves built elsewhere and keeps those that leave the leader
    /// unthreatened. Unlike the other overload, it hands seeds back unchanged when GetPlayerUnitNum
    /// is below two.
    /// </summary>
    public override GameAIResult[] DoAction(GameAIResult[] seeds, AIUnit[,] units, bool[,] items)
    {
        // npc 가 하나면 리더유닛을 움직여줘
        if (GetPlayerUnitNum(units) < 2) return seeds;

        // 정답을 담을 배열
        ResultContainer container = ResultContainer.Empty;

        foreach (GameAIResult seed in seeds)
        {
            //=======================================================================================
            // 해당 위치로 이동했을 경우의 사후 유닛 관계도를 복사
            AIUnit[,] estimateUnits = CopyUnits(units);

            // 모의 이동
            MoveUnits(estimateUnits, seed.fromIndex.col, seed.fromIndex.row, seed.toIndex.col, seed.toIndex.row, seed.unit.Size);

            int dmg = 0;
            int combo = 0;
            Search(estimateUnits, ref dmg, ref combo);

            if(container.IsEmpty)
            {
                if (dmg == 0 && combo == 0)
                {
                    container = new ResultContainer(dmg, combo);
                    container.Attach(seed);
                }
            }
            else
            {
                if (dmg == 0 && combo == 0)
                    container.Attach(seed);
            }
        }

        return container.IsEmpty ? null : container.results.ToArray();
    }

    /// -------------------------------------------------------------
    /// Priviate
    /// -------------------------------------------------------------
    private void Search(AIUnit[,] units, ref int dmg, ref int combo)
    {
        // 리더 유닛을 찾는다
        GameUtility.Number2 leaderIndex = GameUtility.Number2.Empty;
        // The inner break only leaves the row loop, and the outer condition stops the column loop
        // once leaderIndex is set. The first match in column-then-row order wins.
        for (int i = 0; i < GameUtility.FIELD_COL && leaderIndex.IsEmpty; ++i)
        {
            for (int j = 0; j < GameUtility.FIELD_ROW; ++j)
            {
                AIUnit units_ = units[i, j];

                if (units_ == null) continue;

                // Only entries whose index is 0 are tested as the leader.
                if (units_.index != 0) continue;

                if (GameUtility.UnitStand.Player == units_.unit.Stand && true == units_.unit.Leader)
                {
                    leaderIndex = new GameUtility.Number2(i, j);
                    break;
                }
            }
        }

        //=======================================================================================
        // 범위 찾기
        int[,] estimateMap =
        {
            { -1,-1},
            { -1, 0},
            { -1, 1},
            {0,-1},
            {0, 1},
            { 1,-1},
            { 1, 0},
            { 1, 1}
        };

        // For neighbour offset i, gives the leader's cell as seen from that neighbour in a 3x3
        // range grid centred on [1,1], that is (1 - dcol, 1 - drow). Example: an enemy at offset
        // (-1, 0) needs atkRange[2, 1] to be positive to reach the leader.
        int[,] estimateMap2 =
        {
            {2, 2},
            {2, 1},
            {2, 0},
            {1, 2},
            {1, 0},
            {0, 2},
            {0, 1},
            {0, 0},
        };

        // 리더가 없으면 찾지 않는다
        if (leaderIndex.IsEmpty) return;
        // Reached only when a leader was found, so this cell holds a unit.
        UnitController leaderUnitController = units[leaderIndex.col, leaderIndex.row].unit;
        for (int i = 0; i < 8; ++i)
        {
            int estimate_Col = leaderIndex.col + estimateMap[i, 0];
            int estimate_Row = leaderIndex.row + estimateMap[i, 1];

            // Offsets past the field edge are skipped before units is indexed.
            if(false == GameUtility.IsInArea(estimate_Col, estimate_Row)) continue;

            AIUnit estimateUnit = units[estimate_Col, estimate_Row];

            // 다른 팀이라면, 생존한 애라면 공격을 고려한다
            if (null == estimateUnit || GameUtility.UnitStand.Enemy != estimateUnit.unit.Stand 
                || 0 < (estimateUnit.unit.Status & 512)) continue;

            // 해당 유닛의 공격 범위를 얻어온다.
            int[,] atkRange = estimateUnit.GetAtkRange();

            // Example: with the leader at (3,3), an enemy at (2,4) is offset (-1,1), which is i =
            // 2, so atkRange[2,0] decides.
            if (atkRange[estimateMap2[i, 0], estimateMap2[i, 1]] > 0)
            {
                // Each enemy that reaches the leader adds its expected damage against the leader's
                // attributes and adds one to combo, so either total being non-zero rejects the
                // move.
                dmg += estimateUnit.unit.GetExpectDmg(
                    leaderUnitController.Attr, leaderUnitController.Sub1Attr, leaderUnitController.Sub1AttrLv, 
                    leaderUnitController.Sub2Attr,leaderUnitController.Sub2AttrLv);

                ++combo;
            }
        }
    }

}
