/*
 * Holds a user's profile values, book statuses and owned units in memory. Building from a
 * LoadUserModel and calling Update later both go through Renewal to copy the scalar and message
 * fields, then merge books by mid and units by uid. The constructor only ever raises a book's
 * status, while Update overwrites it. AddUnit and LostUnit replace the units array wholesale, and
 * each then calls UpdateUnitTable to rebuild the uid-keyed Hashtable. GetUnit, and every deck
 * query that resolves uids, depends on that rebuild following every change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class UserModel
{
	private string name;

	private int lv;

	private int exp;

	private int nowLvExp;

	private int nextLvExp;

	private GameUtility.Attr attr;

	private int costMax;

	private int monMax;

	private int staDrug;

	/// <summary>
	/// This public field and the Deck property give the same instance.
	/// </summary>
	public DeckModel deck = new DeckModel();

	private long coin;

	private int point;

	private int mstone;

	private int reviews;

	private int slate;

	private int vsTicket;

	private string lmsg;

	private string nLmsg;

	private string nLmsgDate;

	private ScrollInfoModel[] imsg;

	private string gmsg;

	private string nGmsg;

	private string nGmsgDate;

	private string emsg;

	private string emsgBegin;

	private string emsgEnd;

	private GpGachaModel fGacha;

	private RareGachaModel rGacha;

	private RareGachaModel rEGacha;

	private EventGachaModel eGacha;

	private int lgwCnt;

	private int lgcCnt;

	private int lgCnt;

	private WelcomeBonusModel[] lgwItems;

	private LoginItemModel[] lgcItems;

	private LoginItemModel[] lgItems;

	private RewardRgeModel rewardRge;

	private int[] slateReHis;

	private SynBonusModel[] synBonuses;

	/// <summary>
	/// Keyed by mid. The values are the UserBookModel objects taken from the load model itself, so
	/// later status writes change those objects.
	/// </summary>
	private Dictionary<int, UserBookModel> books = new Dictionary<int, UserBookModel>();

	/// <summary>
	/// This is null until the first AddUnit; UnitCount and FindUnitsById report a null array as
	/// empty.
	/// </summary>
	private UnitModel[] units;

	/// <summary>
	/// Maps uid to UnitModel and must mirror units. It is rebuilt in full after every add or
	/// removal.
	/// </summary>
	private Hashtable unitTable = new Hashtable();

	private UserModel()
	{
	}

	/// <summary>
	/// This leaves units null and books empty.
	/// </summary>
	public UserModel(string name)
	{
		this.name = name;
	}

	/// <summary>
	/// Renewal runs first, then books are merged. When the same mid appears more than once in the
	/// incoming list, the entry keeps whichever status compares greater.
	/// </summary>
	public UserModel(LoadUserModel model)
	{
		Renewal(model);
		UserBookModel[] array = model.books;
		foreach (UserBookModel userBookModel in array)
		{
			if (books.ContainsKey(userBookModel.mid))
			{
				if (books[userBookModel.mid].status < userBookModel.status)
				{
					books[userBookModel.mid].status = userBookModel.status;
				}
			}
			else
			{
				books.Add(userBookModel.mid, userBookModel);
			}
		}
		// Units go through AddUnit, so a repeated muid is logged and skipped rather than added
		// twice.
		AddUnitModel[] units = model.units;
		foreach (AddUnitModel addModel in units)
		{
			AddUnit(addModel);
		}
	}

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}

	public int Lv
	{
		get
		{
			return lv;
		}
		set
		{
			lv = value;
		}
	}

	public int Exp
	{
		get
		{
			return exp;
		}
		set
		{
			exp = value;
		}
	}

	public int NowLvExp
	{
		get
		{
			return nowLvExp;
		}
		set
		{
			nowLvExp = value;
		}
	}

	public int NextLvExp
	{
		get
		{
			return nextLvExp;
		}
		set
		{
			nextLvExp = value;
		}
	}

	/// <summary>
	/// This has no setter; only Renewal assigns attr.
	/// </summary>
	public GameUtility.Attr Attr
	{
		get
		{
			return attr;
		}
	}

	public int CostMax
	{
		get
		{
			return costMax;
		}
		set
		{
			costMax = value;
		}
	}

	public int MonMax
	{
		get
		{
			return monMax;
		}
		set
		{
			monMax = value;
		}
	}

	public int StaDrug
	{
		get
		{
			return staDrug;
		}
		set
		{
			staDrug = value;
		}
	}

	public long Coin
	{
		get
		{
			return coin;
		}
		set
		{
			coin = value;
		}
	}

	public int Point
	{
		get
		{
			return point;
		}
		set
		{
			point = value;
		}
	}

	public int Mstone
	{
		get
		{
			return mstone;
		}
		set
		{
			mstone = value;
		}
	}

	public int Reviews
	{
		get
		{
			return reviews;
		}
		set
		{
			reviews = value;
		}
	}

	public int Slate
	{
		get
		{
			return slate;
		}
		set
		{
			slate = value;
		}
	}

	public int VsTicket
	{
		get
		{
			return vsTicket;
		}
		set
		{
			vsTicket = value;
		}
	}

	public string Lmsg
	{
		get
		{
			return lmsg;
		}
		set
		{
			lmsg = value;
		}
	}

	public string NLmsg
	{
		get
		{
			return nLmsg;
		}
		set
		{
			nLmsg = value;
		}
	}

	public string NLmsgDate
	{
		get
		{
			return nLmsgDate;
		}
		set
		{
			nLmsgDate = value;
		}
	}

	public ScrollInfoModel[] Imsg
	{
		get
		{
			return imsg;
		}
		set
		{
			imsg = value;
		}
	}

	public string Gmsg
	{
		get
		{
			return gmsg;
		}
		set
		{
			gmsg = value;
		}
	}

	public string NGmsg
	{
		get
		{
			return nGmsg;
		}
		set
		{
			nGmsg = value;
		}
	}

	public string NGmsgDate
	{
		get
		{
			return nGmsgDate;
		}
		set
		{
			nGmsgDate = value;
		}
	}

	public string Emsg
	{
		get
		{
			return emsg;
		}
		set
		{
			emsg = value;
		}
	}

	public string EmsgBegin
	{
		get
		{
			return emsgBegin;
		}
		set
		{
			emsgBegin = value;
		}
	}

	public string EmsgEnd
	{
		get
		{
			return emsgEnd;
		}
		set
		{
			emsgEnd = value;
		}
	}

	public GpGachaModel FGacha
	{
		get
		{
			return fGacha;
		}
		set
		{
			fGacha = value;
		}
	}

	public RareGachaModel RGacha
	{
		get
		{
			return rGacha;
		}
		set
		{
			rGacha = value;
		}
	}

	public RareGachaModel REGacha
	{
		get
		{
			return rEGacha;
		}
		set
		{
			rEGacha = value;
		}
	}

	public EventGachaModel EGacha
	{
		get
		{
			return eGacha;
		}
		set
		{
			eGacha = value;
		}
	}

	public int LgwCnt
	{
		get
		{
			return lgwCnt;
		}
		set
		{
			lgwCnt = value;
		}
	}

	public int LgcCnt
	{
		get
		{
			return lgcCnt;
		}
		set
		{
			lgcCnt = value;
		}
	}

	public int LgCnt
	{
		get
		{
			return lgCnt;
		}
		set
		{
			lgCnt = value;
		}
	}

	public WelcomeBonusModel[] LgwItems
	{
		get
		{
			return lgwItems;
		}
		set
		{
			lgwItems = value;
		}
	}

	public LoginItemModel[] LgcItems
	{
		get
		{
			return lgcItems;
		}
		set
		{
			lgcItems = value;
		}
	}

	public LoginItemModel[] LgItems
	{
		get
		{
			return lgItems;
		}
		set
		{
			lgItems = value;
		}
	}

	public RewardRgeModel RewardRge
	{
		get
		{
			return rewardRge;
		}
		set
		{
			rewardRge = value;
		}
	}

	public int[] SlateReHis
	{
		get
		{
			return slateReHis;
		}
		set
		{
			slateReHis = value;
		}
	}

	public SynBonusModel[] SynBonuses
	{
		get
		{
			return synBonuses;
		}
		set
		{
			synBonuses = value;
		}
	}

	/// <summary>
	/// Returns the live dictionary, so callers can change the stored books.
	/// </summary>
	public Dictionary<int, UserBookModel> Books
	{
		get
		{
			return books;
		}
	}

	/// <summary>
	/// AddUnit and LostUnit assign a new array instead of editing this one, so an array obtained
	/// earlier keeps the old contents.
	/// </summary>
	public UnitModel[] Units
	{
		get
		{
			return units;
		}
	}

	public Hashtable UnitTable
	{
		get
		{
			return unitTable;
		}
	}

	public int UnitCount
	{
		get
		{
			if (units == null)
			{
				return 0;
			}
			return units.Length;
		}
	}

	/// <summary>
	/// Returns null for a uid that is not in the table.
	/// </summary>
	public UnitModel GetUnit(int uid)
	{
		if (unitTable.ContainsKey(uid))
		{
			return (UnitModel)unitTable[uid];
		}
		return null;
	}

	/// <summary>
	/// The result has the same length and order as uids, with null in each slot whose uid is
	/// unknown. A null input returns null.
	/// </summary>
	public UnitModel[] GetUnits(int[] uids)
	{
		if (uids == null)
		{
			return null;
		}
		UnitModel[] array = new UnitModel[uids.Length];
		for (int i = 0; i < uids.Length; i++)
		{
			array[i] = GetUnit(uids[i]);
		}
		return array;
	}

	/// <summary>
	/// Matches on the unit type Id, not on uid, so several owned copies can be returned. They come
	/// back in units order, and an empty array means no match.
	/// </summary>
	public UnitModel[] FindUnitsById(int id)
	{
		if (Units == null)
		{
			return new UnitModel[0];
		}
		List<UnitModel> list = new List<UnitModel>();
		UnitModel[] units = Units;
		foreach (UnitModel unitModel in units)
		{
			if (unitModel.Id == id)
			{
				list.Add(unitModel);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Same scan as the other overload, followed by List.Sort with the comparer. That sort is not
	/// stable, so units the comparer treats as equal may change order.
	/// </summary>
	public UnitModel[] FindUnitsById(int id, IComparer<UnitModel> comparer)
	{
		if (Units == null)
		{
			return new UnitModel[0];
		}
		List<UnitModel> list = new List<UnitModel>();
		UnitModel[] units = Units;
		foreach (UnitModel unitModel in units)
		{
			if (unitModel.Id == id)
			{
				list.Add(unitModel);
			}
		}
		list.Sort(comparer);
		return list.ToArray();
	}

	public DeckModel Deck
	{
		get
		{
			return deck;
		}
	}

	/// <summary>
	/// Overwrites the scalar and message fields only; books, units and deck are left alone. Arrays
	/// and models are assigned by reference from the load model.
	/// </summary>
	private void Renewal(LoadUserModel model)
	{
		lmsg = model.lmsg;
		nLmsg = model.nLmsg;
		nLmsgDate = model.nLmsgDate;
		imsg = model.imsg;
		gmsg = model.gmsg;
		nGmsg = model.nGmsg;
		nGmsgDate = model.nGmsgDate;
		emsg = model.emsg;
		emsgBegin = model.emsgBegin;
		emsgEnd = model.emsgEnd;
		fGacha = model.fGacha;
		rGacha = model.rGacha;
		rEGacha = model.rEGacha;
		eGacha = model.eGacha;
		lgwCnt = model.lgwCnt;
		lgwItems = model.lgwItems;
		lgcCnt = model.lgcCnt;
		lgcItems = model.lgcItems;
		lgCnt = model.lgCnt;
		lgItems = model.lgItems;
		name = model.name;
		lv = model.lv;
		exp = model.exp;
		nowLvExp = model.nowLvExp;
		nextLvExp = model.nextLvExp;
		attr = model.attr;
		costMax = model.costMax;
		monMax = model.monMax;
		staDrug = model.staDrug;
		coin = model.coin;
		point = model.point;
		mstone = model.mstone;
		reviews = model.reviews;
		slate = model.slate;
		vsTicket = model.bTicket;
		rewardRge = model.rewardRge;
		slateReHis = model.slateReHis;
		synBonuses = model.synBonuses;
	}

	/// <summary>
	/// Rebuilds the whole table from units, so it must run after every replacement of that array.
	/// It expects units to be non-null.
	/// </summary>
	private void UpdateUnitTable()
	{
		if (unitTable.Count > 0)
		{
			unitTable.Clear();
		}
		for (int i = 0; i < units.Length; i++)
		{
			unitTable[units[i].Uid] = units[i];
		}
	}

	/// <summary>
	/// Sums Cost over the DECK_NUM_MAX slots of one deck row. A uid with no owned unit, such as an
	/// empty slot, adds nothing, so units costing 10 and 12 plus one unknown uid give 22.
	/// </summary>
	public int GetCost(int deckIndex)
	{
		int num = 0;
		for (int i = 0; i < DeckModel.DECK_NUM_MAX; i++)
		{
			int uid = Deck.Decks[deckIndex, i];
			UnitModel unit = GetUnit(uid);
			if (unit != null)
			{
				num += unit.Cost;
			}
		}
		return num;
	}

	public bool IsDecked(int uid)
	{
		return Deck.Constains(uid);
	}

	/// <summary>
	/// Visits every decked uid with no early exit; the closure sets ret once any decked unit has
	/// this type Id.
	/// </summary>
	public bool IsDeckedWithId(int id)
	{
		bool ret = false;
		Deck.ForEach(delegate(int uid)
		{
			UnitModel unit2 = GetUnit(uid);
			if (unit2 != null && unit2.Id == id)
			{
				ret = true;
			}
		});
		return ret;
	}

	/// <summary>
	/// Counts the given models whose uid sits in any deck. Each element must be non-null.
	/// </summary>
	public int GetDeckedCount(UnitModel[] models)
	{
		int num = 0;
		foreach (UnitModel unitModel in models)
		{
			if (IsDecked(unitModel.Uid))
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// A uid that already exists is logged and ignored. Otherwise the units are copied into an
	/// array one longer with the new unit last, and the table is rebuilt.
	/// </summary>
	public void AddUnit(UnitModel newUnitModel)
	{
		if (unitTable.ContainsKey(newUnitModel.Uid))
		{
			Debug.LogError("Unit already exist:" + newUnitModel.Uid);
			return;
		}
		UnitModel[] array = new UnitModel[UnitCount + 1];
		int num = 0;
		if (units != null)
		{
			UnitModel[] array2 = units;
			foreach (UnitModel unitModel in array2)
			{
				array[num++] = unitModel;
			}
		}
		array[num] = newUnitModel;
		units = array;
		UpdateUnitTable();
	}

	public void AddUnit(AddUnitModel addModel)
	{
		AddUnit(addModel.mid, addModel.muid, addModel.monLv, addModel.monSlv, addModel.monExp, addModel.sub1Attr, addModel.sub2Attr);
	}

	/// <summary>
	/// Builds the unit through UnitModel.GetUnitModel, then follows the same duplicate check as the
	/// other AddUnit overloads.
	/// </summary>
	public void AddUnit(int id, int uid, int lv, int slv, int exp, int sub1Attr, int sub2Attr)
	{
		UnitModel newUnitModel = UnitModel.GetUnitModel(id, uid, lv, slv, exp, sub1Attr, sub2Attr);
		AddUnit(newUnitModel);
	}

	/// <summary>
	/// An unknown uid is only logged. Since uids are unique through AddUnit, exactly one entry is
	/// dropped and the new array fits it exactly.
	/// </summary>
	public void LostUnit(int uid)
	{
		if (!unitTable.ContainsKey(uid))
		{
			Debug.LogError("Unit not found:" + uid);
			return;
		}
		UnitModel[] array = new UnitModel[units.Length - 1];
		int num = 0;
		UnitModel[] array2 = units;
		foreach (UnitModel unitModel in array2)
		{
			if (unitModel.Uid != uid)
			{
				array[num++] = unitModel;
			}
		}
		units = array;
		UpdateUnitTable();
	}

	/// <summary>
	/// True for any status other than None, for example a unit that has been seen but not obtained.
	/// </summary>
	public bool IsUnitUnlocked(int id)
	{
		if (!books.ContainsKey(id))
		{
			return false;
		}
		return books[id].status != GameUtility.BookStatus.None;
	}

	/// <summary>
	/// True only for the Geted status.
	/// </summary>
	public bool HasUnitGot(int id)
	{
		if (!books.ContainsKey(id))
		{
			return false;
		}
		return books[id].status == GameUtility.BookStatus.Geted;
	}

	/// <summary>
	/// Uses WWWManager.Instance.Now as the current time.
	/// </summary>
	public bool HasSynBonus(GameUtility.SynBonusType type)
	{
		return HasSynBonus(type, WWWManager.Instance.Now);
	}

	/// <summary>
	/// True if any bonus of this type has now within its begin/end period; a null list gives false.
	/// </summary>
	public bool HasSynBonus(GameUtility.SynBonusType type, DateTime now)
	{
		if (synBonuses == null)
		{
			return false;
		}
		SynBonusModel[] array = synBonuses;
		foreach (SynBonusModel synBonusModel in array)
		{
			if (GameUtility.IsInPeriod(synBonusModel.beginAt, synBonusModel.endAt, now) && synBonusModel.type == (int)type)
			{
				return true;
			}
		}
		return false;
	}

	public SynBonusModel GetSynBonus(GameUtility.SynBonusType type)
	{
		return GetSynBonus(type, WWWManager.Instance.Now);
	}

	/// <summary>
	/// Returns the first active bonus of the type in array order, or null when there is none.
	/// </summary>
	public SynBonusModel GetSynBonus(GameUtility.SynBonusType type, DateTime now)
	{
		if (synBonuses == null)
		{
			return null;
		}
		SynBonusModel[] array = synBonuses;
		foreach (SynBonusModel synBonusModel in array)
		{
			if (GameUtility.IsInPeriod(synBonusModel.beginAt, synBonusModel.endAt, now) && synBonusModel.type == (int)type)
			{
				return synBonusModel;
			}
		}
		return null;
	}

	/// <summary>
	/// Unlike the constructor, this writes the incoming book status even when it is lower than the
	/// stored one. Owned units that are missing from the model are kept, not removed.
	/// </summary>
	public void Update(LoadUserModel model)
	{
		Renewal(model);
		UserBookModel[] array = model.books;
		foreach (UserBookModel userBookModel in array)
		{
			if (books.ContainsKey(userBookModel.mid))
			{
				books[userBookModel.mid].status = userBookModel.status;
			}
			else
			{
				books.Add(userBookModel.mid, userBookModel);
			}
		}
		AddUnitModel[] units = model.units;
		foreach (AddUnitModel addUnitModel in units)
		{
			int muid = addUnitModel.muid;
			UnitModel unit = GetUnit(muid);
			// For an existing unit only Exp, Lv and SLv are refreshed, and its other values stay
			// as they were.
			if (unit != null)
			{
				unit.Exp = addUnitModel.monExp;
				unit.Lv = addUnitModel.monLv;
				unit.SLv = addUnitModel.monSlv;
			}
			else
			{
				AddUnit(addUnitModel);
			}
		}
	}
}
