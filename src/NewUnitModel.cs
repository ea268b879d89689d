/*
 * Uids of units marked new, with the same duplicate-skipping Add and Remove; the array constructor
 * keeps any duplicates it is given, and Contains is a linear scan.
 */
using System.Collections.Generic;
using System.Linq;

public class NewUnitModel
{
	public List<int> uids;

	public NewUnitModel()
	{
		uids	= new List<int>();
	}

	public NewUnitModel( int[] _uids )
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
