/*
 * Skill master data as the server sends it: each skill has ids, display text, required points,
 * range, type, max level, kind and eight integer parameters prm1 to prm8.
 */
using UnityEngine;
using System;

using SkillKind = Skill.SkillKind;
using SkillType = Skill.SkillType;

[System.Serializable]
public class WWWSkillModel : WWWModel
{
	public WWWSkillAdapter vals;
}

public class WWWSkillAdapter
{
	public SkillMasterModel[] skills;
}

public class SkillMasterModel
{
	public int id;
	public int cid;		//内容ID。バトルなどで使われるスキルプログラムを特定するために使用する
	public string name;
	public string comment;
	public int rqPoint;
	public int rge;
	public SkillType type;
	public int maxLv;
	public SkillKind kind;
	public int prm1;
	public int prm2;
	public int prm3;
	public int prm4;
	public int prm5;
	public int prm6;
	public int prm7;
	public int prm8;
}
