/*
 * Response holding the users returned for battle, each with id, name, level and points.
 */
using UnityEngine;

public sealed class WWWBattleGetUsersResultModel : WWWModel
{
	public BattleGetUsersResultModel vals;
}

public sealed class BattleGetUsersResultModel
{
	public BattleUserModel[] users;
}

public sealed class BattleUserModel
{
	public int id;
	public string name;
	public int lv;
	public int attr;
	public int lMid;
	public int point;
	public int bPoint;
}
