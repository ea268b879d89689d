/*
 * Picks the moves that leave the most enemy attacks landing on non-enemy units. Each candidate,
 * every destination in range for each seed or each given result, is simulated with CopyUnits and
 * MoveUnits, and Search counts the hits. ResultContainer keeps the highest count with its ties;
 * null means no move gave any hit.
 */
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// 行動AI：トータル攻撃数最大 滞在先で攻撃可能な敵が一番多くなる結果を行動対象とする
/// </summary>
public sealed class GameAIMaxAttacker : GameAI
{
	#region rule
	/// <summary>
	/// 最大攻撃対象の滞在先→最大ならばCount加算
	/// とにかく敵に攻撃出来る状態がキープできればいい
	/// 候補地で敵から攻撃される状態が少なければ少ない程いい
	/// </summary>
	#endregion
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
					int count = Search( temp_units );
					// A count of 0 never starts the container; after that an equal count is
					// attached and a higher one replaces it, so counts 2, 3, 3, 1 keep the two
					// moves scoring 3.
					if( container.IsEmpty == true ) {
						if( count > 0 ) {
							container = new ResultContainer( count );
							container.Attach( new GameAIResult( seed.unit, current.col, current.row, n, m ) );
						}
					}
					else if( container.count == count ) {
						container.Attach( new GameAIResult( seed.unit, current.col, current.row, n, m ) );
					}
					else if( count > container.count ) {
						container = new ResultContainer( count );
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
			GameAI.MoveUnits( temp_units, seed.fromIndex.col, seed.fromIndex.row, seed.toIndex.col, seed.toIndex.row, seed.unit.Size );
			// Given moves are replayed and ranked the same way.
			int count = Search( temp_units );
			if( container.IsEmpty == true ) {
				if( count > 0 ) {
					container = new ResultContainer( count );
					container.Attach( seed );
				}
			}
			else if( container.count == count ) {
				container.Attach( seed );
			}
			else if( count > container.count ) {
				container = new ResultContainer( count );
				container.Attach( seed );
			}
		}
		return container.IsEmpty ? null : container.results.ToArray();
	}
	/// <summary>
	/// 探索
	/// </summary>
	private int Search( AIUnit[,] units )
	{
		int count = 0;
		for( int n = 0; n < GameUtility.FIELD_COL; n++ ) {
			for( int m = 0; m < GameUtility.FIELD_ROW; m++ ) {
				AIUnit temp = units[n, m];
				if( temp == null || temp.unit.Stand != GameUtility.UnitStand.Enemy || ( temp.unit.Status & 512 ) > 0 ) continue;
				int[,] wrange = temp.GetAtkRange();
				for( int x = 0; x < 3; x++ ) {
					for( int y = 0; y < 3; y++ ) {
						if( x == 1 && y == 1 ) continue;
						int length = wrange[x, y];
						if( length < 1 ) continue;
						// wrange[x, y] is the hit distance in direction (x-1, y-1) and only the
						// cell exactly that far is tested; enemies flagged by Status bit 512 are
						// skipped, and a unit reached by two enemies adds 2.
						int ncol = n + ( x - 1 ) * length;
						int nrow = m + ( y - 1 ) * length;
						if( GameUtility.IsInArea( ncol, nrow ) == false ) continue;
						AIUnit unit = units[ncol, nrow];
						if( unit == null || unit.unit.Stand == GameUtility.UnitStand.Enemy || unit.unit.Uid == temp.unit.Uid ) continue;
						count++;
					}
				}
			}
		}
		return count;
	}
	/// <summary>
	/// データ構造体
	/// </summary>
	private struct ResultContainer
	{
		/// <summary>
		/// count is the score all attached results share; results is null in Empty, so Attach must
		/// only follow the constructor.
		/// </summary>
		public List<GameAIResult> results;
		public int count;

		public ResultContainer( int count )
		{
			this.count = count;
			this.results = new List<GameAIResult>();
			this.isEmpty = false;
		}
		public void Attach( GameAIResult result )
		{
			this.results.Add( result );
		}
		public static ResultContainer Empty { get { ResultContainer container; container.results = null; container.count = 0; container.isEmpty = true; return container; } }
		public bool IsEmpty { get { return this.isEmpty; } }
		private bool isEmpty;
	}
}
