/*
 * Response classes for master data. AllMasterModel gathers the dungeon, unit, skill, field item,
 * reward and bonus tables along with the asset bundle lists. Those lists also arrive alone inside
 * WWWAssetBundleModel.
 */
using UnityEngine;
using LitJson;

public class WWWAllMasterModel : WWWModel
{
	public AllMasterModel vals;
}

public class AllMasterModel
{
	public DungeonMasterModel[] t_dungeon;
	public DungeonMasterModel[] n_dungeon;
	public DungeonMasterModel[] s_dungeon;
	public DungeonMasterModel[] g_dungeon;
	public UnitMasterModel[] units;
	public LUnitOptMasterModel[] largeUnits;
	public SkillMasterModel[] skills;
	public SkillMasterModel[] largeSkills;
	public LeaderSkillMasterModel[] leaderSkills;
	public FieldItemMasterModel[] fieldItems;
	public SlateRewardMasterModel[] slateRewards;
	public WWWAssetBundleAdapter asset;
	public BonusModel[] bonuses;
}

public class WWWAssetBundleModel : WWWModel
{
	public WWWAssetBundleAdapter vals;
}

public class WWWAssetBundleAdapter
{
	public AssetBundleMasterModel[] units;	
	public AssetBundleMasterModel[] unitsIcon;
	public AssetBundleMasterModel[] stages;
	public AssetBundleMasterModel[] stagesIcon;
	public AssetBundleMasterModel[] gachas;	
}

/// <summary>
/// One aid and ver pair per bundle entry.
/// </summary>
public class AssetBundleMasterModel
{
	public int aid;
	public int ver;
}
