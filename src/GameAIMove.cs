/*
 * Lists every move that changes a unit's cell: each destination IsInMoveArea allows other than the
 * unit's current cell, or each given result whose from and to cells differ. No board is simulated,
 * and null is returned when nothing qualifies.
 */
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// 行動AI：移動（必須）移動なら全て採用
/// </summary>
public sealed class GameAIMove : GameAI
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
					if( n == current.col && m == current.row ) continue;	// 同じ場所はスルー
					if( IsInMoveArea( n, m, seed.moveRange, seed.unit.Size ) == false ) continue;
					// The list is created lazily, so an empty outcome yields null rather than an
					// empty array.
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
			// Stay-in-place results are dropped; all others pass unchanged.
			if( seed.fromIndex.col == seed.toIndex.col && seed.fromIndex.row == seed.toIndex.row ) continue;
			if( container == null ) container = new List<GameAIResult>();
			container.Add( seed );
		}
		return container == null ? null : container.ToArray();
	}
}
