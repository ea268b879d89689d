/*
 * Picks the moves that let enemies next to the player leader hit it hardest. Each overload
 * simulates candidate moves on a board from CopyUnits and MoveUnits: every destination
 * IsInMoveArea allows for each seed, or the given results. Search then scores each move by the
 * number of attackers and their expected damage. ResultContainer keeps the best score with every
 * move that ties it, and null is returned when nothing scores above zero.
 */
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// 行動AI：リーダー攻撃（必須） 与ダメージが一番大きい結果を選択
/// </summary>
public sealed class GameAILeader : GameAI
{
	#region rule
	/// <summary>
	/// 滞在先の味方ユニットリーダーキャラを攻撃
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
					int dmg = 0, combo = 0;
					Search( temp_units, ref dmg, ref combo );
					// A 0/0 move never starts the container. Combo ranks first, then damage:
					// against a best of combo 1, dmg 300, a move with combo 2, dmg 100 replaces
					// it, combo 1, dmg 500 also replaces it, and combo 1, dmg 300 is attached as a
					// tie.
					if( container.IsEmpty == true ) {
						if( dmg > 0 || combo > 0 ) {
							container = new ResultContainer( dmg, combo );
							container.Attach( new GameAIResult( seed.unit, current.col, current.row, n, m ) );
						}
					}
					else if( container.combo == combo && container.dmg == dmg ) {
						container.Attach( new GameAIResult( seed.unit, current.col, current.row, n, m ) );
					}
					else if( combo > container.combo || ( combo == container.combo && dmg > container.dmg ) ) {
						container = new ResultContainer( dmg, combo );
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
			// Given results are replayed from their from and to cells and ranked the same way.
			GameAI.MoveUnits( temp_units, seed.fromIndex.col, seed.fromIndex.row, seed.toIndex.col, seed.toIndex.row, seed.unit.Size );
			int dmg = 0, combo = 0;
			Search( temp_units, ref dmg, ref combo );
			if( container.IsEmpty == true ) {
				if( dmg > 0 || combo > 0 ) {
					container = new ResultContainer( dmg, combo );
					container.Attach( seed );
				}
			}
			else if( container.combo == combo && container.dmg == dmg ) {
				container.Attach( seed );
			}
			else if( combo > container.combo || ( combo == container.combo && dmg > container.dmg ) ) {
				container = new ResultContainer( dmg, combo );
				container.Attach( seed );
			}
		}
		return container.IsEmpty ? null : container.results.ToArray();
	}
	/// <summary>
	/// 探索
	/// </summary>
	private void Search( AIUnit[,] units, ref int dmg, ref int combo )
	{
		GameUtility.Number2 index = GameUtility.Number2.Empty;
		// The outer loop stops once index is set, because the break only leaves the inner loop, so
		// the first Player unit with Leader set at an index-0 entry is used; with none, dmg and
		// combo stay as passed.
		for( int n = 0; n < GameUtility.FIELD_COL && index.IsEmpty == true; n++ ) {
			for( int m = 0; m < GameUtility.FIELD_ROW; m++ ) {
				AIUnit temp = units[n, m];
				if( temp == null || temp.index != 0 ) continue;
				if( temp.unit.Stand == GameUtility.UnitStand.Player && temp.unit.Leader == true ) {
					index = new GameUtility.Number2( n, m );
					break;
				}
			}
		}
		if( index.IsEmpty == true ) return;
		// table1 holds the eight offsets from the leader; table2 is 1 minus each, the cell of the
		// neighbour's 3x3 attack range that points back at it, e.g. offset (-1, 0) gives (2, 1),
		// which is direction (+1, 0).
		int[,] table1 = new int[,] { { -1, -1 }, { -1, 0 }, { -1, 1 }, { 0, -1 }, { 0, 1 }, { 1, -1 }, { 1, 0 }, { 1, 1 } };
		int[,] table2 = new int[,] { { 2, 2 }, { 2, 1 }, { 2, 0 }, { 1, 2 }, { 1, 0 }, { 0, 2 }, { 0, 1 }, { 0, 0 } };
		UnitController leader = units[index.col, index.row].unit;
		for( int n = 0; n < 8; n++ ) {
			int ncol = index.col + table1[n, 0];
			int nrow = index.row + table1[n, 1];
			if( GameUtility.IsInArea( ncol, nrow ) == false ) continue;
			AIUnit temp = units[ncol, nrow];
			// Enemies whose Status has bit 512 set cannot count.
			if( temp == null || temp.unit.Stand != GameUtility.UnitStand.Enemy || ( temp.unit.Status & 512 ) > 0 ) continue;
			int[,] wrange = temp.GetAtkRange();
			// Any positive range in that direction counts, since the neighbour is adjacent; each
			// hit adds one to combo and its expected damage against the leader's attributes to
			// dmg.
			if( wrange[table2[n, 0], table2[n, 1]] > 0 ) {
				dmg += temp.unit.GetExpectDmg( leader.Attr, leader.Sub1Attr, leader.Sub1AttrLv, leader.Sub2Attr, leader.Sub2AttrLv );
				combo++;
			}
		}
	}
	/// <summary>
	/// データ構造体
	/// </summary>
	private struct ResultContainer
	{
		/// <summary>
		/// results is null in Empty, so Attach must only follow the constructor; dmg and combo are
		/// the score every attached result shares.
		/// </summary>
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
