using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Save manager.
/// 端末に残すデータの読み書き
/// </summary>
/// <remarks>
/// Everything is kept in PlayerPrefs, one key for each value, and written out with
/// PlayerPrefs.Save() after each change, so it is still there after the program restarts. Lists
/// and models are kept as JSON through JSONSerializer; long values as text. A Load of something
/// never saved gives its default. The keys of mails, explore slots and the resume data carry an id
/// or name after their prefix, and every key written is listed under KEYS, so that DeleteResume and
/// DeleteAllData can find them.
/// </remarks>
public class SaveManager
{
	private static SaveManager instance;
	public static SaveManager Instance {
		get {
			if (instance == null) {
				instance = new SaveManager();
			}
			return instance;
		}
	}

	private const string KEYS					= "Keys";
	private const string UUID					= "UUID";
	private const string UID					= "Uid";
	private const string SOUND					= "Sound";
	private const string SE						= "SE";
	private const string LEFT_HAND				= "LeftHand";
	private const string DECKS					= "Decks";
	private const string ACTIVE_DECK_INDEX		= "ActiveDeckIndex";
	private const string FAVORITE_UNIT			= "FavoriteUnit";
	private const string NEW_UNIT				= "NewUnit";
	private const string MAIL_INDEX				= "MailIndex";
	private const string READ_MAILS				= "ReadMails";
	private const string MAIL					= "Mail.";			// + mail id
	private const string EXT_TUTORIAL_FLAG		= "ExtTutorialFlag";
	private const string SORT_TYPE				= "SortType";
	private const string SORT_TYPE2				= "SortType2";
	private const string FILTER_FLAG			= "FilterFlag";
	private const string NEWS_VIEWED_AT			= "NewsViewedAt";
	private const string NEWS_MESSAGE_HASH		= "NewsMessageHash";
	private const string LOGIN_DAYS				= "LoginDays";
	private const string LAST_RECEIVABLE_SLATE_REWARD = "LastReceivableSlateReward";
	private const string SLATE_REWARD_CHECK_LATER = "SlateRewardCheckLater";
	private const string BP_FEVER_END_TIME		= "BpFeverEndTime";
	private const string VS_TICKET_BET			= "VsTicketBet";
	private const string EXPLORE_INDEX			= "ExploreIndex";
	private const string EXPLORE				= "Explore.";		// + slot (seq)
	private const string RESTORE_EXPLORE		= "RestoreExplore";
	private const string NOTIFICATION_COUNT		= "NotificationCount";
	private const string LAST_NOTIFICATION_ID	= "LastNotificationId";
	private const string CONTINUE_HASH			= "ContinueHash";
	private const string RESUME					= "Resume.";		// + name

	/// <summary>
	/// What DeleteAllData keeps: the device's identity and its options.
	/// </summary>
	private static readonly string[] DEVICE_KEYS = { KEYS, UUID, UID, SOUND, SE, LEFT_HAND };

	private SaveManager()
	{
	}

	//----------------------------------------------------
	// 端末
	//----------------------------------------------------

	public string LoadUUID() { return PlayerPrefs.GetString(UUID, ""); }
	public void SaveUUID(string uuid) { SetString(UUID, uuid); }

	/// <summary>
	/// 0 until a login has saved the uid.
	/// </summary>
	public int LoadUid() { return PlayerPrefs.GetInt(UID, 0); }
	public void SaveUid(int uid) { SetInt(UID, uid); }

	//----------------------------------------------------
	// オプション
	//----------------------------------------------------

	public bool LoadSound() { return GetBool(SOUND, true); }
	public void SaveSound(bool on) { SetBool(SOUND, on); }

	public bool LoadSE() { return GetBool(SE, true); }
	public void SaveSE(bool on) { SetBool(SE, on); }

	public bool LoadLeftHand() { return GetBool(LEFT_HAND, false); }
	public void SaveLeftHand(bool on) { SetBool(LEFT_HAND, on); }

	//----------------------------------------------------
	// デッキ・ユニット
	//----------------------------------------------------

	/// <summary>
	/// The decks flattened row-major; empty when none are saved.
	/// </summary>
	public int[] LoadDecks() { return Get<int[]>(DECKS) ?? new int[0]; }
	public void SaveDecks(int[] decks) { Set(DECKS, decks); }
	public void DeleteDecks() { Delete(DECKS); }

	public int LoadActiveDeckIndex() { return PlayerPrefs.GetInt(ACTIVE_DECK_INDEX, 0); }
	public void SaveActiveDeckIndex(int index) { SetInt(ACTIVE_DECK_INDEX, index); }

	public int[] LoadFavoriteUnit() { return Get<int[]>(FAVORITE_UNIT) ?? new int[0]; }
	public void SaveFavoriteUnit(int[] uids) { Set(FAVORITE_UNIT, uids); }

	public int[] LoadNewUnit() { return Get<int[]>(NEW_UNIT) ?? new int[0]; }
	public void SaveNewUnit(int[] uids) { Set(NEW_UNIT, uids); }

	/// <summary>
	/// GameUtility.SortType values; the second key is Num (none) until one is chosen.
	/// </summary>
	public int LoadSortType() { return PlayerPrefs.GetInt(SORT_TYPE, 0); }
	public void SaveSortType(int sortType) { SetInt(SORT_TYPE, sortType); }

	public int LoadSortType2() { return PlayerPrefs.GetInt(SORT_TYPE2, (int)GameUtility.SortType.Num); }
	public void SaveSortType2(int sortType) { SetInt(SORT_TYPE2, sortType); }

	public int LoadFilterFlag() { return PlayerPrefs.GetInt(FILTER_FLAG, 0); }
	public void SaveFilterFlag(int flag) { SetInt(FILTER_FLAG, flag); }

	//----------------------------------------------------
	// メール
	//----------------------------------------------------

	public List<int> LoadMailIndex() { return Get<List<int>>(MAIL_INDEX) ?? new List<int>(); }
	public void SaveMailIndex(List<int> mailIndex) { Set(MAIL_INDEX, mailIndex); }

	public List<int> LoadReadMails() { return Get<List<int>>(READ_MAILS) ?? new List<int>(); }
	public void SaveReadMail(List<int> readMails) { Set(READ_MAILS, readMails); }

	/// <summary>
	/// Null when no mail of that id is saved.
	/// </summary>
	public MailModel LoadMail(int mailId) { return Get<MailModel>(MAIL + mailId); }
	public void SaveMail(MailModel mail) { Set(MAIL + mail.mail.id, mail); }
	public void DeleteMail(int mailId) { Delete(MAIL + mailId); }

	//----------------------------------------------------
	// メニュー
	//----------------------------------------------------

	public int LoadExtTutorialFlag() { return PlayerPrefs.GetInt(EXT_TUTORIAL_FLAG, 0); }
	public void SaveExtTutorialFlag(int flag) { SetInt(EXT_TUTORIAL_FLAG, flag); }

	/// <summary>
	/// DateTime ticks; 0 when never saved.
	/// </summary>
	public long LoadNewsViewedAt() { return GetLong(NEWS_VIEWED_AT); }
	public void SaveNewsViewedAt(long ticks) { SetLong(NEWS_VIEWED_AT, ticks); }

	public int LoadNewsMessageHash() { return PlayerPrefs.GetInt(NEWS_MESSAGE_HASH, 0); }
	public void SaveNewsMessageHash(int hash) { SetInt(NEWS_MESSAGE_HASH, hash); }

	public int LoadLoginDays() { return PlayerPrefs.GetInt(LOGIN_DAYS, 0); }
	public void SaveLoginDays(int days) { SetInt(LOGIN_DAYS, days); }

	public int LoadLastReceivableSlateReward() { return PlayerPrefs.GetInt(LAST_RECEIVABLE_SLATE_REWARD, 0); }
	public void SaveLastReceivableSlateReward(int count) { SetInt(LAST_RECEIVABLE_SLATE_REWARD, count); }

	public bool LoadSlateRewardCheckLater() { return GetBool(SLATE_REWARD_CHECK_LATER, false); }
	public void SaveSlateRewardCheckLater(bool later) { SetBool(SLATE_REWARD_CHECK_LATER, later); }

	public DateTime LoadBpFeverEndTime() { return new DateTime(GetLong(BP_FEVER_END_TIME)); }
	public void SaveBpFeverEndTime(DateTime time) { SetLong(BP_FEVER_END_TIME, time.Ticks); }

	public int LoadVsTicketBet() { return PlayerPrefs.GetInt(VS_TICKET_BET, 1); }
	public void SaveVsTicketBet(int bet) { SetInt(VS_TICKET_BET, bet); }

	//----------------------------------------------------
	// 探索
	//----------------------------------------------------

	public int LoadExploreIndex() { return PlayerPrefs.GetInt(EXPLORE_INDEX, 0); }
	public void SaveExploreIndex(int index) { SetInt(EXPLORE_INDEX, index); }

	/// <summary>
	/// Kept by slot number (seq, from 1); null for a slot never saved.
	/// </summary>
	public ExploreStateModel LoadExplore(int seq) { return Get<ExploreStateModel>(EXPLORE + seq); }
	public void SaveExplore(ExploreStateModel explore) { Set(EXPLORE + explore.seq, explore); }

	/// <summary>
	/// Set when the saved explore state may differ from the server's.
	/// </summary>
	public bool LoadRestoreExplore() { return GetBool(RESTORE_EXPLORE, false); }
	public void SaveRestoreExplore(bool restore) { SetBool(RESTORE_EXPLORE, restore); }

	//----------------------------------------------------
	// ギルド
	//----------------------------------------------------

	public int LoadNotificationCount() { return PlayerPrefs.GetInt(NOTIFICATION_COUNT, 0); }
	public void SaveNotificationCount(int count) { SetInt(NOTIFICATION_COUNT, count); }

	public long LoadLastNotificationId() { return GetLong(LAST_NOTIFICATION_ID); }
	public void SaveLastNotificationId(long id) { SetLong(LAST_NOTIFICATION_ID, id); }

	//----------------------------------------------------
	// コンティニュー・中断データ
	//----------------------------------------------------

	/// <summary>
	/// Empty when no continue hash is saved.
	/// </summary>
	public string LoadContinueHash() { return PlayerPrefs.GetString(CONTINUE_HASH, ""); }
	public void SaveContinueHash(string hash) { SetString(CONTINUE_HASH, hash); }
	public void DeleteContinueHash() { Delete(CONTINUE_HASH); }

	public void SaveResume<T>(T value, string key) { Set(RESUME + key, ToJagged(value)); }

	/// <summary>
	/// Throws KeyNotFoundException when nothing is saved under key.
	/// </summary>
	public T LoadResume<T>(string key)
	{
		if (!PlayerPrefs.HasKey(RESUME + key)) {
			throw new KeyNotFoundException(key);
		}
		return Get<T>(RESUME + key);
	}

	public void SaveListResume<T>(List<T> list, string key) { Set(RESUME + key, list); }
	public List<T> LoadListResume<T>(string key) { return Get<List<T>>(RESUME + key); }

	public void SaveDictionaryResume<K, V>(Dictionary<K, V> dictionary, string key) { Set(RESUME + key, dictionary); }

	/// <summary>
	/// Null when nothing is saved under key.
	/// </summary>
	public Dictionary<K, V> LoadDictionaryResume<K, V>(string key) { return Get<Dictionary<K, V>>(RESUME + key); }

	/// <summary>
	/// Kept as an array of rows; null when nothing is saved under key.
	/// </summary>
	public T[,] Load2DArrayResume<T>(string key)
	{
		T[][] rows = Get<T[][]>(RESUME + key);
		if (rows == null) {
			return null;
		}
		T[,] array = new T[rows.Length, rows.Length > 0 ? rows[0].Length : 0];
		for (int i = 0; i < array.GetLength(0); i++) {
			for (int j = 0; j < array.GetLength(1); j++) {
				array[i, j] = rows[i][j];
			}
		}
		return array;
	}

	public void DeleteResume()
	{
		foreach (string key in Keys()) {
			if (key.StartsWith(RESUME)) {
				Delete(key);
			}
		}
	}

	/// <summary>
	/// Clears all the player's data before a transfer; the device's id, uid and options stay.
	/// </summary>
	public void DeleteAllData()
	{
		foreach (string key in Keys()) {
			if (Array.IndexOf(DEVICE_KEYS, key) < 0) {
				Delete(key);
			}
		}
	}

	//----------------------------------------------------
	// PlayerPrefs
	//----------------------------------------------------

	/// <summary>
	/// A two-dimensional array is turned into an array of rows, which JSON can hold.
	/// </summary>
	private static object ToJagged(object value)
	{
		Array array = value as Array;
		if (array == null || array.Rank != 2) {
			return value;
		}
		Type element = array.GetType().GetElementType();
		Array rows = Array.CreateInstance(element.MakeArrayType(), array.GetLength(0));
		for (int i = 0; i < array.GetLength(0); i++) {
			Array row = Array.CreateInstance(element, array.GetLength(1));
			for (int j = 0; j < array.GetLength(1); j++) {
				row.SetValue(array.GetValue(i, j), j);
			}
			rows.SetValue(row, i);
		}
		return rows;
	}

	private T Get<T>(string key)
	{
		return JSONSerializer.Deserialize<T>(PlayerPrefs.GetString(key, ""));
	}

	private void Set(string key, object value)
	{
		SetString(key, JSONSerializer.Serialize(value));
	}

	private long GetLong(string key)
	{
		long value;
		return long.TryParse(PlayerPrefs.GetString(key, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
	}

	private void SetLong(string key, long value)
	{
		SetString(key, value.ToString(CultureInfo.InvariantCulture));
	}

	private bool GetBool(string key, bool defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
	}

	private void SetBool(string key, bool value)
	{
		SetInt(key, value ? 1 : 0);
	}

	private void SetInt(string key, int value)
	{
		AddKey(key);
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}

	private void SetString(string key, string value)
	{
		AddKey(key);
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.Save();
	}

	private void Delete(string key)
	{
		PlayerPrefs.DeleteKey(key);
		List<string> keys = Keys();
		if (keys.Remove(key)) {
			PlayerPrefs.SetString(KEYS, JSONSerializer.Serialize(keys));
		}
		PlayerPrefs.Save();
	}

	private void AddKey(string key)
	{
		List<string> keys = Keys();
		if (!keys.Contains(key)) {
			keys.Add(key);
			PlayerPrefs.SetString(KEYS, JSONSerializer.Serialize(keys));
		}
	}

	private List<string> Keys()
	{
		return Get<List<string>>(KEYS) ?? new List<string>();
	}
}
