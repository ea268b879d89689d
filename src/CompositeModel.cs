/*
 * Request and response payloads for combining material units into a base unit, plus a coin cost
 * formula that grows linearly with the base level and the material count.
 */
using UnityEngine;

public class CompositeRequestParams
{
	public int baseUid;
	public int[] materialUids;
}

public class WWWCompositeResultModel : WWWModel
{
	public CompositeResultModel vals;
}

public class CompositeResultModel
{
	public int upExp;			//増加した経験値
	public int upLv;			//増加したレベル
	public int upSlv;			//増加したスキルレベル
	public int[] bAttrExp;		//増加したベース属性の熟練度
	public int[] aAttrExp;		//増加した付加属性の熟練度
	public int sub1Attr;		//付加属性1の属性ID
	public int sub2Attr;		//付加属性2の属性ID
	public long coin;			//消費コイン数
	public GameUtility.SynBonusType bonus;//昇級演出
}

public class CompositeCalculator
{
	/// <summary>
	/// Example: a level 12 base with 3 materials costs 12 * 100 * 3 = 3600; zero materials gives 0.
	/// </summary>
	public static int CalcCost( int baseUnitLevel, int materialCount )
	{
		return baseUnitLevel * 100 * materialCount;
	}
}
