/*
 * Draws skill target cells on the field, either for one unit or for every unit with a ready skill.
 * Each unit's SkillRange is a bit mask, and ShowUnitSkillRangeExec maps each set bit to one
 * pattern method. When the unit's stand is not Player, the left/right patterns are swapped so the
 * two sides aim mirrored. Patterns are offsets from the unit's anchor cell, and 2x2 units take
 * extra offsets to reach past their footprint. The Show* entry points clear the skill display
 * first, and instances must come from Build so the roots are set.
 */
using UnityEngine;

using SkillKind = Skill.SkillKind;

public class SkillRangeHelper
{
	/// <summary>
	/// Common signature of the pattern methods; of these, only ShowSkillRange4ALL reads stand and
	/// sKind.
	/// </summary>
	private delegate void ShowSkillRangeHandler( int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size );

	private UnitRootController	unitRoot	= null;
	private FieldRootController	fieldRoot	= null;

	public SkillRangeHelper()
	{
	}

	/// <summary>
	/// The constructor leaves both roots null, so instances must come from this factory.
	/// </summary>
	public static SkillRangeHelper Build( UnitRootController unit, FieldRootController field )
	{
		SkillRangeHelper handle = new SkillRangeHelper();
		handle.unitRoot		= unit;
		handle.fieldRoot	= field;

		return handle;
	}

	// すべての攻撃範囲を表示
	public void ShowSkillRange()
	{
		// Clears first, then draws the union of all units whose SkillReady is above zero; where
		// ranges overlap, the same cell is simply lit again.
		HideSkillRange();

		for( int cnt1 = 0; cnt1 < GameUtility.FIELD_COL; cnt1++ )
		{
			for( int cnt2 = 0; cnt2 < GameUtility.FIELD_ROW; cnt2++ )
			{
				GameObject target = unitRoot.GetUnit( cnt1, cnt2 );
				if( target == null ) continue;
				UnitController unit = target.GetComponent<UnitController>();

				if( unit.SkillReady <= 0 ) continue;

				ShowUnitSkillRange( unit.Uid );
			}
		}
	}

	// 対象ユニットの攻撃範囲を表示
	public void ShowTargetSkillRange( int uid )
	{
		// Clears all ranges so that only this unit's range and its current-cell marker stay
		// visible; HideTargetSkillRange undoes this.
		HideSkillRange();

		GameUtility.Number2 target = unitRoot.GetIndexFromUid( uid );
		fieldRoot.OnCurrent( target.col, target.row, false );

		ShowUnitSkillRange( uid );
	}

	// 対象ユニットの攻撃範囲を表示
	public void HideTargetSkillRange( int uid )
	{
		// Removes the current-cell marker and restores the all-units view instead of leaving the
		// field empty.
		GameUtility.Number2 target = unitRoot.GetIndexFromUid( uid );
		fieldRoot.OffCurrent( target.col, target.row );

		ShowSkillRange();
	}

	// ユニット指定で攻撃範囲を表示
	public void ShowUnitSkillRange( int uid )
	{
		// スキル攻撃範囲表示
		GameObject target = unitRoot.GetUnit( uid );
		// GetUnit's result is used without a null check, so uid must belong to a unit on the
		// field.
		UnitController unit = target.GetComponent<UnitController>();

		GameUtility.Number2 idx = unitRoot.GetIndexFromUid( uid );

		ShowUnitSkillRangeExec( unit.SkillRange, idx.col, idx.row, unit.Stand, unit.SKind, unit.Size );
	}

	private void ShowUnitSkillRangeExec( int range, int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size )
	{
		// Bit i of range selects entry i. Bit 0 is Self, bits 1-3 are the three cells toward lower
		// col, bits 4-5 are row minus/plus, and bits 6-8 are the three cells toward higher col.
		// Bit 9 is V, bit 10 is H, bits 11-12 are the two diagonals and bit 13 is ALL. For a
		// non-Player stand each left/right pair is swapped. Example: range 5 sets bits 0 and 2,
		// drawing the unit's own cells and the cell at col-1.
		var moveFuncs = new ShowSkillRangeHandler[] {
			new ShowSkillRangeHandler( ShowSkillRange4Self ),
			(stand == GameUtility.UnitStand.Player)? new ShowSkillRangeHandler( ShowSkillRange4TL ) : new ShowSkillRangeHandler( ShowSkillRange4TR ),
			new ShowSkillRangeHandler( ShowSkillRange4T ),
			(stand == GameUtility.UnitStand.Player)? new ShowSkillRangeHandler( ShowSkillRange4TR ) : new ShowSkillRangeHandler( ShowSkillRange4TL ),

			(stand == GameUtility.UnitStand.Player)? new ShowSkillRangeHandler( ShowSkillRange4L ) : new ShowSkillRangeHandler( ShowSkillRange4R ),
			(stand == GameUtility.UnitStand.Player)? new ShowSkillRangeHandler( ShowSkillRange4R ) : new ShowSkillRangeHandler( ShowSkillRange4L ),

			(stand == GameUtility.UnitStand.Player)? new ShowSkillRangeHandler( ShowSkillRange4LB ) : new ShowSkillRangeHandler( ShowSkillRange4RB ),
			new ShowSkillRangeHandler( ShowSkillRange4B ),
			(stand == GameUtility.UnitStand.Player)? new ShowSkillRangeHandler( ShowSkillRange4RB ) : new ShowSkillRangeHandler( ShowSkillRange4LB ),

			new ShowSkillRangeHandler( ShowSkillRange4V ),
			new ShowSkillRangeHandler( ShowSkillRange4H ),

			(stand == GameUtility.UnitStand.Player)? new ShowSkillRangeHandler( ShowSkillRange4CL ) : new ShowSkillRangeHandler( ShowSkillRange4CR ),
			(stand == GameUtility.UnitStand.Player)? new ShowSkillRangeHandler( ShowSkillRange4CR ) : new ShowSkillRangeHandler( ShowSkillRange4CL ),

			new ShowSkillRangeHandler( ShowSkillRange4ALL ),
		};

		int len = moveFuncs.Length;
		for( int cnt = 0; cnt < len; cnt++ )
		{
			// Bits from 14 upward have no entry and are ignored.
			if( ( range & ( 1 << cnt ) ) > 0 )
			{
				moveFuncs[ cnt ]( col, row, stand, sKind, size );
			}
		}
	}

	/// <summary>
	/// A 2x2 unit's footprint runs from (col,row) to (col+1,row+1), which is why the large-size
	/// branches below add an extra 1 to reach past it.
	/// </summary>
	private void ShowSkillRange4Self( int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size )
	{
		if( size == GameUtility.Size.Normal )
		{
			fieldRoot.ShowSkillRange( col, row );
		}
		else
		{
			fieldRoot.ShowSkillRange( col    , row     );
			fieldRoot.ShowSkillRange( col    , row + 1 );
			fieldRoot.ShowSkillRange( col + 1, row     );
			fieldRoot.ShowSkillRange( col + 1, row + 1 );
		}
	}

	/// <summary>
	/// Offsets go to fieldRoot.ShowSkillRange as computed, with no bounds check. A large unit uses
	/// the same cell as a normal one here because its anchor is the footprint corner with the
	/// lowest col and row.
	/// </summary>
	private void ShowSkillRange4TL( int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size )
	{
		if( size == GameUtility.Size.Normal )
		{
			fieldRoot.ShowSkillRange( col - 1, row - 1 );
		}
		else
		{
			fieldRoot.ShowSkillRange( col - 1, row - 1 );
		}
	}

	private void ShowSkillRange4T( int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size )
	{
		if( size == GameUtility.Size.Normal )
		{
			fieldRoot.ShowSkillRange( col - 1, row );
		}
		else
		{
			fieldRoot.ShowSkillRange( col - 1, row     );
			fieldRoot.ShowSkillRange( col - 1, row + 1 );
		}
	}

	/// <summary>
	/// For a large unit the corner beyond the footprint is at row+2, because the footprint spans
	/// row and row+1.
	/// </summary>
	private void ShowSkillRange4TR( int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size )
	{
		if( size == GameUtility.Size.Normal )
		{
			fieldRoot.ShowSkillRange( col - 1, row + 1 );
		}
		else
		{
			fieldRoot.ShowSkillRange( col - 1, row + 2 );
		}
	}

	private void ShowSkillRange4L( int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size )
	{
		if( size == GameUtility.Size.Normal )
		{
			fieldRoot.ShowSkillRange( col    , row - 1 );
		}
		else
		{
			fieldRoot.ShowSkillRange( col    , row - 1 );
			fieldRoot.ShowSkillRange( col + 1, row - 1 );
		}
	}

	private void ShowSkillRange4R( int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size )
	{
		if( size == GameUtility.Size.Normal )
		{
			fieldRoot.ShowSkillRange( col    , row + 1 );
		}
		else
		{
			fieldRoot.ShowSkillRange( col    , row + 2 );
			fieldRoot.ShowSkillRange( col + 1, row + 2 );
		}
	}

	private void ShowSkillRange4LB( int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size )
	{
		if( size == GameUtility.Size.Normal )
		{
			fieldRoot.ShowSkillRange( col + 1, row - 1 );
		}
		else
		{
			fieldRoot.ShowSkillRange( col + 2, row - 1 );
		}
	}

	/// <summary>
	/// A large unit lights both footprint rows at col+2.
	/// </summary>
	private void ShowSkillRange4B( int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size )
	{
		if( size == GameUtility.Size.Normal )
		{
			fieldRoot.ShowSkillRange( col + 1, row     );
		}
		else
		{
			fieldRoot.ShowSkillRange( col + 2, row     );
			fieldRoot.ShowSkillRange( col + 2, row + 1 );
		}
	}

	private void ShowSkillRange4RB( int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size )
	{
		if( size == GameUtility.Size.Normal )
		{
			fieldRoot.ShowSkillRange( col + 1, row + 1 );
		}
		else
		{
			fieldRoot.ShowSkillRange( col + 2, row + 2 );
		}
	}

	/// <summary>
	/// Lights every cell with this row index across all cols, skipping the unit's own col. For a
	/// 2x2 unit it skips both of its cols and draws both of its rows.
	/// </summary>
	private void ShowSkillRange4V( int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size )
	{
		for( int cnt = 0; cnt < GameUtility.FIELD_COL; cnt++ )
		{
			if( size == GameUtility.Size.Normal )
			{
				if( cnt == col ) continue;

				fieldRoot.ShowSkillRange( cnt, row );
			}
			else
			{
				if( cnt == col    ) continue;
				if( cnt == col + 1) continue;

				fieldRoot.ShowSkillRange( cnt, row     );
				fieldRoot.ShowSkillRange( cnt, row + 1 );
			}
		}
	}

	/// <summary>
	/// Counterpart of V: lights every row index along the unit's col, and also col+1 for a large
	/// unit, skipping the rows it occupies.
	/// </summary>
	private void ShowSkillRange4H( int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size )
	{
		for( int cnt = 0; cnt < GameUtility.FIELD_ROW; cnt++ )
		{
			if( size == GameUtility.Size.Normal )
			{
				if( cnt == row ) continue;

				fieldRoot.ShowSkillRange( col, cnt );
			}
			else
			{
				if( cnt == row    ) continue;
				if( cnt == row + 1) continue;

				fieldRoot.ShowSkillRange( col    , cnt );
				fieldRoot.ShowSkillRange( col + 1, cnt );
			}
		}
	}

	/// <summary>
	/// Draws the full diagonal through the anchor, on which col and row change together, in both
	/// directions up to the field edge. For a 2x2 unit the first loop never meets the footprint,
	/// while the second reaches its cell (col+1,row+1) at cnt 0 and skips it.
	/// </summary>
	private void ShowSkillRange4CL( int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size )
	{
		for( int cnt = 0; ; cnt++ )
		{
			int c = col - ( cnt + 1 );
			int r = row - ( cnt + 1 );

			if( c < 0 || r < 0 ) break;

			if( size == GameUtility.Size.Large )
			{
				if( (c == col && r == row + 1) || (c == col + 1 && r == row + 1) ) continue;
			}

			fieldRoot.ShowSkillRange( c, r );
		}
		for( int cnt = 0; ; cnt++ )
		{
			int c = col + ( cnt + 1 );
			int r = row + ( cnt + 1 );

			if( c >= GameUtility.FIELD_COL || r >= GameUtility.FIELD_ROW ) break;

			if( size == GameUtility.Size.Large )
			{
				if( (c == col && r == row + 1) || (c == col + 1 && r == row + 1) ) continue;
			}

			fieldRoot.ShowSkillRange( c, r );
		}
	}

	/// <summary>
	/// Draws the opposite diagonal, on which col falls as row rises. For a 2x2 unit the two rays
	/// start from the footprint's other corners, (col,row+1) and (col+1,row), so they run outside
	/// it; for example, anchor (3,3) gives (2,5),(1,6)… and (5,2),(6,1)….
	/// </summary>
	private void ShowSkillRange4CR( int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size )
	{
		if( size == GameUtility.Size.Normal )
		{
			for( int cnt = 0; ; )
			{
				int c = col - ( cnt + 1 );
				int r = row + ( cnt + 1 );

				if( c < 0 || r >= GameUtility.FIELD_ROW ) break;

				fieldRoot.ShowSkillRange( c, r );

				cnt++;
			}
			for( int cnt = 0; ; )
			{
				int c = col + ( cnt + 1 );
				int r = row - ( cnt + 1 );

				if( c >= GameUtility.FIELD_COL || r < 0 ) break;

				fieldRoot.ShowSkillRange( c, r );

				cnt++;
			}
		}
		else
		{
			for( int cnt = 0; ; )
			{
				int c = col - ( cnt + 1 );
				int r = ( row + 1 ) + ( cnt + 1 );

				if( c < 0 || r >= GameUtility.FIELD_ROW ) break;

				fieldRoot.ShowSkillRange( c, r );

				cnt++;
			}
			for( int cnt = 0; ; )
			{
				int c = ( col + 1 ) + ( cnt + 1 );
				int r = row - ( cnt + 1 );

				if( c >= GameUtility.FIELD_COL || r < 0 ) break;

				fieldRoot.ShowSkillRange( c, r );

				cnt++;
			}
		}
	}

	/// <summary>
	/// Uses no offsets at all and lights every cell holding a matching unit. For sKind 1 or 2 these
	/// are units of the same stand; for sKind 0 or 3 they are units of another stand. sKind must
	/// cast to 0..3 or the table lookup throws.
	/// </summary>
	private void ShowSkillRange4ALL( int col, int row, GameUtility.UnitStand stand, SkillKind sKind, GameUtility.Size size )
	{
		for( int cnt1 = 0; cnt1 < GameUtility.FIELD_COL; cnt1++ )
		{
			for( int cnt2 = 0; cnt2 < GameUtility.FIELD_ROW; cnt2++ )
			{
				GameObject t = unitRoot.GetUnit( cnt1, cnt2 );
				if( t == null ) continue;
				UnitController u = t.GetComponent<UnitController>();	// ユニット情報取得

				// Indexed by sKind; the stand comparison below inverts the entry for units on the
				// other side.
				bool[] targetCheck = { false, true, true, false };

				bool ok = targetCheck[ ( int )sKind ];
				if( u.Stand != stand ) ok = !ok;

				if( ok )
				{
					fieldRoot.ShowSkillRange( cnt1, cnt2 );
				}
			}
		}
	}

	/// <summary>
	/// Clears the skill display on every cell; the Show* methods call it before each redraw.
	/// </summary>
	public void HideSkillRange()
	{
		for( int cnt1 = 0; cnt1 < GameUtility.FIELD_COL; cnt1++ )
		{
			for( int cnt2 = 0; cnt2 < GameUtility.FIELD_ROW; cnt2++ )
			{
				fieldRoot.HideSkillRange( cnt1, cnt2 );
			}
		}
	}
}
