/*
 * Tracks one dungeon's per-floor progress in a dictionary keyed by floor id. It is built from a
 * LoadUserDungeonModel, or from an id with either no floors or one just-unlocked floor. GetFloor
 * returns null for unknown ids. AddFloor, BreakFloor and ClearFloor add floors or set their flags.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class UserDungeonModel
{
	private int id;
	private Dictionary<int, UserFloorModel> floorDic;

	public UserDungeonModel( LoadUserDungeonModel loadModel )
	{
		id = loadModel.dungId;


		LoadUserFloorModel[] floors = loadModel.floors;
		int floorCount = floors.Length;
		// Capacity matches the loaded floor count, and Add throws if two loaded floors share an
		// fid.
		floorDic = new Dictionary<int, UserFloorModel>( floorCount );
		foreach( LoadUserFloorModel loadFloor in floors )
		{
			var floor = new UserFloorModel( loadFloor.fid, loadFloor.breaked, loadFloor.cleared );
			floorDic.Add ( floor.Id, floor );
		}
	}

	public UserDungeonModel( int id )
	{
		this.id = id;
		floorDic = new Dictionary<int, UserFloorModel>();
	}

	public UserDungeonModel( int id, int fId )
	{
		this.id = id;
		floorDic = new Dictionary<int, UserFloorModel>();
		floorDic.Add ( fId, new UserFloorModel( fId, 0, 0 ) ); /*解禁したばっかでまだ入ってすらいないタイミング用*/
	}

	public int Id
	{
		get {return id;}
	}

	public UserFloorModel GetFloor( int id )
	{
		if( !floorDic.ContainsKey( id ) ) return null;
		return floorDic[id];
	}

	/*フロア追加*/
	public void AddFloor( int id )
	{
		if (!floorDic.ContainsKey (id)) 
		{
			floorDic.Add( id, new UserFloorModel( id, 0, 0 ) );
		}
	}

	/*解析*/
	public void BreakFloor( int id )
	{
		if (!floorDic.ContainsKey (id)) 
		{
			floorDic.Add( id, new UserFloorModel( id, 1, 0 ) ); /*一応解析しないで入っちゃうケースにもそなえておく*/
		}

		UserFloorModel floor = floorDic[id];
		floor.Breaked = true;
	}

	/*クリア*/
	public void ClearFloor( int id )
	{
		// Unlike BreakFloor, an unknown id is not added here, so the indexer throws
		// KeyNotFoundException.
		UserFloorModel floor = floorDic[id];
		floor.Cleared = true;
	}
}
