/*
 * Computes and draws the cells a unit can move to on the field grid by walking straight lines in
 * up to eight directions from its position and recording reachable cells in a shared bool grid.
 * SetMoveRange clears the old result, then runs one walker per direction, taking each length from
 * the unit's 3x3 MvRge table. Each step goes through SetMoveRangeExec for one-cell units or
 * SetMoveRangeExec_l for 2x2 units. For a one-cell unit, a free cell is offered only when CanMove,
 * working on an ObjType snapshot from GetFieldMap, finds that the unit could still move on from
 * it. Instances must come from Build so that the unit and field roots are set.
 */
using Stopwatch = System.Diagnostics.Stopwatch;
using UnityEngine;

public class MoveRangeHelper
{
	/// <summary>
	/// Signature shared by the CanMoveRange4* walkers: from (col,row), look up to len cells one way
	/// in map and report whether a free cell was found.
	/// </summary>
	private delegate bool CanMoveRangeHandler( int col, int row, int len, GameUtility.Ability ability, ObjType[ , ] map );
	/// <summary>
	/// Signature shared by the SetMoveRange4* walkers and SetMoveRangeSelf, so that SetMoveRange
	/// can call them through one table.
	/// </summary>
	private delegate void SetMoveRangeHandler( UnitController unit, int col, int row, int len, bool show, bool rewite );

	private UnitRootController	unitRoot	= null;
	private FieldRootController		fieldRoot	= null;

	/// <summary>
	/// Movement result indexed [col,row]; true marks a cell the selected unit may end on.
	/// HideMoveRange(true) replaces this array rather than clearing it in place.
	/// </summary>
	private bool[ , ] currentMoveRange = new bool[ GameUtility.FIELD_COL, GameUtility.FIELD_ROW ];

	public MoveRangeHelper()
	{
	}

	/// <summary>
	/// The parameterless constructor leaves both roots null, so every other method needs an
	/// instance made here.
	/// </summary>
	public static MoveRangeHelper Build( UnitRootController unit, FieldRootController field )
	{
		MoveRangeHelper handle = new MoveRangeHelper();
		handle.unitRoot		= unit;
		handle.fieldRoot	= field;

		return handle;
	}

	/// <summary>
	/// Returns the live array; after HideMoveRange(true) swaps in a new array, a reference taken
	/// earlier still holds the old result.
	/// </summary>
	public bool[ , ] CurrentMoveRange { get { return currentMoveRange; } }

	/// <summary>
	/// show draws cells on the field and rewrite records them in currentMoveRange, and either can
	/// be off; for example, show false with rewrite true only computes the range.
	/// </summary>
	public void SetMoveRange( int uid, bool show, bool rewrite )
	{
		// 全移動範囲を消去
		HideMoveRange( rewrite );

		// The old range is already cleared above, so an unknown uid or a missing unit leaves the
		// field with no range at all.
		GameUtility.Number2 idx = unitRoot.GetIndexFromUid( uid );
		if( idx.IsEmpty )
		{
			return;
		}

		GameObject target = unitRoot.GetUnit( uid );
		if( target == null )
		{
			return;
		}

		UnitController unit = target.GetComponent<UnitController>();

		// Table order matches MvRge row-major, index cnt_c*3+cnt_r, where cnt_c 0/1/2 means column
		// minus/same/plus and cnt_r 0/1/2 means row minus/same/plus. Example: cnt_c 2 and cnt_r 0
		// give index 6, SetMoveRange4BL, which steps col+1,row-1 for MvRge[2,0] cells.
		SetMoveRangeHandler[] moveFuncs =
		{
			new SetMoveRangeHandler( SetMoveRange4TL ),
			new SetMoveRangeHandler( SetMoveRange4T ),
			new SetMoveRangeHandler( SetMoveRange4TR ),
			new SetMoveRangeHandler( SetMoveRange4L ),
			new SetMoveRangeHandler( SetMoveRangeSelf ),
			new SetMoveRangeHandler( SetMoveRange4R ),
			new SetMoveRangeHandler( SetMoveRange4BL ),
			new SetMoveRangeHandler( SetMoveRange4B ),
			new SetMoveRangeHandler( SetMoveRange4BR ),
		};

		int cnt = 0;
		for( int cnt_c = 0; cnt_c < 3; cnt_c++ )
		{
			for( int cnt_r = 0; cnt_r < 3; cnt_r++ )
			{
				var func = moveFuncs[ cnt ];
				if( func != null )
				{
					func( unit, idx.col, idx.row, unit.MvRge[cnt_c, cnt_r], show, rewrite );
				}

				cnt++;
			}
		}
	}

	/// <summary>
	/// Marks the unit's own cell, or all four cells of a 2x2 footprint anchored at (col,row), as
	/// part of the range; len is not used.
	/// </summary>
	private void SetMoveRangeSelf( UnitController unit, int col, int row, int len, bool show, bool rewite )
	{
		if( unit.Size == GameUtility.Size.Normal )
		{
			if( rewite ){ currentMoveRange[ col, row ] = true; }
			if( show ){}
		}
		else
		{
			if( rewite ){ currentMoveRange[ col, row ] = true; }
			if( rewite ){ currentMoveRange[ col, row + 1 ] = true; }
			if( rewite ){ currentMoveRange[ col + 1, row ] = true; }
			if( rewite ){ currentMoveRange[ col + 1, row + 1 ] = true; }

			if( show ){}
		}
	}

	/// <summary>
	/// Walks diagonally toward lower col and lower row, one cell per step for len steps, and stops
	/// at the first step whose exec call returns false. The other SetMoveRange4* walkers differ
	/// only in the offsets applied per step.
	/// </summary>
	private void SetMoveRange4TL( UnitController unit, int col, int row, int len, bool show, bool rewite )
	{
		for( int cnt = 1; cnt <= len; cnt++ )
		{
			int n_col = col - cnt;
			int n_row = row - cnt;

			if( unit.Size == GameUtility.Size.Normal )
			{
				// A false result ends this direction, so a blocked or out-of-field cell also hides
				// every cell beyond it.
				if( !SetMoveRangeExec( unit, n_col, n_row, show, rewite ) )
				{
					break;
				}
			}
			else
			{
				if( !SetMoveRangeExec_l( unit, n_col, n_row, show, rewite ) )
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// In these names "T" means decreasing col; this walk keeps row fixed.
	/// </summary>
	private void SetMoveRange4T( UnitController unit, int col, int row, int len, bool show, bool rewite )
	{
		for( int cnt = 1; cnt <= len; cnt++ )
		{
			int n_col = col - cnt;
			int n_row = row;

			if( unit.Size == GameUtility.Size.Normal )
			{
				if( !SetMoveRangeExec( unit, n_col, n_row, show, rewite ) )
				{
					break;
				}
			}
			else
			{
				if( !SetMoveRangeExec_l( unit, n_col, n_row, show, rewite ) )
				{
					break;
				}
			}
		}
	}

	private void SetMoveRange4TR( UnitController unit, int col, int row, int len, bool show, bool rewite )
	{
		for( int cnt = 1; cnt <= len; cnt++ )
		{
			int n_col = col - cnt;
			int n_row = row + cnt;

			if( unit.Size == GameUtility.Size.Normal )
			{
				if( !SetMoveRangeExec( unit, n_col, n_row, show, rewite ) )
				{
					break;
				}
			}
			else
			{
				if( !SetMoveRangeExec_l( unit, n_col, n_row, show, rewite ) )
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// "L" means decreasing row; this walk keeps col fixed.
	/// </summary>
	private void SetMoveRange4L( UnitController unit, int col, int row, int len, bool show, bool rewite )
	{
		for( int cnt = 1; cnt <= len; cnt++ )
		{
			int n_col = col;
			int n_row = row - cnt;

			if( unit.Size == GameUtility.Size.Normal )
			{
				if( !SetMoveRangeExec( unit, n_col, n_row, show, rewite ) )
				{
					break;
				}
			}
			else
			{
				if( !SetMoveRangeExec_l( unit, n_col, n_row, show, rewite ) )
				{
					break;
				}
			}
		}
	}

	private void SetMoveRange4R( UnitController unit, int col, int row, int len, bool show, bool rewite )
	{
		for( int cnt = 1; cnt <= len; cnt++ )
		{
			int n_col = col;
			int n_row = row + cnt;

			if( unit.Size == GameUtility.Size.Normal )
			{
				if( !SetMoveRangeExec( unit, n_col, n_row, show, rewite ) )
				{
					break;
				}
			}
			else
			{
				if( !SetMoveRangeExec_l( unit, n_col, n_row, show, rewite ) )
				{
					break;
				}
			}
		}
	}

	private void SetMoveRange4BL( UnitController unit, int col, int row, int len, bool show, bool rewite )
	{
		for( int cnt = 1; cnt <= len; cnt++ )
		{
			int n_col = col + cnt;
			int n_row = row - cnt;

			if( unit.Size == GameUtility.Size.Normal )
			{
				if( !SetMoveRangeExec( unit, n_col, n_row, show, rewite ) )
				{
					break;
				}
			}
			else
			{
				if( !SetMoveRangeExec_l( unit, n_col, n_row, show, rewite ) )
				{
					break;
				}
			}
		}
	}

	private void SetMoveRange4B( UnitController unit, int col, int row, int len, bool show, bool rewite )
	{
		for( int cnt = 1; cnt <= len; cnt++ )
		{
			int n_col = col + cnt;
			int n_row = row;

			if( unit.Size == GameUtility.Size.Normal )
			{
				if( !SetMoveRangeExec( unit, n_col, n_row, show, rewite ) )
				{
					break;
				}
			}
			else
			{
				if( !SetMoveRangeExec_l( unit, n_col, n_row, show, rewite ) )
				{
					break;
				}
			}
		}
	}

	private void SetMoveRange4BR( UnitController unit, int col, int row, int len, bool show, bool rewite )
	{
		for( int cnt = 1; cnt <= len; cnt++ )
		{
			int n_col = col + cnt;
			int n_row = row + cnt;

			if( unit.Size == GameUtility.Size.Normal )
			{
				if( !SetMoveRangeExec( unit, n_col, n_row, show, rewite ) )
				{
					break;
				}
			}
			else
			{
				if( !SetMoveRangeExec_l( unit, n_col, n_row, show, rewite ) )
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Handles one step for a one-cell unit. It returns false when the cell is outside the field or
	/// blocks the walk, and true when the walk may go on. It marks or draws the cell only when no
	/// unit stands there and the cell passes CanMove.
	/// </summary>
	private bool SetMoveRangeExec( UnitController unit, int col, int row, bool show, bool rewite )
	{
		if( GameUtility.IsInArea( col, row ) )
		{
			bool next = true;

			// フィールドチェック
			GameObject field = fieldRoot.GetField( col, row );
			if( field != null )
			{
				FieldController fieldInfo = field.GetComponent<FieldController>();	// フィールド情報取得

				FieldObjController obj = fieldInfo.FieldObj;
				if( obj != null )
				{
					// A field object that cannot be entered blocks the walk unless the Flying bit
					// is set. A blocked cell is also never marked, because the marking branch
					// below requires next.
					if( !obj.CanMove )
					{
						// 飛行時は通過できる
						if( ( unit.Ability & GameUtility.Ability.Flying ) == 0 )
						{
							next = false;
						}
					}
				}
			}

			// ユニットチェック
			GameObject target = unitRoot.GetUnit( col, row );
			if( target != null )
			{
				UnitController tUnit = target.GetComponent<UnitController>();	// ユニット情報取得

				// Same-stand units leave next true, so the walk passes over them, but the occupied
				// cell itself is never marked because the else-if below is skipped.
				if( unit.Stand != tUnit.Stand )
				{
					// 同じスタンドか飛行時は通過できる
					if( ( unit.Ability & GameUtility.Ability.Flying ) == 0 )
					{
						next = false;
					}
				}
			}
			else if( next )
			{
				// A free cell is offered only if the unit could still move along at least one
				// direction from it; otherwise it is drawn with ShowNotMoveRange and not recorded.
				// No map is passed here, so CanMove rebuilds one on every call.
				if( CanMove( unit, col, row ) )
				{
					if( rewite ){ currentMoveRange[ col, row ] = true; }
					if( show ){ fieldRoot.ShowMoveRange( col, row, unit.Stand ); }
				}
				else
				{
					if( show ){ fieldRoot.ShowNotMoveRange( col, row, unit.Stand ); }
				}
			}

			return next;
		}
		return false;
	}

	/// <summary>
	/// Handles one step for a 2x2 unit whose anchor would be (col,row). All four footprint cells
	/// must lie in the field and hold no unit other than this one, or the walk stops. Field objects
	/// are not consulted here.
	/// </summary>
	private bool SetMoveRangeExec_l( UnitController unit, int col, int row, bool show, bool rewite )
	{
		int[,] SizePos = { { 0, 0 }, { 0, 1 }, { 1, 0 }, { 1, 1 }, };

		// マップの範囲チェック
		for( int cnt = 0; cnt < 4; cnt++ )
		{
			int n_col = col + SizePos[ cnt, 0 ];
			int n_row = row + SizePos[ cnt, 1 ];

			if( !GameUtility.IsInArea( n_col, n_row ) )
			{
				return false;
			}

			// ユニットチェック
			GameObject target = unitRoot.GetUnit( n_col, n_row );
			if( target != null )
			{
				UnitController tUnit = target.GetComponent<UnitController>();	// ユニット情報取得

				// Either test failing rejects the cell, so allies block just like enemies and only
				// the moving unit's own cells count as free.
				if( ( unit.Stand != tUnit.Stand ) ||
					( unit.Uid != tUnit.Uid ) )
				{
					return false;
				}
			}
		}

		// Runs only after all four cells have passed, so the footprint is recorded as a whole;
		// cells that hold the unit itself are recorded but not drawn.
		for( int cnt = 0; cnt < 4; cnt++ )
		{
			int n_col = col + SizePos[ cnt, 0 ];
			int n_row = row + SizePos[ cnt, 1 ];

			if( rewite ){ currentMoveRange[ n_col, n_row ] = true; }

			if( show )
			{
				GameObject obj = unitRoot.GetUnit( n_col, n_row );
				if( obj == null )
				{
					fieldRoot.ShowMoveRange( n_col, n_row, unit.Stand );
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Returns true if, from (c,r), any of the eight directions walked for the unit's MvRge length
	/// reaches a cell that CanMoveRange rates Ok. A caller checking many cells can pass one map
	/// from GetFieldMap so it is not rebuilt each time.
	/// </summary>
	public bool CanMove( UnitController unit, int c, int r, ObjType[ , ] map = null )
	{
		if( map == null )
		{
			// マップ作る
			map = GetFieldMap( unit.Uid, unit.Stand );
		}

		// Same index order as the table in SetMoveRange; the centre slot is null and the null
		// check below skips it.
		CanMoveRangeHandler[] stopFuncs =
		{
			new CanMoveRangeHandler( CanMoveRange4TL ),
			new CanMoveRangeHandler( CanMoveRange4T ),
			new CanMoveRangeHandler( CanMoveRange4TR ),
			new CanMoveRangeHandler( CanMoveRange4L ),
			null,
			new CanMoveRangeHandler( CanMoveRange4R ),
			new CanMoveRangeHandler( CanMoveRange4BL ),
			new CanMoveRangeHandler( CanMoveRange4B ),
			new CanMoveRangeHandler( CanMoveRange4BR ),
		};

		int cnt = 0;
		for( int cnt_c = 0; cnt_c < 3; cnt_c++ )
		{
			for( int cnt_r = 0; cnt_r < 3; cnt_r++ )
			{
				var func = stopFuncs[ cnt ];
				if( func != null )
				{
					// 移動検索
					if( func( c, r, unit.MvRge[cnt_c, cnt_r], unit.Ability, map ) == true )
					{
						return true;
					}
				}
				cnt++;
			}
		}

		return false;
	}

	/// <summary>
	/// Result of one step: Ok ends the search with success, Next steps past the cell, and Stop ends
	/// that direction with failure.
	/// </summary>
	private enum CanMoveType
	{
		Ok, Next, Stop,
	}

	/// <summary>
	/// Returns true at the first Ok cell within len steps toward lower col and row. A Stop cell or
	/// running out of steps gives false, so len 0 always gives false.
	/// </summary>
	private bool CanMoveRange4TL( int col, int row, int len, GameUtility.Ability ability, ObjType[ , ] map )
	{
		for( int cnt = 1; cnt <= len; cnt++ )
		{
			int n_col = col - cnt;
			int n_row = row - cnt;

			CanMoveType okNo = CanMoveRange( n_col, n_row, ability, map );
			if( okNo == CanMoveType.Ok ) return true;
			if( okNo == CanMoveType.Stop ) return false;
		}
		return false;
	}

	private bool CanMoveRange4T( int col, int row, int len, GameUtility.Ability ability, ObjType[ , ] map )
	{
		for( int cnt = 1; cnt <= len; cnt++ )
		{
			int n_col = col - cnt;
			int n_row = row;

			CanMoveType okNo = CanMoveRange( n_col, n_row, ability, map );
			if( okNo == CanMoveType.Ok ) return true;
			if( okNo == CanMoveType.Stop ) return false;
		}
		return false;
	}

	private bool CanMoveRange4TR( int col, int row, int len, GameUtility.Ability ability, ObjType[ , ] map )
	{
		for( int cnt = 1; cnt <= len; cnt++ )
		{
			int n_col = col - cnt;
			int n_row = row + cnt;

			CanMoveType okNo = CanMoveRange( n_col, n_row, ability, map );
			if( okNo == CanMoveType.Ok ) return true;
			if( okNo == CanMoveType.Stop ) return false;
		}
		return false;
	}

	private bool CanMoveRange4L( int col, int row, int len, GameUtility.Ability ability, ObjType[ , ] map )
	{
		for( int cnt = 1; cnt <= len; cnt++ )
		{
			int n_col = col;
			int n_row = row - cnt;

			CanMoveType okNo = CanMoveRange( n_col, n_row, ability, map );
			if( okNo == CanMoveType.Ok ) return true;
			if( okNo == CanMoveType.Stop ) return false;
		}
		return false;
	}

	private bool CanMoveRange4R( int col, int row, int len, GameUtility.Ability ability, ObjType[ , ] map )
	{
		for( int cnt = 1; cnt <= len; cnt++ )
		{
			int n_col = col;
			int n_row = row + cnt;

			CanMoveType okNo = CanMoveRange( n_col, n_row, ability, map );
			if( okNo == CanMoveType.Ok ) return true;
			if( okNo == CanMoveType.Stop ) return false;
		}
		return false;
	}

	private bool CanMoveRange4BL( int col, int row, int len, GameUtility.Ability ability, ObjType[ , ] map )
	{
		for( int cnt = 1; cnt <= len; cnt++ )
		{
			int n_col = col + cnt;
			int n_row = row - cnt;

			CanMoveType okNo = CanMoveRange( n_col, n_row, ability, map );
			if( okNo == CanMoveType.Ok ) return true;
			if( okNo == CanMoveType.Stop ) return false;
		}
		return false;
	}

	private bool CanMoveRange4B( int col, int row, int len, GameUtility.Ability ability, ObjType[ , ] map )
	{
		for( int cnt = 1; cnt <= len; cnt++ )
		{
			int n_col = col + cnt;
			int n_row = row;

			CanMoveType okNo = CanMoveRange( n_col, n_row, ability, map );
			if( okNo == CanMoveType.Ok ) return true;
			if( okNo == CanMoveType.Stop ) return false;
		}
		return false;
	}

	private bool CanMoveRange4BR( int col, int row, int len, GameUtility.Ability ability, ObjType[ , ] map )
	{
		for( int cnt = 1; cnt <= len; cnt++ )
		{
			int n_col = col + cnt;
			int n_row = row + cnt;

			CanMoveType okNo = CanMoveRange( n_col, n_row, ability, map );
			if( okNo == CanMoveType.Ok ) return true;
			if( okNo == CanMoveType.Stop ) return false;
		}
		return false;
	}

	// 移動範囲検索
	private CanMoveType CanMoveRange( int col, int row, GameUtility.Ability ability, ObjType[ , ] map )
	{
		// Outside the field gives Stop. Inside, empty cells and enterable-object cells are Ok and
		// ally cells are Next. Enemy cells are Next with Flying and Stop without it; blocking
		// objects are Ok with Flying and Stop without it. Example: a flyer sees Ok on the
		// blocking-object cell itself.
		if( GameUtility.IsInArea( col, row ) )
		{
			switch( map[ col, row ] )
			{
			case ObjType.None: case ObjType.CanMove: return CanMoveType.Ok;
			case ObjType.Player: return CanMoveType.Next;
			case ObjType.Enemy:
				// 飛行時は通過できる
				if( ( ability & GameUtility.Ability.Flying ) > 0 ) return CanMoveType.Next;
				// Falling out of the switch reaches the final Stop.
				break;
			case ObjType.CanNotMove:
				// 飛行時は通過できる
				if( ( ability & GameUtility.Ability.Flying ) > 0 ) return CanMoveType.Ok;
				break;
			}
		}
		return CanMoveType.Stop;
	}

	/// <summary>
	/// Builds a per-cell snapshot for uid. A field object wins over any unit on the same cell and
	/// becomes CanMove or CanNotMove. Otherwise a unit becomes Player when its stand equals stand,
	/// else Enemy. Empty cells stay None.
	/// </summary>
	public ObjType[ , ] GetFieldMap( int uid, GameUtility.UnitStand stand )
	{
		ObjType[ , ] map = new ObjType[ GameUtility.FIELD_COL, GameUtility.FIELD_ROW ];

		for( int c = 0; c < GameUtility.FIELD_COL; c++ )
		{
			for( int r = 0; r < GameUtility.FIELD_ROW; r++ )
			{
				// フィールドチェック
				GameObject field = fieldRoot.GetField( c, r );
				if( field != null )
				{
					FieldController fieldInfo = field.GetComponent<FieldController>();	// フィールド情報取得

					FieldObjController obj = fieldInfo.FieldObj;
					if( obj != null )
					{
						map[ c, r ] = ( obj.CanMove )? ObjType.CanMove : ObjType.CanNotMove;
						continue;
					}
				}
	
				// ユニットチェック
				GameObject target = unitRoot.GetUnit( c, r );
				if( target != null )
				{
					UnitController unit = target.GetComponent<UnitController>();	// ユニット情報取得
	
					// Skipping the unit itself keeps its current cells None, so CanMove treats
					// them as free, for example the cell it is leaving.
					if( unit.Uid == uid ) continue;
					map[ c, r ] = ( unit.Stand == stand )? ObjType.Player : ObjType.Enemy;
					continue;
				}
			}
		}

		return map;
	}

	public enum ObjType { None, Player, Enemy, CanMove, CanNotMove, }

	/// <summary>
	/// rewrite true discards the recorded range by allocating a fresh all-false array; the field
	/// display of every cell is cleared either way.
	/// </summary>
	public void HideMoveRange( bool rewrite )
	{
		if( rewrite )
			currentMoveRange = new bool[ GameUtility.FIELD_COL, GameUtility.FIELD_ROW ];

		for( int cnt_c = 0; cnt_c < GameUtility.FIELD_COL; cnt_c++ )
		{
			for( int cnt_r = 0; cnt_r < GameUtility.FIELD_ROW; cnt_r++ )
			{
				fieldRoot.HideMoveRange( cnt_c, cnt_r );
			}
		}
	}
}
