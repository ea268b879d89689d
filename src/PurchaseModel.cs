/*
 * Payloads for the purchase list and for redeeming a store receipt, with small flag helpers over
 * the raw server fields.
 */
using System;

public class WWWPurchaseGetListResultModel : WWWModel
{
	public PurchaseGetListResultModel vals;
}

public class PurchaseGetListResultModel
{
	public PurchaseModel[] purchases;
}

public class PurchaseModel
{
	public string key;
	public string name;
	public int mstone;
	public int price;
	public int status;
	public PurchaseBonusModel bonus;
	public string priceName = string.Empty;	//price の表示形式

	public bool HasBonus
	{
		get { return bonus != null; }
	}
	
	/// <summary>
	/// Only status 1 counts as purchasable; any other value, 0 or 2 included, reads false.
	/// </summary>
	public bool CanMakePurchase
	{
		get { return status == 1; }
	}
	
	public string PriceText
	{
		get { return priceName; }
	}
}

public class PurchaseBonusModel
{
	public int bType;
	public int bId;
	public int prm;
	public string endAt;

	/// <summary>
	/// bType 1 makes IsMonster true and 2 makes IsItem true; any other value leaves both false.
	/// </summary>
	public bool IsMonster
	{
		get { return bType == 1; }
	}
	
	public bool IsItem
	{
		get { return bType == 2; }
	}
	
	/// <summary>
	/// Parses endAt on every access instead of caching the result.
	/// </summary>
	public DateTime EndAt
	{
		get { return GameUtility.ParseDate(endAt); }
	}
}

public class PurchaseMstoneRequestParams
{
	public string receipt;		//受領したiTunesの情報
	public string signed_data;	//receiptのsigned_data(androidのみ)
	public string signature;	//receiptのsignature(androidのみ)
}

public class WWWPurchaseMstoneResultModel : WWWModel
{
	public PurchaseMstoneResultModel vals;
}

public class PurchaseMstoneResultModel
{
	public int mstone;
	public int bFlg;

	/// <summary>
	/// Only bFlg equal to 1 means a bonus; any other nonzero value reads false.
	/// </summary>
	public bool HasBonus
	{
		get { return bFlg == 1; }
	}
}
