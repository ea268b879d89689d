/*
 * General extension helpers for joining sequences into strings, bounded array reads, in-place
 * shuffling, truncating arrays and simple hashing, plus a builder that describes what evolving a
 * unit would consume. For each material slot of the evolution target, the builder sorts the
 * player's matching units into decked, exploring, favorite or free. Among the free units, it
 * records the one whose position matches how many earlier slots asked for the same material.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections;

public static class MenuUtility{
	
	public static string MkString<T>( this IEnumerable<T> e ){
		return (e).MkString( string.Empty, string.Empty, string.Empty );
	}
	public static string MkString<T>( this IEnumerable<T> e, string sep ){
		return (e).MkString( string.Empty, sep, string.Empty );
	}
	/// <summary>
	/// Each item is preceded by sep, so one leading separator is removed at offset left.Length. For
	/// example, 1,2 with "[", ",", "]" builds "[,1,2]" and returns "[1,2]". Empty input skips the
	/// removal and returns left+right.
	/// </summary>
	public static string MkString<T>( this IEnumerable<T> e, string left, string sep, string right ){
		StringBuilder builder = new StringBuilder( left );
		bool any = false;
		foreach( var item in e ){
			any = true;
			builder.Append( sep );
			builder.Append( item );
		}
		builder.Append( right );
		if( any )builder.Remove( left.Length , sep.Length );
		return builder.ToString();
	}
	
	public static T GetOrElse<T>( this T[] a, int index, T alternative ){
		if( a == null )return alternative;
		if( a.Length <= index )return alternative;
		return a[ index ];
	}
	public static T GetOrNull<T>( this T[] a, int index ) where T : class {
		return a.GetOrElse( index, (T)null );
	}
	
	public static void Swap<T>( ref T a, ref T b ){
		T tmp = a; a = b; b = tmp;
	}
	
	public static void Shuffle<T>( this T[] a ){
		if( a == null )return;
		// Each position i swaps with a random index from i to the end, since the int overload of
		// Range excludes its maximum. The last element needs no pass of its own.
		for( int i = 0; i < a.Length - 1; ++i ){
			int k = UnityEngine.Random.Range( i, a.Length );
			if( i != k )Swap( ref a[ i ], ref a[ k ] );
		}
	}
	
	public static T[] Take<T>( this T[] a, int count ){
		if( a == null )return null;
		int realCount = Math.Min( a.Length , count );
		if( realCount == 0 )return new T[ 0 ];
		// The result has length count, not realCount, so a count larger than the source leaves
		// default values at the tail. For example, three items with count 5 give the three items
		// and two defaults.
		var ret = new T[ count ];
		Array.Copy( a, ret, realCount );
		return ret;
	}
	
	public static int GetHash( this int[] a ){
		// The hash starts from the length and folds each element in with multiplier 17, wrapping
		// on overflow in unchecked code. For example, {1,2} goes 2, 35, 597.
		int hash = a.Length;
		for( int i = 0; i < a.Length; ++i ){
			hash = hash * 17 + a[ i ];
		}
		return hash;
	}
	public static int GetHash( this char[] a ){
		int hash = a.Length;
		for( int i = 0; i < a.Length; ++i ){
			hash = hash * 17 + a[ i ];
		}
		return hash;
	}
	
	//------------------------------------------------------------------------
	// 進化情報生成
	//------------------------------------------------------------------------
	public static UnitEvolutionModel GetUnitEvolutionModel( int mid ){
		UnitEvolutionModel result = new UnitEvolutionModel();
		result.baseMid = mid;
		
		UnitMasterModel unitMasterData = MasterManager.Instance.GetEvolutionUnit( mid );
		result.resultMid = unitMasterData.id;
		
		UserModel			userData	= UserManager.Instance.User;
		MenuManager			menuManager	= MenuManager.Instance;
		
		int gupNum = unitMasterData.GetGupNum();
		
		for( int i = 0 ; i < GameUtility.EVOLUTION_MATERIAL_NUM_MAX ; ++i )
		{
			int materialMid = unitMasterData.GetGup( i );
			
			if( materialMid != 0 )
			{
				UnitModel[] materialUnitList = userData.FindUnitsById( materialMid );
				
				int ownedCount			= materialUnitList.Length;

				int materialDuplicatedCount	= 0;
				// Counts earlier slots needing the same material, so repeated slots point at
				// different owned units.
				for( int j = 0 ; j < i ; j++ )
				{
					if( unitMasterData.GetGup( j ) == materialMid ) {
						materialDuplicatedCount++;
					}
				}
				
				int consumableCount		= 0;
				int materialDeckedCount		= 0;
				int materialExploreCount	= 0;
				int materialFavoriteCount	= 0;
				int consumableUid			= 0;
				
				foreach( UnitModel unitData in materialUnitList )
				{
					int itemUid		= unitData.Uid;
					if( userData.IsDecked( itemUid ) ) {
						materialDeckedCount++;
					} else if( menuManager.IsExploring( itemUid ) ) {
						materialExploreCount++;
					} else if( menuManager.FavoriteUnitContains( itemUid ) ) {
						materialFavoriteCount++;
					} else {
						// Keeps the free unit whose zero-based index equals the duplicate count,
						// so the second slot for a material takes the second free unit. If there
						// are too few free units, consumableUid stays 0.
						if( consumableCount == materialDuplicatedCount ) {
							consumableUid	= unitData.Uid;
						}
						consumableCount++;
					}
				}
				
				// 全部足しても数が合わなかったら、通知対象以外を使っているので、警告が必要
				GameUtility.Assert( ownedCount == consumableCount + materialDeckedCount + materialExploreCount + materialFavoriteCount , "MenuUtility" , "error" );
				
				result.materials[ i ].mid				= materialMid;
				result.materials[ i ].ownedCount		= ownedCount;
				result.materials[ i ].duplicatedCount		= materialDuplicatedCount;
				result.materials[ i ].deckedCount		= materialDeckedCount;
				result.materials[ i ].exploreCount		= materialExploreCount;
				result.materials[ i ].favoriteCount		= materialFavoriteCount;
				result.materials[ i ].consumableUid		= consumableUid;
			} else
			{
				// Slots whose material id is 0 are cleared field by field.
				result.materials[ i ].mid				= 0;
				result.materials[ i ].ownedCount		= 0;
				result.materials[ i ].duplicatedCount		= 0;
				result.materials[ i ].deckedCount		= 0;
				result.materials[ i ].exploreCount		= 0;
				result.materials[ i ].favoriteCount		= 0;
				result.materials[ i ].consumableUid		= 0;
				
			}
		}
		
		return result;
	}
	
}
