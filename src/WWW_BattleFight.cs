/*
 * Response whose vals holds a hash and an array of target enemies.
 */
using UnityEngine;
using LitJson;

public class WWWBattleFightModel : WWWModel
{
	public BattleFightModel vals;
}

public class BattleFightModel
{
	public string hash;
	public EnemyModel[] target;
}
