/*
 * Unit master data and added-unit payloads from the server. UnitMasterModel keeps the raw stats
 * and derives presence checks, the experience for a level, up to four gup rule ids, resource file
 * names built from the id, and a rarity rank that picks a frame asset.
 */
using UnityEngine;

[System.Serializable]
public class WWWUnitModel : WWWModel
{
	public WWWUnitAdapter vals;
}

public class WWWAddUnitModel : WWWModel
{
	public WWWAddUnitAdapter vals;
}

public class WWWUnitAdapter
{
	public UnitMasterModel[] units;
}

public class WWWAddUnitAdapter
{
	public AddUnitModel[] units;
}

public sealed class AddUnitModel
{
	public int mid;			// モンスターマスタID。
	public int muid;		// ユーザ所持モンスターID
	public int monExp;
	public int monLv;
	public int monSlv;
	public int[] bAttrExp;
	public int[] aAttrExp;
	public int sub1Attr;
	public int sub2Attr;
	
	public bool IsNew;		// DB結果が設定するのではなくメモリ上のものかどうかを判定する役割に変わった
}

public sealed class UnitMasterModel : MasterModel
{
	private static readonly string TAG = "UnitMasterModel";
	
	public int id;
	public string name;
	public int atk;
	public GameUtility.Attr attr;
	public GameUtility.UnitType mtype;
	public GameUtility.Ability ability;
	public GameUtility.Size size;
	public int skill;
	public int lSkill;
	public int evoStep;
	public int rarity;
	public int cost;
	public int cexp;	// 基礎熟練度値
	public int gtype;	// 経験値グループタイプ / 0：作成しない、1：通常の伸び、2：伸びが大きい、3：伸びが小さい
	public int mexp;	// 限界値
	public int sellk;
	public int coinUp;
	public int expUp;
	public int lvMax;
	public int hpMin;
	public int hpMax;
	public int atkMin;
	public int atkMax;
	public int defMin;
	public int defMax;
	public int eMaxLv;
	public int eHpMin;
	public int eHpMax;
	public int eAtkMin;
	public int eAtkMax;
	public int eDefMin;
	public int eDefMax;
	public int gupm;
	public int gup1;	// 修練(研究)所ルールID1
	public int gup2;	// 修練(研究)所ルールID2
	public int gup3;	// 修練(研究)所ルールID3
	public int gup4;	// 修練(研究)所ルールID4
	public int dropProb1;
	public int dropProbMid1;
	public int dropProb2;
	public int dropProbMid2;
	public int dropProb3;
	public int dropProbMid3;
	public int dir;
	public int bfY;
	public int mvRgeTL;
	public int mvRgeT;
	public int mvRgeTR;
	public int mvRgeL;
	public int mvRgeR;
	public int mvRgeBL;
	public int mvRgeB;
	public int mvRgeBR;
	
	public bool HasSkill()
	{
		return skill != 0;
	}
	
	public bool HasLSkill()
	{
		return lSkill != 0;
	}
	
	public bool HasAbility()
	{
		return ability != GameUtility.Ability.None;
	}
	
	public int AbilityId
	{
		get { return GameUtility.GetAbilityId(ability); }
	}
	
	public bool HasMtype()
	{
		return (mtype != GameUtility.UnitType.None);
	}
	
	/// <summary>
	/// Experience is (lv + 1) cubed times cexp / 100, rounded to nearest by adding 0.5 before
	/// truncation: lv 4 with cexp 150 gives 125 * 1.5 = 187.5, and adding 0.5 gives 188.
	/// </summary>
	public int GetExpOfLv( int lv )
	{
		return GetMaster2ExpOfLv( lv );
	}

	private int GetMaster2ExpOfLv( int lv )
	{
	    return (int)(Mathf.Pow(lv + 1, 3) * (cexp * 0.01f) + 0.5f);
	}

	/// <summary>
	/// Indexes 0 to 3 map to gup1 to gup4; any other index returns 0, the same value an unset slot
	/// holds.
	/// </summary>
	public int GetGup( int index )
	{
		switch( index )
		{
		case 0:
			return  gup1;
		case 1:
			return  gup2;
		case 2:
			return  gup3;
		case 3:
			return  gup4;
		}

		return 0;
	}

	/// <summary>
	/// Counts nonzero slots regardless of position, so with only gup1 and gup3 set it returns 2
	/// although GetGup(1) is 0; the count need not match the index range of the set slots.
	/// </summary>
	public int GetGupNum()
	{
		int num = 0;
		if ( gup1 != 0 )
		{
			++num;
		}
		if ( gup2 != 0 )
		{
			++num;
		}
		if ( gup3 != 0 )
		{
			++num;
		}
		if ( gup4 != 0 )
		{
			++num;
		}
		return num;
	}


	/// <summary>
	/// Keeps the remainder of the id after 3000000 and zero-pads it to at least five digits, so id
	/// 3000012 gives "ut00012_d"; the face and animation names below use the same scheme.
	/// </summary>
	public static string GetDetailFileName( int _id )
	{
		return string.Format( "ut{0:D5}_d", _id % 3000000 );
	}
	
	public string DetailFileName { get { return GetDetailFileName( id ); } }				//Unit Detail Character
	public string FaceFileName { get { return string.Format( "ut{0:D5}_f", id % 3000000 ); } }		//Unit Face Character !!! このメンバーが消えるときは GameUnitModel.FaceSpriteName を更新するのを忘れないように !!!
	public string SkillAnimName { get { return string.Format( "ua{0:D5}_s", id % 3000000 ); } }	//Unit Skill Animation
	public string IdleAnimName { get { return string.Format( "ua{0:D5}_i", id % 3000000 ); } }		//Unit Idle Animation
	/// <summary>
	/// Rarity 5 or above is Gold, 4 is Silver and 3 is Bronze; anything lower, 0 and negatives
	/// included, stays Normal.
	/// </summary>
	public GameUtility.RarityRank RarityRank
	{
		get
		{
			var rank = GameUtility.RarityRank.Normal;
			if ( 5 <= rarity )
				rank = GameUtility.RarityRank.Gold;
			else if ( rarity == 4 )
				rank = GameUtility.RarityRank.Silver;
			else if ( rarity == 3 )
				rank = GameUtility.RarityRank.Bronze;
			return rank;
		}
	}
	/// <summary>
	/// Embeds the integer value of the RarityRank enum as two digits, so the frame name follows the
	/// rarity thresholds above.
	/// </summary>
	public string FrameFileName { get { return string.Format( "mmh_c_frame{0:D2}", (int)RarityRank ); } }	//枠生成
}
