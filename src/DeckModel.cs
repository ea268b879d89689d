/*
 * Keeps four decks of four unit uids each in one grid, one row per deck, plus which row is active.
 * SetDeck and ReplaceUnit set IsDirty, and its setter saves the decks through UserManager.
 * Changing ActiveDeckIndex saves the index the same way. Readers can copy the active row with
 * ActiveDeck or walk every cell with Constains and ForEach. Decks hands out the grid itself, so
 * writes made through it do not set IsDirty.
 */
using System;
using UnityEngine;

public class DeckModel
{
	public static readonly int DECK_NUM_MAX = 4;
	public static readonly int DECK_SLOT_NUM_MAX = 4;

	private int[,] decks = new int[DECK_NUM_MAX, DECK_SLOT_NUM_MAX];
	public int[,] Decks
	{
		get { return decks; }
	}

	private int activeDeckIndex;
	
	/// <summary>
	/// アクティブなデッキ番号
	/// setタイミングでセーブ操作が入るので注意
	/// </summary>
	public int ActiveDeckIndex
	{
		get
		{
			return activeDeckIndex;
		}

		set
		{
			// Only a real change saves, so setting the same index twice writes once.
			if(activeDeckIndex != value)
			{
				activeDeckIndex = value;
				UserManager.Instance.SaveActiveDeckIndex();
			}
		}
	}

	private bool isDirty;
	/// <summary>
	/// デッキ編成が書き換えられているかどうか
	/// dirtyになるとセーブして、サーバに通知する
	/// </summary>
	public bool IsDirty
	{
		get
		{
			return isDirty;
		}
		set
		{
			isDirty = value;
			// Setting false only clears the flag and does not save.
			if(value)
			{
				UserManager.Instance.SaveDecks();
			}
		}
	}

	public DeckModel() { }

	/// <summary>
	/// indexs is read row by row and needs at least 16 entries; for example, indexs[5] lands in
	/// decks[1, 1].
	/// </summary>
	public DeckModel(int active, int[] indexs)
	{
		decks = new int[DECK_NUM_MAX, DECK_SLOT_NUM_MAX];
		int count = 0;
		for(int i = 0; i < DECK_NUM_MAX; i++)
		{
			for(int j = 0; j < DECK_SLOT_NUM_MAX; j++)
			{
				decks[i, j] = indexs[count++];
			}
		}
		// The field starts at 0, so an active value of 0 saves nothing, while any other value
		// calls SaveActiveDeckIndex during construction.
		ActiveDeckIndex = active;
	}

	public void SetDeck(int deckIndex, int slot, int uid)
	{
		Decks[deckIndex, slot] = uid;
		IsDirty = true;
	}

	public void ReplaceUnit(int oldUid, int newUid)
	{
		for(int i = 0; i < DECK_NUM_MAX; i++)
		{
			for(int j = 0; j < DECK_SLOT_NUM_MAX; j++)
			{
				if(decks[i, j] == oldUid)
				{
					decks[i, j] = newUid;
				}
			}
		}
		// The flag is set, and so a save runs, even when no cell held oldUid.
		IsDirty = true;
	}

	public int[] ActiveDeck
	{
		get
		{
			// A copy, so changing the returned array leaves the deck unchanged.
			int[] deck = new int[DECK_SLOT_NUM_MAX];
			for(int i = 0; i < DECK_SLOT_NUM_MAX; i++)
			{
				deck[i] = decks[activeDeckIndex, i];
			}
			return deck;
		}
	}

	/// <summary>
	/// slot is treated as a deck row (0 to 3 here), and the deck counts as valid when its first
	/// cell is not INVALID_UID.
	/// </summary>
	public bool IsValidDeck(int slot)
	{
		if(decks == null) { return false; }
		if(slot < 0) { return false; }
		if(decks.GetLength(0) <= slot) { return false; }

		return decks[slot, 0] != GameUtility.INVALID_UID;
	}


	/// <summary>
	/// Scans all decks and returns on the first cell equal to uid.
	/// </summary>
	public bool Constains(int uid)
	{
		//２次元配列を直で回す
		int index;
		int[,] b = Decks;
		int length0 = b.GetLength(0);
		int length1 = b.GetLength(1);
		for (int i = 0; i < length0; i++)
		{
			for (int j = 0; j < length1; j++)
			{
				index = b[i, j];
				if (index == uid)
				{
					return true;
				}
			}
		}
		return false;
	}

	public void ForEach(Action<int> act)
	{
		if (null == act) return;
		//２次元配列を直で回す
		int index;
		int[,] b = Decks;
		int length0 = b.GetLength(0);
		int length1 = b.GetLength(1);
		// Visits all 16 cells row by row, repeated uids and INVALID_UID cells included.
		for (int i = 0; i < length0; i++)
		{
			for (int j = 0; j < length1; j++)
			{
				index = b[i, j];
				act(index);
			}
		}
	}
}
