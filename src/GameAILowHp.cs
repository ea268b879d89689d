/*
 * Picks the moves after which enemies can reach the lowest-HP non-enemy unit, ignoring damage.
 * Each candidate move is simulated on a board from CopyUnits and MoveUnits: every destination in
 * range for each seed, or each given result. Search returns the lowest targeted Hp and how many
 * hits land on that Hp. ResultContainer keeps the best with its ties, and null is returned when no
 * move puts anything in reach.
 */
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// 行動AI：HP減少（必須） 敵の攻撃範囲に入る結果で一番HPが低い味方を行動対象とする
/// </summary>
public sealed class GameAILowHp : GameAI
{
	#region rule
	/// <summary>
	/// 滞在先
	/// 全ての移動経路上の攻撃対象（敵攻撃範囲内味方ユニット等）
	/// ギリギリまで尽くすスタイル。
	/// 現在位置と滞在先から移動経路を移した際に狙われるユニットの内HPの一番低いユニットを狙う。
	/// ダメージ等は計算せずにHP低いのを狙う！
	/// 一体もKeepが無い場合は無視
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
					int lowHp = 0;
					int count = Search( temp_units, ref lowHp );
					// Moves where no enemy reaches any target are dropped.
					if( 0 >= count ) continue;
					// Lower Hp wins, then a larger count at equal Hp: with a best of Hp 80, count
					// 2, Hp 60 count 1 replaces it, Hp 80 count 3 replaces it, Hp 80 count 2 is
					// attached, and Hp 80 count 1 or any Hp above 80 is ignored.
					if( container.IsEmpty == true ) {
						container = new ResultContainer( count, lowHp );
						container.Attach( new GameAIResult( seed.unit, current.col, current.row, n, m ) );
					}
					else if( lowHp <= container.lowHp ) {
						// より低い
						if( lowHp == container.lowHp && container.count == count ) container.Attach( new GameAIResult( seed.unit, current.col, current.row, n, m ) );
						else if( lowHp < container.lowHp || count > container.count ) {
							container = new ResultContainer( count, lowHp );
							container.Attach( new GameAIResult( seed.unit, current.col, current.row, n, m ) );
						}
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
			int lowHp = 0;
			int count = Search( temp_units, ref lowHp );
			// Same filter and ranking as above, applied to the given moves.
			if( 0 >= count ) continue;
			if( container.IsEmpty == true ) {
				container = new ResultContainer( count, lowHp );
				container.Attach( seed );
			}
			else if( lowHp <= container.lowHp ) {
				// より低い
				if( lowHp == container.lowHp && container.count == count ) container.Attach( seed );
				else if( lowHp < container.lowHp || count > container.count ) {
					container = new ResultContainer( count, lowHp );
					container.Attach( seed );
				}
			}
		}
		return container.IsEmpty ? null : container.results.ToArray();
	}
	/// <summary>
	/// 探索
	/// </summary>
	private int Search( AIUnit[,] units, ref int lowHp )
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
						// Each enemy not flagged by Status bit 512 looks in its eight directions;
						// wrange[x, y] is the distance it hits in direction (x-1, y-1), so only
						// the cell exactly that far away is checked, e.g. length 2 at x=2, y=1
						// from (3, 3) checks (5, 3).
						int length = wrange[x, y];
						if( length < 1 ) continue;
						int ncol = n + ( x - 1 ) * length;
						int nrow = m + ( y - 1 ) * length;
						if( GameUtility.IsInArea( ncol, nrow ) == false ) continue;
						AIUnit unit = units[ncol, nrow];
						if( unit == null || unit.unit.Stand == GameUtility.UnitStand.Enemy || unit.unit.Uid == temp.unit.Uid ) continue;
						// lowHp 0 means nothing found yet. A lower Hp restarts count at 1 and an
						// equal Hp adds one, so the same unit hit by two enemies counts twice:
						// hits on Hp 120, 80, 80 give lowHp 80, count 2.
						if( 0 < lowHp ) {
							if( unit.unit.Hp < lowHp ) {
								// 比較して低ければ再設定
								count = 1; lowHp = unit.unit.Hp;
							}
							else if( unit.unit.Hp == lowHp ) count++;	// 一緒
						}
						else {
							count = 1; lowHp = unit.unit.Hp;
						}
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
		/// count and lowHp are the score every attached result shares; results is null in Empty, so
		/// Attach must only follow the constructor.
		/// </summary>
		public List<GameAIResult> results;
		public int count;
		public int lowHp;

		public ResultContainer( int count, int lowHp )
		{
			this.count = count;
			this.lowHp = lowHp;
			this.results = new List<GameAIResult>();
			this.isEmpty = false;
		}
		public void Attach( GameAIResult result )
		{
			this.results.Add( result );
		}
		public static ResultContainer Empty { get { ResultContainer container; container.results = null; container.count = 0; container.lowHp = 0; container.isEmpty = true; return container; } }
		public bool IsEmpty { get { return this.isEmpty; } }
		private bool isEmpty;
	}
}
