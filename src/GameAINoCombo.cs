/*
 * Sorts candidate moves by how many adjacent enemies can hit a single player unit, and returns one
 * group. Each candidate, every in-range destination for each seed or each given result, is
 * simulated with CopyUnits and MoveUnits and scored by Search. Moves where the most attackers on
 * any one unit is exactly one go to container1, moves with no attack to container2, and the rest
 * to container3. The first non-empty container in that order is returned, or null when there were
 * no candidates.
 */
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// 行動AI：攻撃のみ（必須） 連続攻撃を避ける行動
/// </summary>
public sealed class GameAINoCombo : GameAI
{
	#region rule
	/// <summary>
	/// 複数攻撃が想定される結果は除外
	/// 一人攻撃（攻撃されない場合もBoth）かダメージ量が最も低い結果を行動対象とする
	/// Both（自分が敵に複数から攻撃される結果が無い場合が出ない限りは回避できないものはスルー）
	/// </summary>
	#endregion
	/// <summary>
	/// 行動
	/// </summary>
	public override GameAIResult[] DoAction( GameAISeed[] seeds, AIUnit[,] units, bool[,] items )
	{
		// The three containers are filled in one pass and only compared at the end, so an early
		// attack-free move still loses to any later single-attacker move.
		ResultContainer container1 = ResultContainer.Empty;
		ResultContainer container2 = ResultContainer.Empty;
		ResultContainer container3 = ResultContainer.Empty;
		foreach( GameAISeed seed in seeds ) {
			GameUtility.Number2 current = GetCurrentIndex( seed.unit.Uid, units );
			for( int n = 0; n < GameUtility.FIELD_COL; n++ ) {
				for( int m = 0; m < GameUtility.FIELD_ROW; m++ ) {
					if( IsInMoveArea( n, m, seed.moveRange, seed.unit.Size ) == false ) continue;
					AIUnit[,] temp_units = CopyUnits( units );
					GameAI.MoveUnits( temp_units, current.col, current.row, n, m, seed.unit.Size );
					int dmg = 0, combo = 0;
					Search( temp_units, ref dmg, ref combo );
					// Among single-attacker moves the highest damage wins: with a best of dmg 200,
					// another dmg 200 is attached, dmg 350 replaces it and dmg 150 is ignored.
					if( combo == 1 ) {
						// 連続攻撃回避はコンボが無い行動の時だけでいい
						if( container1.IsEmpty == true ) {
							container1 = new ResultContainer( dmg, combo );
							container1.Attach( new GameAIResult( seed.unit, current.col, current.row, n, m ) );
						}
						else if( container1.dmg == dmg ) {
							container1.Attach( new GameAIResult( seed.unit, current.col, current.row, n, m ) );
						}
						else if( dmg > container1.dmg ) {
							container1 = new ResultContainer( dmg, combo );
							container1.Attach( new GameAIResult( seed.unit, current.col, current.row, n, m ) );
						}
					}
					else if( combo < 1 ) {
						// 最初はアタック回避したパターン
						if( container2.IsEmpty == true ) {
							// combo 0 means no attack hit, so dmg is 0 as well and every such move
							// is simply collected.
							container2 = new ResultContainer( dmg, combo );
							container2.Attach( new GameAIResult( seed.unit, current.col, current.row, n, m ) );
						}
						else {
							container2.Attach( new GameAIResult( seed.unit, current.col, current.row, n, m ) );
						}
					}
					else {
						// combo「1以上」数が最小値で攻撃ダメージが最小の組み合わせに絞る
						if( container3.IsEmpty == true ) {
							// Multi-attacker moves keep the fewest attackers, then the least
							// damage: against combo 2, dmg 300, a move with combo 2, dmg 250
							// replaces it, any combo 3 is ignored and combo 2, dmg 300 is
							// attached.
							container3 = new ResultContainer( dmg, combo );
							container3.Attach( new GameAIResult( seed.unit, current.col, current.row, n, m ) );
						}
						else if( container3.combo == combo && container3.dmg == dmg ) {
							container3.Attach( new GameAIResult( seed.unit, current.col, current.row, n, m ) );
						}
						else if( combo < container3.combo || ( combo == container3.combo && dmg < container3.dmg ) ) {
							container3 = new ResultContainer( dmg, combo );
							container3.Attach( new GameAIResult( seed.unit, current.col, current.row, n, m ) );
						}
					}
				}
			}
		}
		// Priority is single attacker, then none, then the least-bad gang-up.
		if( container1.IsEmpty == false ) return container1.results.ToArray();
		if( container2.IsEmpty == false ) return container2.results.ToArray();
		if( container3.IsEmpty == false ) return container3.results.ToArray();
		return null;
	}
	/// <summary>
	/// 行動
	/// </summary>
	public override GameAIResult[] DoAction( GameAIResult[] seeds, AIUnit[,] units, bool[,] items )
	{
		ResultContainer container1 = ResultContainer.Empty;
		ResultContainer container2 = ResultContainer.Empty;
		ResultContainer container3 = ResultContainer.Empty;
		foreach( GameAIResult seed in seeds ) {
			AIUnit[,] temp_units = CopyUnits( units );
			// Given moves are replayed and sorted into the same three groups.
			GameAI.MoveUnits( temp_units, seed.fromIndex.col, seed.fromIndex.row, seed.toIndex.col, seed.toIndex.row, seed.unit.Size );
			int dmg = 0, combo = 0;
			Search( temp_units, ref dmg, ref combo );
			if( combo == 1 ) {
				// 連続攻撃回避はコンボが無い行動の時だけでいい
				if( container1.IsEmpty == true ) {
					container1 = new ResultContainer( dmg, combo );
					container1.Attach( seed );
				}
				else if( container1.dmg == dmg ) {
					container1.Attach( seed );
				}
				else if( dmg > container1.dmg ) {
					container1 = new ResultContainer( dmg, combo );
					container1.Attach( seed );
				}
			}
			else if( combo < 1 ) {
				// 最初はアタック回避したパターン
				if( container2.IsEmpty == true ) {
					container2 = new ResultContainer( dmg, combo );
					container2.Attach( seed );
				}
				else {
					container2.Attach( seed );
				}
			}
			else {
				// comboより数「1以上」が最小値で攻撃ダメージが最小の組み合わせに絞る
				if( container3.IsEmpty == true ) {
					container3 = new ResultContainer( dmg, combo );
					container3.Attach( seed );
				}
				else if( container3.combo == combo && container3.dmg == dmg ) {
					container3.Attach( seed );
				}
				else if( combo < container3.combo || ( combo == container3.combo && dmg < container3.dmg ) ) {
					container3 = new ResultContainer( dmg, combo );
					container3.Attach( seed );
				}
			}
		}
		if( container1.IsEmpty == false ) return container1.results.ToArray();
		if( container2.IsEmpty == false ) return container2.results.ToArray();
		if( container3.IsEmpty == false ) return container3.results.ToArray();
		return null;
	}
	/// <summary>
	/// 探索
	/// </summary>
	private void Search( AIUnit[,] units, ref int dmg, ref int combo )
	{
		// table2 is 1 minus each table1 offset, the neighbour's attack-range cell pointing back at
		// the player unit.
		int[,] table1 = new int[,] { { -1, -1 }, { -1, 0 }, { -1, 1 }, { 0, -1 }, { 0, 1 }, { 1, -1 }, { 1, 0 }, { 1, 1 } };
		int[,] table2 = new int[,] { { 2, 2 }, { 2, 1 }, { 2, 0 }, { 1, 2 }, { 1, 0 }, { 0, 2 }, { 0, 1 }, { 0, 0 } };
		for( int n = 0; n < GameUtility.FIELD_COL; n++ ) {
			for( int m = 0; m < GameUtility.FIELD_ROW; m++ ) {
				AIUnit temp = units[n, m];
				// Every Player unit at an index-0 entry is checked, whatever its Leader flag.
				if( temp == null || temp.index != 0 || temp.unit.Stand != GameUtility.UnitStand.Player ) continue;
				UnitController leader = temp.unit;
				int combo_count = 0;
				for( int i = 0; i < 8; i++ ) {
					int ncol = n + table1[i, 0];
					int nrow = m + table1[i, 1];
					if( GameUtility.IsInArea( ncol, nrow ) == false ) continue;
					AIUnit nunit = units[ncol, nrow];
					if( nunit == null || nunit.unit.Stand != GameUtility.UnitStand.Enemy || ( nunit.unit.Status & 512 ) > 0 ) continue;
					int[,] wrange = nunit.GetAtkRange();
					if( wrange[table2[i, 0], table2[i, 1]] > 0 ) {
						dmg += nunit.unit.GetExpectDmg( leader.Attr, leader.Sub1Attr, leader.Sub1AttrLv, leader.Sub2Attr, leader.Sub2AttrLv );
						combo_count++;
					}
				}
				// dmg sums over all player units but combo is only the largest per-unit count, so
				// two units each hit once give combo 1 with both damages added.
				if( combo_count > combo ) combo = combo_count;
			}
		}
	}
	/// <summary>
	/// Holds one group's shared score and its moves; results is null in Empty, so Attach must only
	/// follow the constructor.
	/// </summary>
	private struct ResultContainer
	{
		public List<GameAIResult> results;
		public int dmg;
		public int combo;

		public ResultContainer( int dmg, int combo )
		{
			this.dmg = dmg;
			this.combo = combo;
			this.results = new List<GameAIResult>();
			this.isEmpty = false;
		}
		public void Attach( GameAIResult result )
		{
			this.results.Add( result );
		}
		public static ResultContainer Empty { get { ResultContainer container; container.results = null; container.dmg = 0; container.combo = 0; container.isEmpty = true; return container; } }
		public bool IsEmpty { get { return this.isEmpty; } }
		private bool isEmpty;
	}
}
