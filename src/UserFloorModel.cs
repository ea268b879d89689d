/*
 * Holds a floor id with settable broken and cleared flags; the constructor treats only the int 1
 * as true and any other value as false.
 */
using UnityEngine;

public sealed class UserFloorModel
{
	private int id;
	private bool breaked = false;
	private bool cleared = false;

	public UserFloorModel( int id, int breaked, int cleared )
	{
		this.id = id;
		this.breaked = breaked == 1;
		this.cleared = cleared == 1;
	}

	public int Id
	{
		get {return id;}
	}

	public bool Breaked{ 
		get{ return breaked;}
		set{ breaked = value;}
	}

	public bool Cleared{ 
		get{ return cleared;}
		set{ cleared = value;}
	}
}
