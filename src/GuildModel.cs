/*
 * Holds a guild's serializable state and a member list. Each nurture stat (attack, HP, critical)
 * is one int array read at positions given by the Nurture enum: level, current exp, cumulative exp
 * at this level, cumulative exp for the next level, then buff. The get and set methods pick the
 * array by NurtureType, and the derived getters combine those slots into remaining exp and a gauge
 * ratio. GuildMemberListModel keeps members in an ArrayList in insertion order, plus a Hashtable
 * keyed by uid that is rebuilt from the list after each change.
 */
using System;
using System.Collections;

/// <summary>
/// ギルドのモデル.
/// </summary>
[Serializable]
public class GuildModel
{
	public long		id;			// ギルドID.
	public string	name;		// ギルド名.
	public int		lv;			// ギルドレベル.
	public int		rank;		// ランク.
	/// <summary>
	/// A getter or setter reads the element at its Nurture index, so reading Buff at index 4 needs
	/// an array of at least five elements.
	/// </summary>
	public int[]	atk;		// 攻撃力の育成情報.
	public int[]	hp;			// HPの育成情報.
	public int[]	critical;	// クリティカルの育成情報.
	public int		bPoint;		// バトルポイント.
	public long		mUid;		// ギルドマスターのユーザーID.
	public int		mMid;		// ギルドマスターのリーダーキャラID.
	public string	mName;		// ギルドマスターのユーザー名.
	public int		mCnt;		// 現在の所属人数.
	public int		maxMCnt;	// 最大所属人数.
	public int		maxInv;		// 最大招待数.
	public int		auto;		// 自動承認.
	public long		createdAt;	// 設立日時.

	/// <summary>
	/// ギルドに入っているか.
	/// </summary>
	public bool HasJoined
	{
		get
		{
			// Zero id means no guild; any other id counts as joined.
			return (this.id != 0);
		}
	}

	/// <summary>
	/// メンバーが満員か.
	/// </summary>
	public bool IsMemberFull
	{
		// Uses <=, so a count above the maximum also counts as full.
		get { return (this.maxMCnt <= this.mCnt); }
	}

	/// <summary>
	/// レベルの最大値に達しているか.
	/// </summary>
	public bool IsLvMax(GameUtility.NurtureType type)
	{
		// Only exact equality with 33 counts as maximum; GetNecessaryExpOfLevel and
		// GetExpRemainderRatio short-circuit to zero on it.
		return (this.GetLv(type) == 33); // 最大値と同じ値...
	}

	/// <summary>
	/// Member values 0 to 4 are the array indices used by every getter and setter, so reordering
	/// them changes which element each method touches.
	/// </summary>
	public enum Nurture
	{
		Level,
		Exp,
		LvExp,
		NextLvExp,
		Buff,
	}

	/// <summary>
	/// レベルを取得.
	/// </summary>
	public int GetLv(GameUtility.NurtureType type)
	{
		// NurtureType values other than Atk, HP and Crit return 0 instead of throwing.
		switch (type)
		{
		case GameUtility.NurtureType.Atk:
			return this.atk[(int)Nurture.Level];
		case GameUtility.NurtureType.HP:
			return this.hp[(int)Nurture.Level];
		case GameUtility.NurtureType.Crit:
			return this.critical[(int)Nurture.Level];
		default:
			return 0;
		}
	}


	/// <summary>
	/// Unlisted types fall through and nothing is written.
	/// </summary>
	public void SetLv(GameUtility.NurtureType type, int level)
	{
		switch (type)
		{
		case GameUtility.NurtureType.Atk:
			atk[(int)Nurture.Level] = level;
			break;
		case GameUtility.NurtureType.HP:
			hp[(int)Nurture.Level] = level;
			break;
		case GameUtility.NurtureType.Crit:
			critical[(int)Nurture.Level] = level;
			break;
		}
	}

	/// <summary>
	/// 現在経験値を取得.
	/// </summary>
	public int GetExp(GameUtility.NurtureType type)
	{
		switch (type)
		{
		case GameUtility.NurtureType.Atk:
			return this.atk[(int)Nurture.Exp];
		case GameUtility.NurtureType.HP:
			return this.hp[(int)Nurture.Exp];
		case GameUtility.NurtureType.Crit:
			return this.critical[(int)Nurture.Exp];
		default:
			return 0;
		}
	}

	public void SetExp(GameUtility.NurtureType type, int exp)
	{
		switch (type)
		{
		case GameUtility.NurtureType.Atk:
			atk[(int)Nurture.Exp] = exp;
			break;
		case GameUtility.NurtureType.HP:
			hp[(int)Nurture.Exp] = exp;
			break;
		case GameUtility.NurtureType.Crit:
			critical[(int)Nurture.Exp] = exp;
			break;
		}
	}

	/// <summary>
	/// 現在のレベルの累積経験値を取得.
	/// </summary>
	public int GetExpOfLv(GameUtility.NurtureType type)
	{
		switch (type)
		{
		case GameUtility.NurtureType.Atk:
			return this.atk[(int)Nurture.LvExp];
		case GameUtility.NurtureType.HP:
			return this.hp[(int)Nurture.LvExp];
		case GameUtility.NurtureType.Crit:
			return this.critical[(int)Nurture.LvExp];
		default:
			return 0;
		}
	}


	public void SetExpOfLv(GameUtility.NurtureType type, int exp)
	{
		switch (type)
		{
		case GameUtility.NurtureType.Atk:
			atk[(int)Nurture.LvExp] = exp;
			break;
		case GameUtility.NurtureType.HP:
			hp[(int)Nurture.LvExp] = exp;
			break;
		case GameUtility.NurtureType.Crit:
			critical[(int)Nurture.LvExp] = exp;
			break;
		}
	}
	/// <summary>
	/// 次のレベルの累積経験値を取得.
	/// </summary>
	public int GetExpOfNextLv(GameUtility.NurtureType type)
	{
		switch (type)
		{
		case GameUtility.NurtureType.Atk:
			return this.atk[(int)Nurture.NextLvExp];
		case GameUtility.NurtureType.HP:
			return this.hp[(int)Nurture.NextLvExp];
		case GameUtility.NurtureType.Crit:
			return this.critical[(int)Nurture.NextLvExp];
		default:
			return 0;
		}
	}


	public void SetExpOfNextLv(GameUtility.NurtureType type, int exp)
	{
		switch (type)
		{
		case GameUtility.NurtureType.Atk:
			atk[(int)Nurture.NextLvExp] = exp;
			break;
		case GameUtility.NurtureType.HP:
			hp[(int)Nurture.NextLvExp] = exp;
			break;
		case GameUtility.NurtureType.Crit:
			critical[(int)Nurture.NextLvExp] = exp;
			break;
		}
	}

	/// <summary>
	/// 前回のレベルからの経験値を取得.
	/// </summary>
	public int GetExpRemainder(GameUtility.NurtureType type)
	{
		// Example: exp 150 with a level start of 100 gives 50 earned inside the current level.
		return (this.GetExp(type) - this.GetExpOfLv(type));
	}

	/// <summary>
	/// 必要とする経験値を取得.
	/// </summary>
	public int GetExpLeft(GameUtility.NurtureType type)
	{
		// Example: a next-level total of 300 with exp 150 leaves 150 to go.
		return (this.GetExpOfNextLv(type) - this.GetExp(type));
	}

	/// <summary>
	/// 次のレベルに上がるために必要な経験値を取得.
	/// </summary>
	public int GetNecessaryExpOfLevel(GameUtility.NurtureType type)
	{
		if (this.IsLvMax(type))
		{ return 0; }

		// Width of the current level, e.g. 300 - 100 = 200.
		return (this.GetExpOfNextLv(type) - this.GetExpOfLv(type));
	}

	/// <summary>
	/// 経験値ゲージを割合で取得.
	/// </summary>
	public float GetExpRemainderRatio(GameUtility.NurtureType type)
	{
		if (this.IsLvMax(type))
		{ return 0.0f; }

		// Both sides are cast to float so the division doesn't truncate, e.g. 50 / 200 gives 0.25.
		return (float)(this.GetExpRemainder(type)) / (float)(this.GetNecessaryExpOfLevel(type));
	}

	/// <summary>
	/// バフを取得.
	/// </summary>
	public int GetBuff(GameUtility.NurtureType type)
	{
		// Unlike the other getters, buff reads as 0 when not in a guild, whatever the arrays hold.
		if (!this.HasJoined)
		{ return 0; }

		switch (type)
		{
		case GameUtility.NurtureType.Atk:
			return this.atk[(int)Nurture.Buff];
		case GameUtility.NurtureType.HP:
			return this.hp[(int)Nurture.Buff];
		case GameUtility.NurtureType.Crit:
			return this.critical[(int)Nurture.Buff];
		default:
			return 0;
		}
	}

	public void SetBuff(GameUtility.NurtureType type, int buff)
	{
		switch (type)
		{
		case GameUtility.NurtureType.Atk:
			atk[(int)Nurture.Buff] = buff;
			break;
		case GameUtility.NurtureType.HP:
			hp[(int)Nurture.Buff] = buff;
			break;
		case GameUtility.NurtureType.Crit:
			critical[(int)Nurture.Buff] = buff;
			break;
		}
	}
}

/// <summary>
/// ギルドメンバーのリスト.
/// </summary>
[Serializable]
public class GuildMemberListModel
{
	/// <summary>
	/// The array is the source of truth and keeps order; memberTable is an index by uid derived
	/// from it.
	/// </summary>
	private ArrayList memberArray = new ArrayList();
	private Hashtable memberTable = new Hashtable();

	/// <summary>
	/// メンバー.
	/// </summary>
	public ArrayList MemberArray
	{
		get { return this.memberArray; }
	}

	/// <summary>
	/// メンバーのハッシュ.
	/// </summary>
	public Hashtable MemberTable
	{
		get
		{
			// Rebuilt lazily whenever the table is empty, so an empty list rebuilds on every
			// access.
			if (this.memberTable.Count < 1)
			{ this.UpdateMemberTable(); }
			return this.memberTable;
		}
	}

	public GuildMemberListModel()
	{

	}

	/// <summary>
	/// Members with duplicate uids all enter the array, while the table keeps only the last one for
	/// each uid.
	/// </summary>
	public GuildMemberListModel(GuildMemberModel[] members)
	{
		foreach (GuildMemberModel member in members)
		{
			this.memberArray.Add(member);
		}

		this.UpdateMemberTable();
	}

	/// <summary>
	/// メンバーハッシュを更新.
	/// </summary>
	private void UpdateMemberTable()
	{
		this.memberTable.Clear();
		foreach (GuildMemberModel member in this.MemberArray)
		{
			this.memberTable[member.uid] = member;
		}
	}

	/// <summary>
	/// メンバーの数を取得.
	/// </summary>
	public int Count
	{
		get { return this.memberArray.Count; }
	}

	/// <summary>
	/// メンバーを追加.
	/// </summary>
	public void Add(GuildMemberModel[] members)
	{
		bool flag = false;
		foreach (GuildMemberModel member in members)
		{
			// Only uids present before this call are checked, because the table is refreshed after
			// the loop, so two new members with one uid in a single batch are both added.
			if (!this.memberTable.ContainsKey(member.uid))
			{
				this.memberArray.Add(member);
				flag = true;
			}
		}

		// The flag skips the rebuild when every member was already present.
		if (flag)
		{ this.UpdateMemberTable(); }
	}

	/// <summary>
	/// メンバーを除名.
	/// </summary>
	public void Remove(long uid)
	{
		// Only the first array entry with that uid is removed; the break leaves the foreach before
		// it can continue over the modified ArrayList, which would throw.
		if (this.memberTable.ContainsKey(uid))
		{
			foreach (GuildMemberModel member in this.memberArray)
			{
				if (member.uid == uid)
				{
					this.memberArray.Remove(member);
					break;
				}
			}
			this.UpdateMemberTable();
		}
	}

	/// <summary>
	/// メンバーを除名.
	/// </summary>
	public void Remove(GuildMemberModel member)
	{
		// Removal goes by uid, so another instance with the same uid removes the stored member.
		this.Remove(member.uid);
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Clear()
	{
		this.memberArray.Clear();
		this.memberTable.Clear();
	}
}
