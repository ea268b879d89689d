/*
 * Leader skill master data as the server sends it: each skill has a type, a target value, an
 * interval and three buff slots, each a BuffType with two integer values.
 */
using UnityEngine;
using System;

using LeaderSkillType = LeaderSkill.LeaderSkillType;

[System.Serializable]
public class WWWLeaderSkillModel : WWWModel
{
	public WWWLeaderSkillAdapter vals;
}

public class WWWLeaderSkillAdapter
{
	public LeaderSkillMasterModel[] skills;
}

public class LeaderSkillMasterModel
{
	public int id;
	public string name;
	public string comment;
	public LeaderSkillType sType;
	public int target;
	public int intervals;
	public BuffType type1;
	public int val11;
	public int val12;
	public BuffType type2;
	public int val21;
	public int val22;
	public BuffType type3;
	public int val31;
	public int val32;
}
