/*
 * Picks the moves that let enemies gang up on player units best. Each candidate, every destination
 * in range for each seed or each given result, is simulated with CopyUnits and MoveUnits. Search
 * then checks every Player unit for adjacent enemies able to hit it, giving three numbers: the
 * largest attacker count on one unit, the number of units attacked and the summed expected damage.
 * ResultContainer keeps the best of these with its ties, or null is returned when no move deals
 * damage.
 */
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// 行動AI：コンボ攻撃（必須） 与ダメージ合計が最大かつ複数攻撃が可能な結果を選択
/// </summary>
public sealed class GameAIMaxCombo : GameAI
{
	#region rule
	/// <summary>
	/// 説明文は上手い攻撃
	/// それっぽく見える
	/// 並んで向かったりしようとしない
	/// 頑張って移動はすんな
	/// ダメージ重視で移動しようとしてコンボが少ないパターンが良くない
	/// コンボする殴る攻撃の効率が良くなる位置で停止する
	/// </summary>
	#endregion
	/// <summary>
	/// 行動
	/// </summary>
	public override GameAIResult[] DoAction( GameAISeed[] seeds, AIUnit[,] units, bool[,] items )
	{
		ResultContainer container = ResultContainer.Empty;
		foreach( GameAISeed seed in seeds ) {
			GameUtility.Number2 current = GetCurrentIndex( seed.unit.Uid, units );
			for( int n = 0; n < GameUtility.FIELD_COL; n++ ) {
				for( int m = 0; m < GameUtility.FIELD_ROW; m++ ) {
					if( IsInMoveArea( n, m, seed.moveRange, seed.unit.Size ) == false ) continue;
					AIUnit[,] temp_units = CopyUnits( units );
					GameAI.MoveUnits( temp_units, current.col, current.row, n, m, seed.unit.Size );
					int dmg = 0, combo = 0, count = 0;
					Search( temp_units, ref dmg, ref combo, ref count );
					// Only a move with damage starts the container. Ranking is combo, then count,
					// then dmg: against a best of combo 2, count 1, dmg 400, a move with combo 2,
					// count 2, dmg 100 replaces it, combo 2, count 1, dmg 500 also replaces it,
					// and any move with combo 1 is ignored.
					if( container.IsEmpty == true ) {
						if( dmg > 0 ) {
							container = new ResultContainer( dmg, combo, count );
							container.Attach( new GameAIResult( seed.unit, current.col, current.row, n, m ) );
						}
					}
					else if( container.combo == combo && container.count == count && container.dmg == dmg ) {
						// 一緒
						container.Attach( new GameAIResult( seed.unit, current.col, current.row, n, m ) );
					}
					else if( combo > container.combo || ( combo == container.combo && count > container.count ) || ( combo == container.combo && count == container.count && dmg > container.dmg ) ) {
						// より高いコンボ
						container = new ResultContainer( dmg, combo, count );
						container.Attach( new GameAIResult( seed.unit, current.col, current.row, n, m ) );
					}
				}
			}
		}
		return container.IsEmpty ? null : container.results.ToArray();
	}
	/// <summary>
	/// 行動
	/// </summary>
	public override GameAIResult[] DoAction( GameAIResult[] seeds, AIUnit[,] units, bool[,] items )
	{
		ResultContainer container = ResultContainer.Empty;
		foreach( GameAIResult seed in seeds ) {
			AIUnit[,] temp_units = CopyUnits( units );
			// Given moves are replayed and ranked the same way.
			GameAI.MoveUnits( temp_units, seed.fromIndex.col, seed.fromIndex.row, seed.toIndex.col, seed.toIndex.row, seed.unit.Size );
			int dmg = 0, combo = 0, count = 0;
			Search( temp_units, ref dmg, ref combo, ref count );
			if( container.IsEmpty == true ) {
				if( dmg > 0 ) {
					container = new ResultContainer( dmg, combo, count );
					container.Attach( seed );
				}
			}
			else if( container.combo == combo && container.count == count && container.dmg == dmg ) {
				// 一緒
				container.Attach( seed );
			}
			else if( combo > container.combo || ( combo == container.combo && count > container.count ) || ( combo == container.combo && count == container.count && dmg > container.dmg ) ) {
				// より高いコンボ
				container = new ResultContainer( dmg, combo, count );
				container.Attach( seed );
			}
		}
		return container.IsEmpty ? null : container.results.ToArray();
	}
	/// <summary>
	/// 探索
	/// </summary>
	private void Search( AIUnit[,] units, ref int dmg, ref int combo, ref int count )
	{
		// table2 is 1 minus each table1 offset, the neighbour's attack-range cell that points back
		// at the player unit.
		int[,] table1 = new int[,] { { -1, -1 }, { -1, 0 }, { -1, 1 }, { 0, -1 }, { 0, 1 }, { 1, -1 }, { 1, 0 }, { 1, 1 } };
		int[,] table2 = new int[,] { { 2, 2 }, { 2, 1 }, { 2, 0 }, { 1, 2 }, { 1, 0 }, { 0, 2 }, { 0, 1 }, { 0, 0 } };
		for( int n = 0; n < GameUtility.FIELD_COL; n++ ) {
			for( int m = 0; m < GameUtility.FIELD_ROW; m++ ) {
				AIUnit temp = units[n, m];
				// Every Player unit at an index-0 entry is checked, not just one with Leader set;
				// leader names that unit.
				if( temp == null || temp.index != 0 || temp.unit.Stand != GameUtility.UnitStand.Player ) continue;
				UnitController leader = temp.unit;
				int combo_count = 0;
				for( int i = 0; i < 8; i++ ) {
					int ncol = n + table1[i, 0];
					int nrow = m + table1[i, 1];
					if( GameUtility.IsInArea( ncol, nrow ) == false ) continue;
					AIUnit nunit = units[ncol, nrow];
					// Enemies whose Status has bit 512 set are skipped.
					if( nunit == null || nunit.unit.Stand != GameUtility.UnitStand.Enemy || ( nunit.unit.Status & 512 ) > 0 ) continue;
					int[,] wrange = nunit.GetAtkRange();
					if( wrange[table2[i, 0], table2[i, 1]] > 0 ) {
						dmg += nunit.unit.GetExpectDmg( leader.Attr, leader.Sub1Attr, leader.Sub1AttrLv, leader.Sub2Attr, leader.Sub2AttrLv );
						combo_count++;
					}
				}
				// dmg sums over all player units while combo keeps the largest per-unit count:
				// units hit by 2 and 1 enemies give combo 2, count 2, and dmg holding both units'
				// expected damage.
				if( combo_count > 0 ) count++;
				if( combo_count > combo ) combo = combo_count;
			}
		}
	}
	/// <summary>
	/// データ構造体
	/// </summary>
	private struct ResultContainer
	{
		/// <summary>
		/// dmg, combo and count are the score all attached results share; results is null in Empty,
		/// so Attach must only follow the constructor.
		/// </summary>
		public List<GameAIResult> results;
		public int dmg;
		public int combo;
		public int count;

		public ResultContainer( int dmg, int combo, int count )
		{
			this.dmg = dmg;
			this.combo = combo;
			this.count = count;
			this.results = new List<GameAIResult>();
			this.isEmpty = false;
		}
		public void Attach( GameAIResult result )
		{
			this.results.Add( result );
		}
		public static ResultContainer Empty { get { ResultContainer container; container.results = null; container.dmg = 0; container.combo = 0; container.count = 0; container.isEmpty = true; return container; } }
		public bool IsEmpty { get { return this.isEmpty; } }
		private bool isEmpty;
	}
}
