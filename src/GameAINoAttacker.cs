/*
 * Keeps only the moves after which no enemy can hit any non-enemy unit on the board, not just the
 * moved one. Each candidate, every in-range destination for each seed or each given result, is
 * simulated with CopyUnits and MoveUnits. A move is dropped when Search finds a hit, and null is
 * returned when none are kept.
 */
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// 行動AI：攻撃されない（必須） 滞在先で攻撃対象とならない結果を行動対象とする
/// </summary>
public sealed class GameAINoAttacker : GameAI
{
	/// <summary>
	/// 行動
	/// </summary>
	public override GameAIResult[] DoAction( GameAISeed[] seeds, AIUnit[,] units, bool[,] items )
	{
		List<GameAIResult> container = null;
		foreach( GameAISeed seed in seeds ) {
			GameUtility.Number2 current = GetCurrentIndex( seed.unit.Uid, units );
			for( int n = 0; n < GameUtility.FIELD_COL; n++ ) {
				for( int m = 0; m < GameUtility.FIELD_ROW; m++ ) {
					if( IsInMoveArea( n, m, seed.moveRange, seed.unit.Size ) == false ) continue;
					AIUnit[,] temp_units = CopyUnits( units );
					GameAI.MoveUnits( temp_units, current.col, current.row, n, m, seed.unit.Size );
					// Moves are filtered, not ranked, so every safe destination is listed.
					if( Search( temp_units ) == true ) continue;
					if( container == null ) container = new List<GameAIResult>();
					container.Add( new GameAIResult( seed.unit, current.col, current.row, n, m ) );
				}
			}
		}
		return container == null ? null : container.ToArray();
	}
	/// <summary>
	/// 行動
	/// </summary>
	public override GameAIResult[] DoAction( GameAIResult[] seeds, AIUnit[,] units, bool[,] items )
	{
		List<GameAIResult> container = null;
		foreach( GameAIResult seed in seeds ) {
			AIUnit[,] temp_units = CopyUnits( units );
			GameAI.MoveUnits( temp_units, seed.fromIndex.col, seed.fromIndex.row, seed.toIndex.col, seed.toIndex.row, seed.unit.Size );
			if( Search( temp_units ) == true ) continue;
			if( container == null ) container = new List<GameAIResult>();
			container.Add( seed );
		}
		return container == null ? null : container.ToArray();
	}
	/// <summary>
	/// 探索
	/// </summary>
	private bool Search( AIUnit[,] units )
	{
		// Stops at the first hit. Each enemy not flagged by Status bit 512 checks its eight
		// directions, with wrange[x, y] giving the hit distance in direction (x-1, y-1). Only the
		// cell exactly that far away is tested, so a unit two cells off is out of reach of a
		// range-1 attack.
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
						int ncol = n + ( x - 1 ) * length;
						int nrow = m + ( y - 1 ) * length;
						if( GameUtility.IsInArea( ncol, nrow ) == false ) continue;
						AIUnit unit = units[ncol, nrow];
						if( unit == null || unit.unit.Stand == GameUtility.UnitStand.Enemy || unit.unit.Uid == temp.unit.Uid ) continue;
						return true;
					}
				}
			}
		}
		return false;
	}
}
