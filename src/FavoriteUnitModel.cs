/*
 * Favorite unit uids kept as a list: Add skips uids already present and Remove ignores absent
 * ones, while the array constructor copies entries as given, duplicates included.
 */
using System.Collections.Generic;
using System.Linq;

public class FavoriteUnitModel
{
	public List<int> uids;

	public FavoriteUnitModel()
	{
		uids	= new List<int>();
	}

	public FavoriteUnitModel( int[] _uids )
	{
		uids	= _uids.OfType<int>().ToList();
	}

	public bool Contains( int uid )
	{
		return uids.Contains( uid );
	}

	public void Add( int uid )
	{
		if( ! uids.Contains( uid ) )
			uids.Add( uid );
	}

	public void Remove( int uid )
	{
		if( uids.Contains( uid ) )
			uids.Remove( uid );
	}
}
