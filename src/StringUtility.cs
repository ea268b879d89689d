/// <summary>
/// Supplies the game's Japanese screen and dialog text as public static readonly fields, plus four
/// methods that choose mail header, summary, title and body text from an integer mail type. Most
/// fields are plain literals. Some are built by joining earlier fields such as STONE_NAME,
/// SLATE_NAME or BTICKET_NAME with +, and many hold composite-format placeholders like {0} or
/// {0:D2} that callers fill through string.Format. Static field initializers run top to bottom the
/// first time the class is used, so any field that reads another must stay below the field it
/// reads. Among the mail methods, GetMailTitle falls back to GetMailHeader, while GetMailSummary
/// and GetMailBody decide on their own.
/// </summary>
public static class StringUtility
{
    //============================================================
    // 定数
    //============================================================
    public static readonly string STONE_NAME = "光結晶";
    /// <summary>
    /// STONE_NAME just above and POINT_NAME here are read by later initializers, for example
    /// ERROR_LACK_OF_MSTONE and ERROR_LACK_OF_POINT. If a base name were moved below a field that
    /// reads it, that field would be built while the base name is still null. Concatenation turns
    /// null into nothing, so ERROR_LACK_OF_POINT would become just "が足りません".
    /// </summary>
    public static readonly string POINT_NAME = "ガチャポイント";
    public static readonly string DRUG_NAME = "回復薬";
    /// <summary>
    /// DIALOG_GACHA_OWNED_GP reads this unit. LOGIN_BONUS_TYPE_POINT, its count format and the GP
    /// gacha texts spell "GP" themselves, so changing POINT_UNIT does not reach them.
    /// </summary>
    public static readonly string POINT_UNIT = "GP";
    /// <summary>
    /// LOGIN_BONUS_TYPE_COIN holds its own copy of this word instead of reading COIN_NAME, so
    /// editing one leaves the other as it was.
    /// </summary>
    public static readonly string COIN_NAME = "コイン";
    /// <summary>
    /// VS_CONSUMABLE_ERR_TITLE and VS_CONSUMABLE_ERR_MESSAGE are built from this field.
    /// LOGIN_BONUS_TYPE_BTICKET and the tutorial texts write VSチケット literally, so they do not
    /// follow changes here.
    /// </summary>
    public static readonly string BTICKET_NAME = "VSチケット";
    /// <summary>
    /// SLATE_NAME feeds SLATE_LIST_EMPTY, the last entry of ETC_TOP_TITLES, several slate titles
    /// and UNITBOX_LIMIT_OVER_EXPLAIN_SLATE. All of those lie below it, which the top-to-bottom
    /// initialization order requires.
    /// </summary>
    public static readonly string SLATE_NAME = "石版のかけら";
    public static readonly string SLATE_UNIT = "個";
    /// <summary>
    /// BP_NAME and BP_UNIT currently hold the same text but are separate fields, so a change to one
    /// does not carry over to the other.
    /// </summary>
    public static readonly string BP_NAME = "BP";
    public static readonly string BP_UNIT = "BP";
    public static readonly string DEFAULT_USER_NAME = "冒険者";

    public static readonly string SUB_ATTR = "副属性";
    /// <summary>
    /// Twenty entries in five groups of four, with 火, 水, 木, 光 and 闇 at indexes 0, 4, 8, 12 and 16.
    /// Any index outside 0 to 19 throws IndexOutOfRangeException. readonly fixes only the array
    /// reference: an element written by any caller changes for every reader, and the same holds for
    /// every string array in this class.
    /// </summary>
    public static readonly string[] SUB_ATTR_NAMES = { "火", "烈", "緋", "", "水", "渦", "蒼", "",
                                                      "木", "樹", "翠", "", "光", "閃", "煌", "",
                                                      "闇", "漆", "冥", "", };
    /// <summary>
    /// SUB_ATTR_NONE is a separate field and not an entry of SUB_ATTR_NAMES, so a lookup into that
    /// array never returns it.
    /// </summary>
    public static readonly string SUB_ATTR_NONE = "無";

    public static readonly string ABILITY = "能力";
    public static readonly string POW = "×";
    public static readonly string MULTIPLE = "倍";

    /// <summary>
    /// One placeholder with a half-width space after 残り. For example, string.Format(GAME_ZANTURN,
    /// 3) gives "残り 3ターン".
    /// </summary>
    public static readonly string GAME_ZANTURN = "残り {0}ターン";
    
    /// <summary>
    /// Each ability comes as a TITLE and EXPLAIN pair of plain literals. HINT_16 and HINT_17
    /// describe the same abilities in their own separate text.
    /// </summary>
    public static readonly string ABILITY_FLYING_TITLE = "飛行能力";
	public static readonly string ABILITY_FLYING_EXPLAIN = "岩や敵キャラクターを越えて移動することが可能";

	public static readonly string ABILITY_FITEMALL_TITLE = "全体化";
	public static readonly string ABILITY_FITEMALL_EXPLAIN = "フィールドアイテムの効果対象が全体になる";

	/// <summary>
	/// The + joins add no separators, so every line break comes from an embedded \n. The four \n in
	/// a row after the fourth line leave three blank lines before the next paragraph. The 光結晶 in
	/// this text is literal and does not follow STONE_NAME.
	/// </summary>
	public static readonly string INSTRUCTION_TEXT = "※ご注意※\n\n"
												  + "このアプリは最後まで無料で\n"
												  + "遊ぶことができますが、\n"
												  + "一部有料でアイテムを買うこともできます。\n\n\n\n"
												  + "未成年(20歳未満)の方へ\n\n"
												  + "光結晶を買う時は、\n"
												  + "必ずお父さんやお母さんに\n"
												  + "許可(おゆるし)をもらうか、\n"
												  + "一緒に買うようにしてください。\n";

	public static readonly string EXCEPTION_TITLE = "警告!!";
	/// <summary>
	/// A two-line question with no placeholder. The break comes from the \n that ends the first
	/// part, so it is safe to show without string.Format.
	/// </summary>
	public static readonly string DISTRIBUTION_ACCESS_EXCEPTION = "本番環境にアクセスしようとしています。\n"
															   + "よろしいですか?";

	public static readonly string AGREEMENT_01 = "サモンズボードをプレイするには、利用規約の同意が必要です。";
	public static readonly string AGREEMENT_02 = "利用規約を確認されましたか？";

	public static readonly string GAMEOVER_DIALOG1_TITLE = "ゲームオーバー";
	/// <summary>
	/// Reads STONE_NAME twice and keeps a single {0} at the very end.
	/// string.Format(GAMEOVER_DIALOG1_MESSAGE, 12) ends with "所有光結晶数 12個". Extra arguments are
	/// ignored, but calling string.Format with no argument throws FormatException.
	/// </summary>
	public static readonly string GAMEOVER_DIALOG1_MESSAGE = STONE_NAME + "を1つ使って、\n"
														  + "コンティニューしますか?\n\n"
														  + "所有" + STONE_NAME + "数 {0}個";

    public static readonly string GAMEOVER_DIALOG2_TITLE = "リタイア";
	public static readonly string GAMEOVER_DIALOG2_MESSAGE = "取得したアイテムはすべて失ってしまいます。\n"
														  + "よろしいですか?";

	public static readonly string GAMEOVER_DIALOG3_TITLE = "コンティニュー";
	/// <summary>
	/// Shares its first line with CONTINUE_CONFIRM_DIALOG_MESSAGE, but each field is built
	/// separately, so editing one does not change the other.
	/// </summary>
	public static readonly string GAMEOVER_DIALOG3_MESSAGE = "コンティニューには" + STONE_NAME + "が1つ必要です。\n"
														  + STONE_NAME + "を1つ購入しますか?";

    public static readonly string CONTINUE_CONFIRM_DIALOG_TITLE = "コンティニュー";
	public static readonly string CONTINUE_CONFIRM_DIALOG_MESSAGE = "コンティニューには" + STONE_NAME + "が1つ必要です。\n"
														          + "コンティニューしますか?";

	public static readonly string RESULT_RANK_UP_TITLE = "ランクアップ!!";
	/// <summary>
	/// D1 accepts only integer arguments and sets a minimum of one digit, so 5 gives "5" and 12
	/// gives "12". A double such as 5.0 makes string.Format throw FormatException. Each of these
	/// three rank-up lines ends in \n, so formatted results can be appended one after another and
	/// each stays on its own line.
	/// </summary>
	public static readonly string RESULT_RANK_UP_STAMINA_MESSAGE = "スタミナが{0:D1}上がった!\n";
	public static readonly string RESULT_RANK_UP_COST_MESSAGE = "チームコストが{0:D1}上がった!\n";
	/// <summary>
	/// Uses a plain {0} with no format specifier, so any argument works and is written through its
	/// ToString.
	/// </summary>
	public static readonly string RESULT_RANK_UP_SEARCH_DECK_MESSAGE = "モンスター探索枠{0}を解放!!\n";

    public static readonly string RESULT_FIRST_DUNGEON_CLEAR_TITLE = "初クリアボーナス!!";
	/// <summary>
	/// Built from STONE_NAME. string.Format(RESULT_FIRST_DUNGEON_CLEAR_MESSAGE, 5) gives
	/// "光結晶5つ獲得!!".
	/// </summary>
	public static readonly string RESULT_FIRST_DUNGEON_CLEAR_MESSAGE = STONE_NAME + "{0}つ獲得!!";

    public static readonly string BREAKDUNGEON_DIALOG = "ダンジョン情報取得中";
	public static readonly string BREAKDUNGEON_EXPIRED = "ダンジョン期間が過ぎています。";
	
	public static readonly string GIVEUP_DIALOG_TITLE = "ギブアップ？";
	/// <summary>
	/// Holds the caret sequences ^0 and ^2 and no placeholders. string.Format would pass the carets
	/// through unchanged, and the line breaks come only from the \n parts, so editing a caret
	/// sequence does not move any break.
	/// </summary>
	public static readonly string GIVEUP_DIALOG_MESSAGE = "^0取得した\n" + "^2経験値、コイン、ポーン\n" +	"はすべて入手できなくなります。\n\n" + "^0本当にギブアップしますか？";
	public static readonly string BATTLE_GIVEUP_DIALOG_MESSAGE = "ギブアップした場合は負けとなります。\n\n本当にギブアップしますか？";
	
	/// <summary>
	/// These progress labels have no placeholders and can be shown as they are; each ends in three
	/// full stops.
	/// </summary>
	public static readonly string REGISTER = "初期登録中...";
	public static readonly string SET_USER = "ユーザー情報登録中...";
	public static readonly string LOGIN = "ログイン中...";
	public static readonly string LOAD = "ロード中...";
    public static readonly string DATA_TRANSFERING = "データ移行中...";
    public static readonly string EXPLORE_DATA_TRANSFERING = "探索データ取得中...";

    public static readonly string YES = "はい";
    public static readonly string NO = "いいえ";
	public static readonly string BACK = "戻る";
    public static readonly string OK = "OK";
	public static readonly string CONFIRM = "確認";
    public static readonly string RETRY = "リトライ";
	public static readonly string CANCEL = "キャンセル";
	public static readonly string NEXT = "次へ";
    public static readonly string INPUT = "入力";
    public static readonly string CHANGE = "変える";
    public static readonly string ARE_YOU_SURE = "本当によろしいですか?";
    public static readonly string COPY = "コピーする";
    public static readonly string BUY_OK = "購入する";
    public static readonly string SEARCH = "検索";
    public static readonly string DECISION = "決定";
    public static readonly string CLEAR = "クリア";
    public static readonly string LATER = "あとで";
    /// <summary>
    /// Same character as RANKING_NOT_YET, but kept in its own field.
    /// </summary>
    public static readonly string NUMBER_EMPTY = "ー";
    public static readonly string NUMBER_MAX = "MAX";

    /// <summary>
    /// Two placeholders joined by ×. string.Format(ATK_CNT_FORMAT, 1200, 3) gives "1200×3回". With
    /// only one argument string.Format throws FormatException.
    /// </summary>
    public static readonly string ATK_CNT_FORMAT = "{0}×{1}回";

    public static readonly string TIME_REMAIN = "あと";
    public static readonly string TIME_YEAR = "年";
    public static readonly string TIME_MONTH = "月";
    public static readonly string TIME_DAY = "日";
    public static readonly string TIME_HOUR = "時";
    public static readonly string TIME_MINUTE = "分";
    public static readonly string TIME_SEC = "秒";
    /// <summary>
    /// The TIME_BETWEEN_ forms give a bare length and the TIME_WITHIN_ forms below add 前: with 3,
    /// TIME_BETWEEN_HOUR gives "3時間" while TIME_WITHIN_HOUR gives "3時間前". TIME_HOUR holds 時, not
    /// the 時間 used in these formats.
    /// </summary>
    public static readonly string TIME_BETWEEN_DAY = "{0}日";
    public static readonly string TIME_BETWEEN_HOUR = "{0}時間";
    public static readonly string TIME_BETWEEN_MINUTE = "{0}分";
    public static readonly string TIME_BETWEEN_SECOND = "{0}秒";
    public static readonly string TIME_NOW = "今";
    public static readonly string TIME_AGO = "前";
    public static readonly string TIME_WITHIN_DAY = "{0}日前";
    public static readonly string TIME_WITHIN_HOUR = "{0}時間前";
    public static readonly string TIME_WITHIN_MINUTE = "{0}分前";
    public static readonly string TIME_WITHIN_SECOND = "{0}秒前";

    // error
    public static readonly string ERROR_TITLE = "エラー";
    public static readonly string ERROR_MONSTER_BOX_LIMIT = "モンスターBOXはこれ以上拡張できません";
    /// <summary>
    /// Built from STONE_NAME, so renaming the currency reaches this message. ERROR_LACK_OF_POINT
    /// and ERROR_LACK_OF_DRUG follow POINT_NAME and DRUG_NAME in the same way, and ERROR_DRUG_LIMIT
    /// also reads DRUG_NAME.
    /// </summary>
    public static readonly string ERROR_LACK_OF_MSTONE = STONE_NAME + "が足りません";
    public static readonly string ERROR_LACK_OF_POINT = POINT_NAME + "が足りません";
    public static readonly string ERROR_INVALID_USER_ID = "無効なユーザーIDです。";
    public static readonly string ERROR_LACK_OF_DRUG = DRUG_NAME + "が足りません";
    public static readonly string ERROR_DRUG_LIMIT = DRUG_NAME + "がいっぱいでこれ以上持てません";
    public static readonly string ERROR_LACK_OF_STAMINA = "スタミナが足りません";

    /// <summary>
    /// Both this message and the next contain one \n and no placeholder, so they can be shown
    /// without formatting.
    /// </summary>
    public static readonly string ERROR_FATAL_ERROR = "通信エラーが発生しました。\nタイトルに戻ります。";
    public static readonly string ERROR_EXPLORE_ALREADY_DONE = "すでに探索は終了しています。\nタイトルに戻ります。";

    public static readonly string COMMUNICATING = "通信中...";
    public static readonly string ERROR_COMMUNICATION_TITLE = "通信エラー";
    public static readonly string COMMUNICATION_RETRY = "リトライしますか?";
    public static readonly string COMMUNICATION_GO_RETRY = "通信環境の良い場所で再度試してください";
    public static readonly string MAINTENANCE_MESSAGE = "現在メンテナンス中です。\nしばらくしてから、再度お試しください。";
    public static readonly string MAINTENANCE_MESSAGE_GOTO_TITLE = "現在メンテナンス中です。\nタイトルへ戻ります。";
    public static readonly string CLIENTVERSIONUP_MESSAGE = "最新のバージョンが存在します。";
    public static readonly string CLIENTVERSIONUP_OK = "更新する";
    public static readonly string RELOAD_DATA_MESSAGE = "日付が変わりました。\nタイトルへ戻ります。";

    public static readonly string BP_FEVER_START = "BPフィーバーがスタートしました！";

    public static readonly string FAILED_DUNGEON_TITLE = "ダンジョン潜入失敗";
    public static readonly string FAILED_DUNGEON_EXPIRED_MESSAGE = "開催期間が終了しました。";

    /// <summary>
    /// TURN below ends in a colon and has no placeholder, so a value has to be appended to it: TURN
    /// + 3 gives "ターン:3".
    /// </summary>
    public static readonly string NONE = "なし";
    
    public static readonly string TURN = "ターン:";
	
	public static readonly string DIALOG_SORT_TITLE = "ソート";
    public static readonly string DIALOG_SORT2_TITLE = "第2優先ソート";
	public static readonly string SORT_UID = "入手";
	public static readonly string SORT_ATTR = "属性";
	public static readonly string SORT_ATK = "攻撃";
	public static readonly string SORT_HP = "HP";
	public static readonly string SORT_COS = "コスト";
	public static readonly string SORT_LV = "レベル";
	public static readonly string SORT_RAR = "レア";
	public static readonly string SORT_FAV = "お気に";
	/// <summary>
	/// FILTER and DIALOG_SORT_FILTER hold the same word in separate fields, so editing one does not
	/// change the other.
	/// </summary>
	public static readonly string FILTER = "フィルタ";
	public static readonly string SORT_2ND = "第2優先";

	public static readonly string DIALOG_SORT_FILTER = "フィルタ";
	
	public static readonly string DIALOG_LACK_OF_MSTONE_TITLE = STONE_NAME + "不足";
	/// <summary>
	/// Reads STONE_NAME twice. The \n after the first sentence puts the purchase question on its
	/// own line.
	/// </summary>
	public static readonly string DIALOG_LACK_OF_MSTONE_EXPLAIN = STONE_NAME + "が足りません。\n" + "ショップで" + STONE_NAME + "を今すぐ購入しますか?";
	public static readonly string DIALOG_LACK_OF_MSTONE_YES = "ショップ";

	public static readonly string DIALOG_PURCHASE_DONE_TITLE = STONE_NAME + "購入完了";
	/// <summary>
	/// One placeholder for the count. string.Format(DIALOG_PURCHASE_DONE_EXPLAIN, 50) gives
	/// "光結晶が50個追加されました。".
	/// </summary>
	public static readonly string DIALOG_PURCHASE_DONE_EXPLAIN = STONE_NAME + "が{0}個追加されました。";
    
    public static readonly string DIALOG_PURCHASE_ERROR_TITLE = STONE_NAME + "購入失敗";
    /// <summary>
    /// Three lines joined with +, and {0} comes last, after "エラー: ". Whatever is passed as {0} is
    /// written through its ToString.
    /// </summary>
    public static readonly string DIALOG_PURCHASE_ERROR_EXPLAIN = STONE_NAME + "購入中にエラーが発生しました。\n" +
                                                                  "電波状況の良いところで再度お試しください。\n" +
                                                                  "エラー: {0}";
    /// <summary>
    /// Built from STONE_NAME with {0} after "理由: " on the second line.
    /// </summary>
    public static readonly string DIALOG_PURCHASE_CANCELED = STONE_NAME + "購入がキャンセルされました。\n" + "理由: {0}";
    public static readonly string DIALOG_PURCHASE_BONUS_RECEIVED = STONE_NAME + "購入ボーナスは、その他＞運営メールで受け取れます。";
    
	public static readonly string DIALOG_PURCHASE_CHECK_INCOMPLETE = "未完了購入確認中...";
	public static readonly string DIALOG_PURCHASE_CHECK_INCOMPLETE_FAILED = "購入に失敗しました。";
	public static readonly string DIALOG_PURCHASE_CHECK_RECEIPT = "未完了レシート処理中...";
	public static readonly string DIALOG_PURCHASE_GET_LIST = "購入リスト取得中...";
	public static readonly string DIALOG_PURCHASE_GET_LIST_FAILED = "購入リスト取得に失敗しました。";
	public static readonly string DIALOG_PURCHASE_NO_ITEMS = "購入可能なアイテムはありません。";
	public static readonly string DIALOG_PURCHASE_PROCESSING = "購入処理中...";
	public static readonly string DIALOG_PURCHASE_FAILED = "購入できませんでした。";
    public static readonly string DIALOG_PURCHASE_HAS_INCOMPLETE_TITLE = "購入処理再開確認";
	public static readonly string DIALOG_PURCHASE_HAS_INCOMPLETE_EXPLAIN = "未処理のレシートが存在します。\n購入処理を再開しますか?";
    public static readonly string DIALOG_PURCHASE_CANT_MAKE_PURCHASE = "App内での購入は許可されていません。\n設定の機能制限でApp内での購入をオンにしてください。";
    public static readonly string DIALOG_RETRY_PURCHASE_INVALID_ID = "現在購入可能な" + STONE_NAME + "がありません。";
    /// <summary>
    /// The monthly limit appears only as wording. Nothing in this class holds or checks an amount.
    /// </summary>
    public static readonly string DIALOG_PURCHASE_LIMIT_OVER = "一ヶ月に購入可能な" + STONE_NAME + "の上限に達しました。";
    public static readonly string DIALOG_PURCHASE_NOT_INITIALIZED = "課金の初期化がされていません。";
	public static readonly string DIALOG_PURCHASE_LIST_EXPIRED = "購入リスト情報が更新されています。";

    public static readonly string DIALOG_GACHA_TITLE = "GPガチャ";
	public static readonly string DIALOG_GACHA_EXPLAIN = "GPを使用してGPガチャを回します。";
	/// <summary>
	/// Starts with the caret sequence ^02 directly followed by the text. It has no placeholder, so
	/// it can be shown without string.Format.
	/// </summary>
	public static readonly string DIALOG_LACK_OF_GACHA_POINT = "^02GPが足りません。";
	public static readonly string DIALOG_GACHA_ONCE = "一回";
	/// <summary>
	/// Concatenates "所持" with POINT_UNIT, so with the current unit it reads "所持GP".
	/// </summary>
	public static readonly string DIALOG_GACHA_OWNED_GP = "所持" + POINT_UNIT;
	public static readonly string DIALOG_GACHA_YES = "まわす";

	public static readonly string DIALOG_NAME_CHANGED_TITLE = "名前変更";
	public static readonly string DIALOG_NAME_CHANGED_DONE = "名前が変更されました。";
	public static readonly string DIALOG_NAME_CHANGED_FAILED = "名前の変更に失敗しました。";
    
    public static readonly string DIALOG_TRANSFER_TRANS_CODE_ISSUED = "機種変コードが発行されました。\n"+
                                                                      "お知らせBOXをご確認ください。";

    /// <summary>
    /// The waiting period is described only in words. No length of time is stored with this text.
    /// </summary>
    public static readonly string DIALOG_TRANSFER_TRANS_CODE_ALREADY_ISSUED = "機種変コードは一定期間再発行できません。\n" +
                                                                              "しばらく待ってから再度実行してください。";

    public static readonly string DIALOG_TRANSFER_ID_TITLE = "あなたのID";
    public static readonly string DIALOG_TRANSFER_ID_EXPLAIN = "この端末へ移行したいゲームデータの\n" +
                                                                  "あなたのIDを入力してください。";

    public static readonly string DIALOG_TRANSFER_TRANS_CODE_TITLE = "機種変コードの入力";
    /// <summary>
    /// The ten-digit length is part of the wording only. Nothing in this class checks how long the
    /// entered code is.
    /// </summary>
    public static readonly string DIALOG_TRANSFER_TRANS_CODE_EXPLAIN = "10桁の機種変コードを入力してください。";
    public static readonly string DIALOG_TRANSFER_FAILURE = "入力したあなたのIDまたは機種変コードが間違っています。";
    public static readonly string DIALOG_TRANSFER_EXPIRED = "機種変コードの有効期限が切れています。";
    public static readonly string DIALOG_TRANSFER_ALREADY_USED = "機種変コードはすでに使用済です。";
    public static readonly string DIALOG_TRANSFER_HASH_EXPIRED = "タイムアウトしました。\nリトライしてください。";

    public static readonly string DIALOG_TRANSFER_UIID_ALREADY_REGISTERED = "このアプリはすでにユーザー登録済です。\n" + "アプリ削除後再ダウンロードしてください。";

    public static readonly string DIALOG_TRANSFER_CONFIRM_TITLE = "ゲームデータ移行";
    /// <summary>
    /// Three placeholders, one per line after the question. string.Format(DIALOG_TRANSFER_CONFIRM,
    /// DEFAULT_USER_NAME, 25, 100) ends with the lines "あなたの名前: 冒険者", "ランク: 25" and "所持光結晶: 100".
    /// Fewer than three arguments throws FormatException, and 光結晶 here is literal rather than read
    /// from STONE_NAME.
    /// </summary>
    public static readonly string DIALOG_TRANSFER_CONFIRM = "下記のゲームデータを、この端末に移行します。\n" +
                                                         "間違いはありませんか？\n" +
                                                         "あなたの名前: {0}\n" +
                                                         "ランク: {1}\n" +
                                                         "所持光結晶: {2}";
    public static readonly string DIALOG_TRANSFER_CONFIRM_YES = "移行";
    public static readonly string DIALOG_TRANSFER_DONE = "ゲームデータの移行が完了いたしました。\n" +
                                                         "※必ずアプリの再起動をおこなってから\n" +
                                                         "ゲームをプレイしてください。";

    public static readonly string DIALOG_TRANSFER_YOUR_ID = "あなたのID";
    public static readonly string DIALOG_TRANSFER_YOUR_NAME = "あなたのニックネーム";
    public static readonly string DIALOG_TRANSFER_RANK = "ランク";
    /// <summary>
    /// Writes 光結晶 literally, so renaming the currency through STONE_NAME does not change this
    /// label.
    /// </summary>
    public static readonly string DIALOG_TRANSFER_MSTONE = "所持光結晶";

    public static readonly string INFOMATION_BAR_DEFAULT_MSG = "サモンズボード配信開始！";
    public static readonly string INFOMATION_BAR_DEFAULT_URL = "";

    /// <summary>
    /// Each reward kind comes as a name and a count format with one {0}.
    /// string.Format(LOGIN_BONUS_TYPE_POINT_NUM_FORMAT, 500) gives "500GP", and the coin and ticket
    /// formats give "500枚". Only LOGIN_BONUS_TYPE_STONE reads a base name (STONE_NAME); the point,
    /// coin and ticket names are separate literals.
    /// </summary>
    public static readonly string LOGIN_BONUS_TYPE_POINT = "GP";
	public static readonly string LOGIN_BONUS_TYPE_POINT_NUM_FORMAT = "{0}GP";
	public static readonly string LOGIN_BONUS_TYPE_COIN = "コイン";
	public static readonly string LOGIN_BONUS_TYPE_COIN_NUM_FORMAT = "{0}枚";
	public static readonly string LOGIN_BONUS_TYPE_BTICKET = "VSチケット";
	public static readonly string LOGIN_BONUS_TYPE_BTICKET_NUM_FORMAT = "{0}枚";
	public static readonly string LOGIN_BONUS_TYPE_STONE = STONE_NAME;
	public static readonly string LOGIN_BONUS_TYPE_STONE_NUM_FORMAT = "{0}個";
	public static readonly string LOGIN_BONUS_TYPE_STA_DRUG = "スタミナ回復薬";
	public static readonly string LOGIN_BONUS_TYPE_STA_DRUG_NUM_FORMAT = "{0}個";
	public static readonly string LOGIN_BONUS_TYPE_BOX_EXPANDER = "モンスターBOX拡張";
	public static readonly string LOGIN_BONUS_TYPE_BOX_EXPANDER_NUM_FORMAT = "{0}個";

    public static readonly string UNIT_TYPE_COMPOSITION = "育成用モンスター";
    public static readonly string UNIT_TYPE_EVOLUTION = "進化用モンスター";

    public static readonly string NEWS_TITLE = "★最新情報★";
    public static readonly string NEWS_NO_MESSAGE = "最新情報はありません。";

    /// <summary>
    /// The confirmation text is split into three EXPLAIN fields with no line breaks inside them.
    /// Whatever shows them decides how they are stacked.
    /// </summary>
    public static readonly string UNIT_COMPOSITION_DIALOG_TITLE = "モンスター育成確認";
    public static readonly string UNIT_COMPOSITION_DIALOG_EXPLAIN1 = "選択したモンスターを育成素材に使います。";
    public static readonly string UNIT_COMPOSITION_DIALOG_EXPLAIN2 = "※レアモンスターが含まれています※";
    public static readonly string UNIT_COMPOSITION_DIALOG_EXPLAIN3 = "本当によろしいですか?";
    public static readonly string UNIT_COMPOSITION_DIALOG_YES = "育成";

    public static readonly string UNIT_COMPOSITION_BONUS_SKILL_UP = "スキルLvUP";
    public static readonly string UNIT_COMPOSITION_BONUS_BIG_BONUS = "大成功";
    public static readonly string UNIT_COMPOSITION_BONUS_SUPER_BONUS = "超大成功";
    public static readonly string UNIT_COMPOSITION_BONUS_BIG_SUPER_BONUS = "大/超成功";

    /// <summary>
    /// Neither this separator nor the suffix below has a placeholder. For example, joining 大成功,
    /// this separator, スキルLvUP and the suffix gives "大成功、スキルLvUP中！".
    /// </summary>
    public static readonly string UNIT_COMPOSITION_BONUS_SEPARATOR = "、";
    public static readonly string UNIT_COMPOSITION_BONUS_SURFIX = "中！";
    
    public static readonly string UNIT_EVOLUTION_DIALOG_TITLE = "モンスター進化確認";
    public static readonly string UNIT_EVOLUTION_DIALOG_EXPLAIN = "選択した素材を使って\n" +
                                                                  "モンスターを進化させます。\n\n" +
                                                                  "本当によろしいですか?";
    /// <summary>
    /// Differs from UNIT_EVOLUTION_DIALOG_EXPLAIN in two ways: a single \n where that text has
    /// \n\n, and a fourth line that starts with the ^02 sequence.
    /// </summary>
    public static readonly string UNIT_EVOLUTION_DIALOG_FAVORITE_EXPLAIN = "選択した素材を使って\n" +
                                                                  "モンスターを進化させます。\n" +
                                                                  "本当によろしいですか?\n" +
                                                                  "^02※お気に入りモンスターを進化させます。";
    public static readonly string UNIT_EVOLUTION_DIALOG_YES = "進化";

    public static readonly string UNIT_SELL_DIALOG_TITLE = "モンスター売却";
    /// <summary>
    /// {0} and {1} sit next to each other with nothing between them.
    /// string.Format(UNIT_SELL_DIALOG_EXPLAIN, 1500, "GP") puts "売価は1500GPです。" on the second line,
    /// followed by a blank line and the question.
    /// </summary>
    public static readonly string UNIT_SELL_DIALOG_EXPLAIN = "選択したモンスターをまとめて売却します。\n" +
                                                             "売価は{0}{1}です。\n\n" +
                                                             "本当によろしいですか?";
    public static readonly string UNIT_SELL_SUCCESS = "モンスターを売却しました。";

    public static readonly string EXPLORE_TITLE = "モンスター探索";
    public static readonly string EXPLORE_SELECT_MONSTER = "モンスターを選んでください";
    public static readonly string EXPLORE_RESELECT_MONSTER = "モンスター変更";
    public static readonly string EXPLORE_SELECT_TIME = "探索時間を選んでください";
    /// <summary>
    /// One placeholder for the rank. string.Format(EXPLORE_LOCKED, 20) gives "ランク20で解放！".
    /// </summary>
    public static readonly string EXPLORE_LOCKED = "ランク{0}で解放！";
    /// <summary>
    /// Five entries, of which the first three hold identical text. The only valid indexes are 0 to
    /// 4.
    /// </summary>
    public static readonly string[] EXPLORE_FLAVOR = { "何か探索してくれそうだ",
                                                       "何か探索してくれそうだ",
                                                       "何か探索してくれそうだ",
                                                       "いっぱい探索してくれそうだ",
                                                       "大量に探索してくれそうだ"
                                                     };
    /// <summary>
    /// D2 pads integers to at least two digits but never cuts them: (1, 5) gives "01:05後に探索が終了します。"
    /// and (120, 0) gives "120:00後に…". Non-integer arguments make string.Format throw
    /// FormatException.
    /// </summary>
    public static readonly string EXPLORE_EXPLORING = "{0:D2}:{1:D2}後に探索が終了します。";  // 時間と分
    /// <summary>
    /// Follows the same D2 rules as EXPLORE_EXPLORING. (0, 30) gives "あと00:30後までに受け取ると入手EXP2倍！".
    /// </summary>
    public static readonly string EXPLORE_EXP_BONUS = "あと{0:D2}:{1:D2}後までに受け取ると入手EXP2倍！";
    public static readonly string EXPLORE_START = "モンスターが探索し始めた！";
    public static readonly string EXPLORE_EXP_GET = "モンスターのEXPが{0}あがった！";
    /// <summary>
    /// Two placeholders in order. string.Format(EXPLORE_EXP_GET_LEVEL_UP, 300, 2) gives
    /// "EXPを300ゲット！レベルが2あがった！".
    /// </summary>
    public static readonly string EXPLORE_EXP_GET_LEVEL_UP = "EXPを{0}ゲット！レベルが{1}あがった！";                     // EXP量とLv
    public static readonly string EXPLORE_EVENT = "あと{0}{1:D2}:{2:D2}でああああああ全角十二文字";    // 探索可能な時間と分と秒
    public static readonly string EXPLORE_TIME_UNIT = "時間";

    public static readonly string STAMINA_RECOVER_TITLE = "スタミナ回復";
    /// <summary>
    /// {0} sits between ^02 and 個, and {1} is in the last line. The first three parts have no \n
    /// between them, so they run as one paragraph until the \n after 全回復させることができます。.
    /// string.Format(STAMINA_RECOVER_EXPLAIN, 1, 3) ends with "スタミナ回復薬 3個 所持".
    /// </summary>
    public static readonly string STAMINA_RECOVER_EXPLAIN = STONE_NAME + "^02{0}個^15か" +
                                                          "スタミナ回復薬1個を使用して" +
                                                          "スタミナを全回復させることができます。\n" +
                                                          "スタミナを回復させますか？\n\n" +
                                                          "スタミナ回復薬 {1}個 所持";
    public static readonly string STAMINA_RECOVER_SUCCESS = "スタミナが全回復しました。";
    public static readonly string STAMINA_RECOVER_ERROR_FULL = "スタミナはすでに回復しています。";
    public static readonly string PURCHASE_MSTONE_YES = "購入";

    public static readonly string BOX_EXTEND_TITLE = "モンスターBOX拡張";
    /// <summary>
    /// Three placeholders: {0} follows ^02 on the first line, {1} follows ^16 on the third and {2}
    /// ends the fourth. With 100 as the third argument the fourth line reads "^16現在最大100". 光結晶 is
    /// literal here, so it does not follow STONE_NAME.
    /// </summary>
    public static readonly string BOX_EXTEND_EXPLAIN = "光結晶^02{0}個^15を使用して" +
                                                        "\nモンスターBOXの最大数を" +
                                                        "\n^16{1}個^15拡張させることができます。" +
                                                        "\n^16現在最大{2}" +
                                                        "\n^15モンスターBOXを拡張しますか?";
    /// <summary>
    /// One placeholder, on the line after the \n. string.Format(BOX_EXTEND_SUCCESS, 110) ends with
    /// "^16現在最大110".
    /// </summary>
    public static readonly string BOX_EXTEND_SUCCESS = "モンスターBOXを拡張しました。" +
                                                        "\n^16現在最大{0}";

    public static readonly string STONE_PURCHASE_SUCCESS = STONE_NAME + "を購入しました。";

	public static readonly string GACHA_RARE_NAME = "レアガチャ";
	public static readonly string GACHA_RARE11_NAME = "11連ガチャ";
	/// <summary>
	/// {0} follows ^02 and {1} comes right before を回しますか?. Passing GACHA_RARE11_NAME as the second
	/// argument makes the sentence end with "11連ガチャを回しますか?".
	/// </summary>
	public static readonly string GACHA_STONE_CONFIRM = STONE_NAME + "を^02{0}個^15消費して{1}を回しますか?";
    public static readonly string GACHA_POINT_TITLE = "ガチャ";
    /// <summary>
    /// The per-pull cost 300GP is fixed text, not a placeholder. {0} starts the third line,
    /// directly before 現在の所持GP, and {1} is the owned amount, so two arguments are required.
    /// </summary>
    public static readonly string GACHA_POINT_CONFIRM = "GPを使用してガチャを回します。\n" +
                                                        "一回 300GP\n" +
                                                        "{0}現在の所持GP {1}\n" +
                                                        "本当によろしいですか?";
    /// <summary>
    /// Ends in \n. string.Format(GACHA_POINT_CONFIRM2, 10, 3000) gives "10連続 3000GP\n". Put in as
    /// {0} of GACHA_POINT_CONFIRM, that result forms a full line above the owned-GP text.
    /// </summary>
    public static readonly string GACHA_POINT_CONFIRM2 = "{0}連続 {1}GP\n";
	public static readonly string GACHA_SUBMIT = "まわす";
    public static readonly string GACHA_MONSTER_BOX_FULL_ERROR = "モンスターBOXがいっぱいです。\n1体以上空きを作ってください。";

	public static readonly string GACHA_NO_MESSAGE = "お知らせはありません。";
    public static readonly string GACHA_NOT_AVAILABLE = "ガチャは現在停止中です。\nしばらく待ってから再度お試しください。";
	public static readonly string GACHA_NOT_FOUND = "期間外なのでガチャをまわすことができません。";

	public static readonly string CONTINUOUS = "連続";

    public static readonly string RARITY_STAR = "★";

    public static readonly string RANK = "ランク";
    public static readonly string RANK_UNIT = "位";
    /// <summary>
    /// NUMBERING_FORMAT turns 3 into "3位". PRICE_FORMAT puts a full-width yen sign in front of its
    /// argument as given, so 120 becomes "￥120"; it adds no digit grouping or currency conversion.
    /// </summary>
    public static readonly string NUMBERING_FORMAT = "{0}位";
	public static readonly string PRICE_FORMAT = "￥{0}";
    public static readonly string EARNED_BP_TITLE = "期間中獲得BP";
    public static readonly string TODAY_BP_TITLE = "本日獲得BP";
    public static readonly string AVAILABLE_BP_TITLE = "利用可能BP";
    public static readonly string SLATE_LIST_EMPTY = SLATE_NAME + "はありません。";
    public static readonly string MAIL_LIST_EMPTY = "お知らせはありません。";
	public static readonly string REWARD_LIST_EMPTY = "報酬リストはありません。";
    public static readonly string RANKING_LIST_EMPTY = "ランキングデータがみつかりませんでした。";
    public static readonly string RANKING_NOTE = "ランキングは1時間に1回更新されます";
    public static readonly string RANKING_NOTE_NO_DATA = "ランキング準備中です";
    public static readonly string RANKING_NOTE_TOTALING = "ランキング集計中です";
    public static readonly string RANKING_NOTE_FINISHED = "確定ランキングです";
    public static readonly string RANKING_NOTE_ERROR = "ランキングの反映には時間がかかる場合があります";
    
    /// <summary>
    /// Each of these reward conditions takes its values in order. REWARD_CONDITION_TITLE_BP with
    /// 5000 gives "5000BP獲得でGET！", and REWARD_CONDITION_TITLE_RANK2 with 11 and 50 gives
    /// "11〜50位獲得でGET！".
    /// </summary>
    public static readonly string REWARD_CONDITION_TITLE_BP = "{0}BP獲得でGET！";
    public static readonly string REWARD_CONDITION_TITLE_RANK = "{0}位獲得でGET！";
    public static readonly string REWARD_CONDITION_TITLE_RANK2 = "{0}〜{1}位獲得でGET！";

    /// <summary>
    /// The current-day texts take the day count as {0}.
    /// string.Format(LOGIN_BONUS_CONTINUOUS_CURRENT, 7) gives "連続ログイン7日目！".
    /// </summary>
    public static readonly string LOGIN_BONUS_CONTINUOUS_CURRENT = "連続ログイン{0}日目！";
    public static readonly string LOGIN_BONUS_CONTINUOUS_NEXT = "明日はコレ！";
    public static readonly string LOGIN_BONUS_TOTAL_CURRENT = "通算ログイン{0}日目！";
    public static readonly string LOGIN_BONUS_TOTAL_NEXT = "次は{0}日目！";

    public static readonly string WELCOME_BONUS_TITLE = "ウェルカムボーナス {0}回目！";
    public static readonly string WELCOME_BONUS_END = "次からは連続ログインボーナスをGET！";
    public static readonly string WELCOME_BONUS_NEXT = "次はコレ！";
    public static readonly string WELCOME_BONUS_MOSTER_GET = "※モンスターはお知らせBOXに配布済みです※";

    /// <summary>
    /// string.Format writes both arguments through their default ToString. Callers that pass dates
    /// get the default date text unless they format the dates to strings first.
    /// </summary>
    public static readonly string BATTLE_TERM_FORMAT = "{0}〜{1}";
    public static readonly string BATTLE_TERM_EMPTY = "現在ランキングバトル期間外です。";
    /// <summary>
    /// Same character as NUMBER_EMPTY, kept in its own field.
    /// </summary>
    public static readonly string RANKING_NOT_YET = "ー";
    public static readonly string RANKING_TITLE = "ランキング";
    public static readonly string RANKING_NO_DATA = "ランキングデータが存在しません。";
    public static readonly string RANKING_MYRANK_NOT_FOUND = "ランキング外または集計中のため個人データが存在しません。";
    public static readonly string REWARD_LIST = "報酬リスト";
    public static readonly string RANKING_BATTLE_START_TITLE = "バトル確認";
    /// <summary>
    /// Both placeholders sit between ^02 and ^15, each followed directly by its unit. The only line
    /// break is the \n before the final question.
    /// </summary>
    public static readonly string RANKING_BATTLE_START_EXPLAIN = "獲得できるBPは^02{0}BP^15、GPは^02{1}GP^15です。\nこの冒険者とバトルしますか?";
    /// <summary>
    /// Ends with the sequence ^02 and has no placeholder, so nothing in this string follows that
    /// sequence.
    /// </summary>
    public static readonly string RANKING_BATTLE_START_EXPLAIN_FEVER_TMPL = "BPフィーバー終了まであと^02";
    public static readonly string RANKING_BATTLE_START_YES = "GO！";
    public static readonly string RANKING_BATTLE_REWARD_GET = "バトル報酬を受け取りました。\n※報酬はお知らせBOXに配布済みです※";
    public static readonly string TICKET_SELECT_DIALOG_TITLE = "チケットBET";
	public static readonly string TICKET_SELECT_DIALOG_EXPLAIN = "BETする枚数を選択してください。";
	public static readonly string RANKING_BATTLE_BET_TITLE = "VSチケットを何枚BETしますか?";

    public static readonly string GUILD_LEVEL = "ギルドレベル";
    public static readonly string GUILD_LEVEL_UNIT = "レベル";
    public static readonly string GUILD_MEMBER = "メンバー";
    public static readonly string GUILD_RANKING = "ギルド順位";
    public static readonly string GUILD_NURTURE = "ギルド強化";
    public static readonly string GUILD_MANAGE = "ギルド管理";
    public static readonly string GUILD_MEMBER_LIST_EMPTY = "ギルドメンバーは居ません。";
    public static readonly string GUILD_MEMBER_FULL = "ギルドはすでに満員です。";
    public static readonly string GUILD_CREATE_TITLE = "ギルド結成";
    /// <summary>
    /// The ten-character limit is only wording, here and in GUILD_CHANGE_NAME_EXPLAIN and
    /// USER_NAME_CHANGE_EXPLAIN. Nothing in this class checks the length of a name.
    /// </summary>
    public static readonly string GUILD_CREATE_EXPLAIN = "ギルド名は10文字まで入力できます。";
    public static readonly string GUILD_CREATE_SUBMIT = "結成";
    public static readonly string GUILD_CREATE_SUCCESS = "ギルドを結成しました。";
    public static readonly string GUILD_CREATE_INVALID_NAME = "無効なギルド名です。\n別な名前を入力してください。";
    /// <summary>
    /// GUILD_ACCEPT_MODE holds the same text, and the AUTO/MANUAL words match
    /// GUILD_ACCEPT_MODE_AUTO and GUILD_ACCEPT_MODE_INDIVIDUAL. They are separate fields, so an
    /// edit has to be made in each.
    /// </summary>
    public static readonly string GUILD_ACCEPT_POLICY = "現在の加入申請承認方法【{0}】";
    public static readonly string GUILD_ACCEPT_POLICY_CHANGED = "加入申請承認方法を【{0}】に変更しました。";
    public static readonly string GUILD_ACCEPT_AUTO = "自動";
    public static readonly string GUILD_ACCEPT_MANUAL = "個別";

    /// <summary>
    /// GUILD_RECRUIT_DIALOG_TITLE and GUILD_RECRUIT_DIALOG_EXPLAIN repeat this title and question
    /// word for word in their own fields.
    /// </summary>
    public static readonly string GUILD_INVITE_TITLE = "冒険者勧誘確認";
    public static readonly string GUILD_INVITE_EXPLAIN = "この冒険者を勧誘しますか？";
    public static readonly string GUILD_INVITE_SUCCESS = "勧誘しました。";
    public static readonly string GUILD_INVITE_LIST_EMPTY = "冒険者がみつかりませんでした。";

    public static readonly string GUILD_JOIN = "ギルドに加入する";
    public static readonly string GUILD_JOIN_CANCEL_TITLE = "加入申請を取り下げる";
    public static readonly string GUILD_JOIN_CANCEL_EXPLAIN = "現在申請中のギルド";
    /// <summary>
    /// The 48-hour period is part of the wording. No duration value is stored here.
    /// </summary>
    public static readonly string GUILD_JOIN_CANCEL_EXPLAIN2 = "^02※申請期限は48時間になります※\n48時間を過ぎると自動的にキャンセルされます。";
    public static readonly string GUILD_JOIN_CANCEL_EXPLAIN3 = "加入申請を取り下げますか?";
    public static readonly string GUILD_JOIN_CANCEL_YES = "取り下げ";
    public static readonly string GUILD_JOIN_REQUESTED = "加入申請しました。";
    public static readonly string GUILD_ALREADY_JOINED = "既にギルドに加入済みです。";
    public static readonly string GUILD_NOT_JOINNING = "加入申請中のギルドはありません。";
    public static readonly string GUILD_JOIN_SUCCESS = "ギルドに加入しました。";
    public static readonly string GUILD_INVITATION_LIST_EMPTY = "ギルドからの勧誘はありません。";
    public static readonly string GUILD_HAS_GONE = "ギルドが存在しません。";

    public static readonly string GUILD_JOIN_SEARCH_TITLE = "ユーザーID検索";
    /// <summary>
    /// GUILD_RECRUIT_SEARCH_TITLE and GUILD_RECRUIT_SEARCH_EXPLAIN hold the same text. The
    /// nine-digit length is only wording and is not checked in this class.
    /// </summary>
    public static readonly string GUILD_JOIN_SEARCH_EXPLAIN = "9桁のユーザーIDを入力してください。";

    public static readonly string GUILD_JOIN_TITLE = "ギルド加入確認";
    public static readonly string GUILD_JOIN_EXPLAIN = "勧誘申請がありました。\nこのギルドに加入しますか。";

    public static readonly string GUILD_ACCEPT_DIALOG_TITLE = "ギルド加入申請承認";
    public static readonly string GUILD_ACCEPT_DIALOG_EXPLAIN = "このユーザーの加入申請を承認しますか?";
    public static readonly string GUILD_ACCEPT_DIALOG_YES = "承認";
    public static readonly string GUILD_ACCEPT_SUCCESS = "申請承認しました。";
    public static readonly string GUILD_ACCEPT_LIMIT_OVER = "メンバー数上限に達しています。";
    public static readonly string GUILD_ACCEPT_FAILED = "申請承認に失敗しました。";
    public static readonly string GUILD_ACCEPT_LIST_EMPTY = "加入申請はありません。";

    public static readonly string GUILD_ACCEPT_MODE = "現在の加入申請承認方法【{0}】";
    public static readonly string GUILD_ACCEPT_MODE_AUTO = "自動";
    public static readonly string GUILD_ACCEPT_MODE_INDIVIDUAL = "個別";

    public static readonly string GUILD_AUTO_REQUEST_FAILED = "加入申請があるため、加入申請承認方法を変更できません。\n申請承認をしてください。";
    public static readonly string GUILD_NURTURE_TITLE = "ギルド強化";
    public static readonly string GUILD_NURTURE_SUCCESS = "ギルド強化に成功しました！";

    /// <summary>
    /// One placeholder for the level. string.Format(GUILD_NURTURE_LEVEL_TITLE, 3) gives "強化Lv3".
    /// </summary>
    public static readonly string GUILD_NURTURE_LEVEL_TITLE = "強化Lv{0}";

    /// <summary>
    /// Three entries, so the only valid indexes are 0 to 2.
    /// </summary>
    public static readonly string[] GUILD_NURTURE_TYPE = { "HP", "攻撃力", "クリティカル" };
    public static readonly string GUILD_ERROR_USER_NOT_FOUND = "該当の冒険者は存在しません。";
    public static readonly string GUILD_ERROR_ALREADY_INVITED = "該当の冒険者は勧誘中です。";
    public static readonly string GUILD_ERROR_ALREADY_JOINED = "該当の冒険者はギルド加入済みです。";
    public static readonly string GUILD_LEAVE_SUCCESS = "ギルドを脱退しました。";
    public static readonly string GUILD_LEAVE_FAILURE = "ギルドを脱退できませんでした。";
    public static readonly string GUILD_RECRUIT_SEARCH_TITLE = "ユーザーID検索";
    public static readonly string GUILD_RECRUIT_SEARCH_EXPLAIN = "9桁のユーザーIDを入力してください。";
    public static readonly string GUILD_RECRUIT_DIALOG_TITLE = "冒険者勧誘確認";
    public static readonly string GUILD_RECRUIT_DIALOG_EXPLAIN = "この冒険者を勧誘しますか？";
    public static readonly string GUILD_RECRUIT_DIALOG_YES = "勧誘";
    public static readonly string GUILD_CHANGE_NAME_TITLE = "ギルド名変更";
    public static readonly string GUILD_CHANGE_NAME_EXPLAIN = "ギルド名は10文字まで入力できます";
    public static readonly string GUILD_CHANGE_NAME_YES = "変更";

    /// <summary>
    /// Half-width parentheses around the count. string.Format(GUILD_ACCEPTION_TITLE_TMPL, 4) gives
    /// "申請承認(4人)".
    /// </summary>
    public static readonly string GUILD_ACCEPTION_TITLE_TMPL = "申請承認({0}人)";
    public static readonly string GUILD_DISSOLVE_TITLE = "ギルド解散確認";
    public static readonly string GUILD_DISSOLVE_EXPLAIN = "ギルドを解散します。\n本当によろしいですか？";
    public static readonly string GUILD_DISSOLVE_SUCCESS = "ギルドを解散しました。";
    public static readonly string GUILD_DISSOLVE_FAILED = "ギルドメンバーが存在するためギルドを解散できません。";

    public static readonly string GUILD_MASTER_CHANGE_TITLE = "ギルドマスター変更確認";
    /// <summary>
    /// The name given as {0} is placed inside 「」 in front of the rest of the sentence.
    /// </summary>
    public static readonly string GUILD_MASTER_CHANGE_EXPLAIN = "「{0}」にギルドマスターを変更します。本当によろしいですか？";
    public static readonly string GUILD_MASTER_CHANGE_SUCCESS = "ギルドマスターを変更しました。";
    public static readonly string GUILD_MASTER_CHANGE_FAILURE = "ギルドマスターの変更に失敗しました。";

    public static readonly string GUILD_CANCEL_SUCCESS = "ギルドの加入申請を取り消しました。";

    public static readonly string GUILD_KICK_TITLE = "ギルドメンバー除名確認";
    public static readonly string GUILD_KICK_EXPLAIN = "このメンバーを除名しますか？";
    public static readonly string GUILD_KICK_SUCCESS = "メンバーを除名しました。";
    public static readonly string GUILD_KICK_FAILURE = "メンバーの除名に失敗しました。";
    public static readonly string GUILD_NAME_CHANGE_SUCCESS = "ギルド名を変更しました。";
    public static readonly string GUILD_RECRUIT_SUCCESS = "冒険者を勧誘しました。";
    public static readonly string GUILD_ALREADY_RECRUITED = "すでに勧誘済みです。";
    public static readonly string GUILD_MANAGE_INVITATION_LIST = "勧誘中の冒険者";
    public static readonly string GUILD_MANAGE_INVITATION_LIST_EMPTY = "勧誘中の冒険者は居ません。";
    public static readonly string GUILD_MANAGE_INVITATION = "冒険者を勧誘する";
    public static readonly string GUILD_MANAGE_KICKING = "メンバーを除名する";
    public static readonly string GUILD_MANAGE_NAMECHANGE = "ギルド名を変更する";
    public static readonly string GUILD_MANAGE_DISSOLUTION = "ギルド解散";
    public static readonly string GUILD_MANAGE_MASTER_CHANGE = "ギルドマスターの変更";

    public static readonly string GUILD_GROW_DIALOG_TITLE = "強化確認";
    /// <summary>
    /// Two placeholders on separate lines. With "HP" and 1000 the text begins "HP強化に" and continues
    /// on the next line with "1000BPを使います。", followed by a blank line and the question.
    /// </summary>
    public static readonly string GUILD_GROW_DIALOG_EXPLAIN = "{0}強化に\n{1}BPを使います。\n\n本当によろしいですか?";
    public static readonly string GUILD_GROW_DIALOG_YES = "強化";

    public static readonly string GUILD_LEAVE_DIALOG_TITLE = "ギルド脱退確認";
    /// <summary>
    /// Four parts joined with +, where the \n\n after the third part leaves a blank line before the
    /// final question.
    /// </summary>
    public static readonly string GUILD_LEAVE_DIALOG_EXPLAIN = "ギルドを脱退すると、\n" +
                                                              "今までギルド強化に使った\n" +
                                                              "BPは戻ってきません。\n\n" +
                                                              "本当によろしいですか?";
    public static readonly string GUILD_LEAVE_DIALOG_YES = "脱退";

    public static readonly string GUILD_NOT_FOUND = "該当のギルドは存在しません。";
    public static readonly string GUILD_USER_ALREADY_REQUESTED = "冒険者はすでにギルド申請中です。";
    /// <summary>
    /// Both VS ticket error texts start from BTICKET_NAME, so they follow any change to it.
    /// </summary>
    public static readonly string VS_CONSUMABLE_ERR_TITLE = BTICKET_NAME + "が足りません";
    public static readonly string VS_CONSUMABLE_ERR_MESSAGE = BTICKET_NAME + "はダンジョンを攻略する事で\n入手する事が可能です。";

    /// <summary>
    /// STONE_NAME is spliced in at the start of the second line. The readings in parentheses are
    /// ordinary text.
    /// </summary>
    public static readonly string PUCHASE_EXPLAIN = "あなたの年齢(ねんれい)によって\n"
                                                  + STONE_NAME + "を買える金額(きんがく)が\n"
                                                  + "決まっています。\n"
                                                  + "必ず正しい年齢を選んでください。";

	public static readonly string PUCHASE_CONFIRM_TITLE = "未成年の方へ";
	public static readonly string PUCHASE_CONFIRM_EXPLAIN = "かならずお父さんやお母さんのおゆるしをもらってから買ってください。\n\n"
														 + "おゆるしはもらいましたか？";

    /// <summary>
    /// Fourteen entries, the last being SLATE_NAME, which has to be initialized above this field.
    /// Any code that reads an entry by index depends on this order. The trailing comma is allowed
    /// in a C# array initializer and adds no entry.
    /// </summary>
    public static readonly string[] ETC_TOP_TITLES = { "最新情報",
                                                       "攻略情報",
                                                       "お知らせBOX",
                                                       "モンスター図鑑",
                                                       "オプション",
                                                       "ヘルプ",
                                                       "ユーザー情報",
                                                       "サポート",
                                                       "利用規約",
                                                       "資金決済法に基づく表示",
                                                       "プライバシーポリシー",
                                                       "クレジット",
                                                       "タイトルへ戻る",
                                                       SLATE_NAME,
                                                       };

    public static readonly string ETC_TOP_TITLE_REVIEW = "レビューする";
	public static readonly string ETC_TOP_TITLE_REVIEW_EXPLAIN = "レビューをすると光結晶^021個^15ゲット！\n\nレビューしますか?";

	public static readonly string DIALOG_REVIEW_EXPLAIN = "旅立ちの山脈クリアおめでとう！\nレビューしますか?";
	public static readonly string REVIEW = "レビュー";

    /// <summary>
    /// Four entries, so the only valid indexes are 0 to 3.
    /// </summary>
    public static readonly string[] ETC_USER_INFO_TITLES = { "ユーザーID確認",
                                                             "購入履歴",
                                                             "データ引き継ぎ",
                                                             "名前を変える",
                                                             };

    public static readonly string ETC_TRANSFER_GUIDE = "データ引き継ぎガイド";
	public static readonly string ETC_TRANSFER_CODE_ISSUE = "機種変コード発行";
	public static readonly string ETC_TRANSFER_CODE_ISSUE_TITLE = "ガイドに同意して機種変コード発行";
	public static readonly string ETC_TRANSFER_CODE_ISSUE_EXPLAIN = "データ引き継ぎガイドに同意の上、\n機種変コードを発行しますか。";
	public static readonly string ETC_TRANSFER_CODE_ISSUE_YES = "発行";

    /// <summary>
    /// SLATE_LIST_ITEM_TITLE, SLATE_REWARD_ACHIEVED_TITLE and SLATE_RECEIVABLE_TITLE all take the
    /// value of SLATE_NAME but are separate fields.
    /// </summary>
    public static readonly string OWNED_SLATE_TITLE = "所持石版数";
    public static readonly string SLATE_LIST_ITEM_TITLE = SLATE_NAME;
    public static readonly string SLATE_REWARD_ACHIEVED_TITLE = SLATE_NAME;
	public static readonly string SLATE_REWARD_ACHIEVED_EXPLAIN = "受け取りました。";
	public static readonly string SLATE_ALREADY_RECEIVED = SLATE_NAME + "報酬はすでに受け取り済みです。";
    public static readonly string ERROR_LACK_OF_SLATE = SLATE_NAME + "が足りません。";

    public static readonly string SLATE_RECEIVABLE_TITLE = SLATE_NAME;
	public static readonly string SLATE_RECEIVABLE_EXPLAIN = SLATE_NAME + "アイテムを受け取れます。\n受け取りにいきますか?";

	public static readonly string USER_NAME_CHANGE_TITLE = "名前を変える";
	public static readonly string USER_NAME_CHANGE_EXPLAIN = "10文字まで入力できます";
	public static readonly string USER_NAME_INVALID = "無効な名前です。\n別な名前を入力してください。";

    public static readonly string ETC_SUPPORT_SECRET_CODE_TITLE = "あなたの秘密のコード";
	/// <summary>
	/// Three parts joined with no \n between them, so they form a single paragraph.
	/// </summary>
	public static readonly string ETC_SUPPORT_SECRET_CODE_EXPLAIN = "秘密のコードは、本ゲームデータの持ち主である" +
                                                                    "ことの証となり、サポート等で必要となります。" +
                                                                    "忘れないように必ず控えてください。";
	public static readonly string ETC_SUPPORT_SECRET_CODE_EXPLAIN2 = "※あなただけの秘密のコードです※\n誰にも教えないでください。";
    public static readonly string ETC_SUPPORT_BUTTON_TITLE = "お問い合わせはコチラ";
    public static readonly string MEMO_NOTICE = "メモは大切に保管してください。";
    public static readonly string[] ETC_CONQUEST_INFOS = { "ファミ通App",
                                                           "AppBank",
                                                           "オクトバ",
                                                         };

    /// <summary>
    /// {0} follows the ^01 sequence directly, with nothing in between.
    /// </summary>
    public static readonly string BP_FEVER_MESSAGE = "BPフィーバー発生中！あと^01{0}";
	public static readonly string BP_FEVER_END_MESSAGE = "BPフィーバー終了。";

    public static readonly string MAIL_REWARD_GET = "受け取り";
	public static readonly string MAIL_REWARD_RECEIVED = "受け取りました。";
	public static readonly string MAIL_REWARD_NOTICE_RECEIVED = "受け取り済みです。";
	public static readonly string MAIL_REWARD_NOTICE_EXPIRED = "受け取り期限切れです。";
	/// <summary>
	/// Both ranking mail lines take the place number as {0}. string.Format(MAIL_REWARD_GUILD, 2)
	/// gives "ギルドランキング:2位".
	/// </summary>
	public static readonly string MAIL_REWARD_GUILD = "ギルドランキング:{0}位";
	public static readonly string MAIL_REWARD_RANKING = "バトルランキング:{0}位";
	public static readonly string MAIL_RECEIVING = "お知らせBOX確認中...";
	public static readonly string MAIL_BONUS_NO_INFORMATION = "報酬が存在しません。";
	public static readonly string MAIL_BONUS_ALREADY_RECEIVED = "報酬は受け取り済みです。";
    public static readonly string MAIL_BONUS_ALREADY_EXPIRED = "受け取り期限切れです。";

    /// <summary>
    /// Maps a mail type to a fixed header. 2, 4 and 9 give ランキングバトル, 3 gives ギルド, 6 and 7 give
    /// ボーナス, and 8 gives 機種変コード発行. Type 5 and every type not listed (0, 1, negative numbers, 10 and
    /// above) give 運営より, so the method never returns null. GetMailTitle calls it for every type
    /// except 5 and 9.
    /// </summary>
    public static string GetMailHeader(int type)
	{
		switch (type)
		{
            case 2: return "ランキングバトル";
			case 3: return "ギルド";
			case 4: return "ランキングバトル";
			case 5: return "運営より";
			case 6: return "ボーナス";
			case 7: return "ボーナス";
            case 8: return "機種変コード発行";
			case 9: return "ランキングバトル";
			default: return "運営より";
		}
	}

	/// <summary>
	/// Returns a fixed summary for types 2, 3, 4, 6, 7, 8 and 9, and returns title unchanged for
	/// any other type, including 5. For those other types a null title comes back as null. The text
	/// for type 6 is built from STONE_NAME on every call, giving 光結晶購入ボーナス.
	/// </summary>
	public static string GetMailSummary (int type, string title)
	{
		switch (type)
		{
			case 2: return "ランキングバトルクラスアップ報酬";
			case 3: return "ギルドランキング報酬";
			case 4: return "ランキングバトル報酬";
            case 6: return STONE_NAME + "購入ボーナス";
			case 7: return "ログインボーナス";
            case 8: return "機種変コード発行";
            case 9: return "ランキングバトル報酬";
			default: return title;
		}
	}
	
	/// <summary>
	/// Types 5 and 9 return the caller's title as given. Every other type returns GetMailHeader's
	/// text and ignores title: (3, t) gives ギルド, (9, t) gives t, and (1, t) gives 運営より through the
	/// default branch. For type 9 the title comes from the caller while GetMailSummary still
	/// returns fixed text.
	/// </summary>
	public static string GetMailTitle (int type, string title)
	{
		if (type == 5)
		{
			return title;
		}
        else if (type == 9) {
            return title;
        }

		return GetMailHeader(type);
	}
	
	/// <summary>
	/// Only types 2, 3, 4, 6 and 7 get a fixed body. Every other type, including 5, 8 and 9,
	/// returns body unchanged, so type 8 has a fixed header and summary but a body from the caller.
	/// </summary>
	public static string GetMailBody (int type, string body)
	{
		switch (type)
		{
			case 2: return "クラスアップ報酬を受け取ります。";
			case 3: return "ギルドランキング報酬を受け取ります。";
			case 4: return "ランキングバトル報酬を受け取ります。";
			case 6: return STONE_NAME + "購入ボーナスを受け取ります。";
			case 7: return "ログインボーナスを受け取ります。";
			default: return body;
		}
	}
	
	
	/// <summary>
	/// A space separates ^2 from {0}. string.Format(UNITBOX_LIMIT_OVER_EXPLAIN, 3) gives "^2
	/// 3体^15オーバーしています。".
	/// </summary>
	public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN = "^2 {0}体^15オーバーしています。";
	public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN_DUNGEON = "モンスターBOXが一杯でダンジョン\nに進むことが出来ません。";
	public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN_GACHA = "モンスターBOXが一杯でガチャ\nをまわすことが出来ません。";
	public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN_INFO = "モンスターBOXが一杯でお知らせBOXより\nモンスターを受け取ることが出来ません。";
	public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN_SEARCH = "モンスターBOXが一杯でモンスター探索\nを行うことが出来ません。";
	/// <summary>
	/// Each box-full text has one \n at a fixed place. This one reads SLATE_NAME, so it has to stay
	/// below that field.
	/// </summary>
	public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN_SLATE = "モンスターBOXが一杯で" + SLATE_NAME + "より\nモンスターを受け取ることが出来ません。";
    
	public static readonly string GAME_FIELDITEM_ATKUP = "攻撃力UP";
	public static readonly string GAME_FIELDITEM_DEFUP = "防御力UP";
	public static readonly string GAME_FIELDITEM_MOVUP = "移動UP";
	public static readonly string GAME_FIELDITEM_CRIUP = "会心率UP";
	public static readonly string GAME_FIELDITEM_DODUP = "回避率UP";
	public static readonly string GAME_FIELDITEM_RECOVERY = "HP回復";


/***********************************************************
 * コマンドが確認されると表示されるアラート
 ***********************************************************/
public static readonly string APP_QUIT_TITLE = "アプリケーションの終了";
/// <summary>
/// Two lines joined with +, with the break coming from the \n at the end of the first part.
/// </summary>
public static readonly string APP_QUIT_MESSAGE = "アプリケーションを終了します。\n" +
	                                            "よろしいですか？";
public static readonly string APP_QUIT_OK = "終了する";


/***********************************************************
 * ヒント情報（テキスト生成）
 ***********************************************************/
public static readonly string[] HINT_01 = { "ダンジョンで拾える宝箱"         , "モンスターを倒すと時々宝箱をドロップ！\nコインやVSチケットが手に入るぞ" };
/// <summary>
/// Every HINT_ array, including HINT_GAMEOVER and HINT_SLATE, holds exactly two entries: index 0 is
/// the heading and index 1 the body, whose line breaks come from embedded \n. Any index other than
/// 0 or 1 throws IndexOutOfRangeException.
/// </summary>
public static readonly string[] HINT_02 = { "コンボ"             , "敵を囲んだらコンボのチャンス！\n同じ「やじるし」のモンスターの数だけ\n連続攻撃だ！" };
public static readonly string[] HINT_03 = { "同時攻撃"              , "モンスターは「やじるし」の方向を\n全部一度に攻撃できるぞ\n一騎当千も夢じゃないぞ！?" };
public static readonly string[] HINT_04 = { "モンスター育成"     ,"育成でモンスターのレベルアップ！\n一度の育成で一気にレベルを上げるのが\nコイン節約のコツだぞ" };
public static readonly string[] HINT_05 = { "モンスター進化"        , "進化素材を集めるには曜日ダンジョンが\nオススメだ！\n時々もっとレアな素材が出てくる事も?"};
public static readonly string[] HINT_06 = { "スキルレベルアップ"      , "同じスキルを持ったモンスターを素材にして\n育成するとスキルレベルが上がることが\nあるぞ！" };
public static readonly string[] HINT_07 = { "探索"                 , "編成に入れてないモンスターは\nどんどん探索に行かせよう！\n経験値やアイテムを持ち帰ってくるぞ！" };
public static readonly string[] HINT_08 = { "探索時間"              , "長時間の探索ほどたくさんのアイテムを\n持ち帰ってくるぞ！" };
public static readonly string[] HINT_09 = { "ランバトでBPゲット！" , "ランバト開催中はBPゲットのチャンス！\n期間中に獲得したBPのランクに応じて\n豪華報酬も手に入るぞ！"};
public static readonly string[] HINT_10 = { "ランバト報酬"       , "ランバト報酬には  参加した人全員が\n貰えるものもあるぞ\nランバト開催中を見逃すな！"  };
public static readonly string[] HINT_11 = { "BP"                  , "集めたBPでギルドを育てよう！\nギルドが育つとモンスターの\nステータスをアップできるぞ！" };
public static readonly string[] HINT_12 = { "ギルドランキング報酬"        , "ランキングバトルには\nギルドのランキングもあるぞ！\n力を合わせて上位報酬を目指そう！"  };
public static readonly string[] HINT_13 = { "ギルド"               , "ギルドを作ったら仲間を集めてみよう\nランキングもギルド育成も\n力を合わせた方が断然オトクだぞ！" };
public static readonly string[] HINT_14 = { "ギルド育成"       , "ギルドを育てて\nモンスターのステータスをアップ！\nギルドメンバー全員に効果があるぞ" };
public static readonly string[] HINT_15 = { "レアモンスター"       , "ダンジョンでは、まれにレアモンスターが\n一匹でいることがあるぞ\nチャンスを逃さずゲット！" };
public static readonly string[] HINT_16 = { "能力：飛行"        , "飛行を持っているモンスターは\n空を飛んで敵や障害物を飛び越えられるんだ\nフェアリーが進化すると飛行能力を得るぞ！" };
public static readonly string[] HINT_17 = { "能力：全体化"        , "全体化を持っているモンスターがハートを\n取ると仲間のモンスター全員が回復するぞ\nカーバンクルが全体化能力を持ってるぞ！" } ;
public static readonly string[] HINT_18 = { "探索ボーナス" , "探索から帰ってきたモンスターを\nすぐに迎えてあげると  得られる経験値が\n2倍になるぞ！"};
public static readonly string[] HINT_19 = { "ボスモンスターの行動" , "ボスモンスターはターンごとに\n矢印が変化する場合があるんだ\n相手の動きをよく見て戦おう！"};
public static readonly string[] HINT_20 = { "障害物"      , "ダンジョンにはモンスターの移動を妨げる\n障害物が出現することがあるぞ！\n障害物を利用して上手に敵と戦おう！"};
public static readonly string[] HINT_21 = { "回復アイテム"       , "ダンジョンにはたまにハートクリスタルが\n出現するぞ！\n取得したモンスターのHPが回復するんだ！"};
public static readonly string[] HINT_22 = { "能力"       , "特殊な能力をもったモンスターがいるんだ！\n能力はモンスター詳細で確認できるぞ"};
/// <summary>
/// Follows the same two-entry heading-and-body layout as the numbered hints above.
/// </summary>
public static readonly string[] HINT_GAMEOVER = { "勝てなくなってきたら"       , "モンスターを育成して強化！\n障害物が増えてきたら\n飛行能力をもったモンスターがおすすめだぞ"};
public static readonly string[] HINT_SLATE = { "石版のかけら"    , "石版のかけらを集めると\n特別なアイテムやモンスターを貰えるんだ\n積極的に集めよう"};



/***********************************************************
 * チュートリアル
 ***********************************************************/
// 持ち手選択
	public static readonly string TUTORIAL_SELECT_HAND_TITLE  = "持ち手設定";
	/// <summary>
	/// The ^2 sequence comes after a blank line and before the last two lines, which explain that
	/// the grip setting can be changed later.
	/// </summary>
	public static readonly string TUTORIAL_SELECT_HAND_MSG    = "本アプリは持ち手を設定する事で\n快適にプレイする事が出来ます。\nご自身の持ち手を選択して下さい。\n\n^2持ち手の設定はゲーム内オプションで\nいつでも変更可能です";
	public static readonly string TUTORIAL_SELECT_HAND_LEFT   = "左持ち";
	public static readonly string TUTORIAL_SELECT_HAND_RIGHT  = "右持ち";

	public static readonly string TUTORIAL_SELECT_NOT_MOVE_UNIT = "今回はもう一体のモンスターを\n動かすんだ";

	/// <summary>
	/// A one-entry array, unlike the plain strings around it, so readers take index 0.
	/// </summary>
	public static readonly string[] TUTORIAL_RECOVERY_DEAD = new string[] {"モンスターのHPが0になると\n戦闘不能になるから注意するんだ\n今回は特別に復活させるぞ"};

	/// <summary>
	/// Four entries, each a separate string. A reader that steps through them in order gets the
	/// introduction as listed.
	/// </summary>
	public static readonly string[] TUTORIAL_FIRST_COMMENT = new string[] { "サモンズボーダーよ\nよく来てくれた"
																	, "今  この世界は黒き霧におおわれ\n各地でモンスター達が暴れまわり\n平和だった地は混沌とかしている"
																	, "モンスターを召喚し  操る力をもつ\nキミの力を貸してくれないだろうか"
																	, "早速最初のモンスターを召喚するんだ"
																	};

	/// <summary>
	/// One placeholder followed by a space. string.Format(TUTORIAL_SELECT_UNIT_MESSAGE, "X") gives
	/// "X でよろしいですか?".
	/// </summary>
	public static readonly string TUTORIAL_SELECT_UNIT_MESSAGE = "{0} でよろしいですか?";

// チュートリアル
	// 戦闘の画面説明
	public static readonly string[] TUTORIAL_BATTLE_1_1_1 = new string[] { "最初に画面の説明をするぞ" };
	/// <summary>
	/// Each tutorial array holds its messages as separate strings in the order listed. Most hold
	/// one or two, and an index past the last entry throws IndexOutOfRangeException.
	/// </summary>
	public static readonly string[] TUTORIAL_BATTLE_1_1_2 = new string[] { "これがキミが召喚したモンスター達だ" };
	public static readonly string[] TUTORIAL_BATTLE_1_1_3 = new string[] { "キミのモンスター達のHPだ\nHPが0になるとそのモンスターは\n戦えなくなってしまうので注意が必要だぞ" };
	public static readonly string[] TUTORIAL_BATTLE_1_1_4 = new string[] { "これは敵モンスターだ\n自分のモンスターで攻撃して\nHPを0にしたら倒せるぞ" };	
	/// <summary>
	/// Two entries, where the second continues the explanation begun in the first.
	/// </summary>
	public static readonly string[] TUTORIAL_BATTLE_1_1_5 = new string[] { "モンスターの移動できる方向は\n決まっているぞ"
																 , "モンスターの周りの矢印が\n移動できる方向だ" };
	public static readonly string[] TUTORIAL_BATTLE_1_1_6_1 = new string[] { "移動させたいモンスターをタップすると\n移動できる場所が青く光るんだ" };
	public static readonly string[] TUTORIAL_BATTLE_1_1_6_2 = new string[] { "青く光った場所にモンスターを\nタップしたままスライドすると\nその場所にモンスターが移動するぞ"
																 , "今回は跳ねているモンスターを\n矢印の場所に移動させてみるんだ" };

	// 少しだけ戦ってみよう
	public static readonly string[] TUTORIAL_BATTLE_1_2_1 = new string[] { "味方モンスターを1体うごかしたら\n敵モンスターの番だ" };
	public static readonly string[] TUTORIAL_BATTLE_1_2_2 = new string[] { "敵モンスターも移動できる場所は\n矢印の方向だけだぞ"
	                                                             , "敵モンスターも1体移動したら\n敵モンスターの番は終了だ" };
    public static readonly string[] TUTORIAL_BATTLE_1_3_1 = new string[] { "キミの番だぞ\n今度はもう1体のモンスターを\n左に動かしてみるんだ" };
    public static readonly string[] TUTORIAL_BATTLE_1_3_2 = new string[] { "味方モンスターが攻撃したな\nモンスターは矢印の方向に攻撃するんだ"
                                                                , "モンスターによっては\n1回の攻撃で複数ダメージを与える\nモンスターもいるぞ" };
    public static readonly string[] TUTORIAL_BATTLE_1_3_3 = new string[] { "攻撃したら敵モンスターの\nHPが0になったな"
                                                                , "こうやって敵モンスターを倒していくんだ"
                                                                , "すべての敵モンスターを倒したら\nそのまま次のエリアに移動になるぞ" };
	
	// コンボと同時攻撃
	public static readonly string[] TUTORIAL_BATTLE_1_4_1 = new string[] { "新しいエリアでは敵モンスターが\nランダムに出現するんだ"
	                                                             , "敵モンスターがいい位置にでてきたな\n動かずその場で攻撃したいときは\n味方モンスターをダブルタップだ" };
	/// <summary>
	/// Four entries in a fixed sequence; the last one says one enemy is left.
	/// </summary>
	public static readonly string[] TUTORIAL_BATTLE_1_4_2 = new string[] { "複数の味方モンスターが\n同じ敵モンスターを攻撃すると\n「コンボ攻撃」になるぞ"
																 , "「コンボ攻撃」は1体で攻撃するより\n強い攻撃になるんだ"
																 , "味方モンスターをうまく動かして\n「コンボ攻撃」を狙っていこう"
																 , "残す敵モンスターはあと1体だ\nこのまま一気に倒すんだ！" };


	// ボス撃破
	public static readonly string[] TUTORIAL_BATTLE_1_5_1 = new string[] { "エリアの一番最後にはボスがいるぞ\nボスを倒すとフロアクリアだ\nさぁボスを倒してしまおう！" };

	// フロアクリア後、モンスター編成
	public static readonly string[] TUTORIAL_DECK_EDIT400 = new string[] { "早速さっき手に入れたモンスターを\n編成してみるんだ"
																, "まずは「モンスター」タブを選択" };
	/// <summary>
	/// The numeric suffixes in these field names are used here as they stand. Each array holds one
	/// to three entries in order.
	/// </summary>
	public static readonly string[] TUTORIAL_DECK_EDIT403 = new string[] { "モンスター編成画面だ\nここで編成したモンスターの強さや\n方向を確認できるぞ"
																, "また  この編成に合わせて\n味方モンスターをダンジョンに召喚できるぞ\n次は「編集する」をタップだ" };
	public static readonly string[] TUTORIAL_DECK_EDIT404 = new string[] { "さっき手に入れたモンスターのアイコンを\nタップで選択するんだ" };
	public static readonly string[] TUTORIAL_DECK_EDIT406 = new string[] { "これで編成することができたぞ"
																, "モンスターはコスト分しか\n編成することができないんだ"
																, "コストを増やすには\nダンジョンをクリアして自分の\nランクを上げるんだ" };
	public static readonly string[] TUTORIAL_DECK_EDIT407 = new string[] { "モンスター編成後「戻る」をタップするんだ\n「戻る」をタップすると前の画面に戻るぞ" };
	public static readonly string[] TUTORIAL_DECK_EDIT408 = new string[] { "それでは\n早速次のダンジョンを選ぶんだ" };

	// ゲーム説明
	public static readonly string[] TUTORIAL_BATTLE_2_1_1 = new string[] { "モンスターはバトル中に利用できる\nスキルを持っているぞ" };
	public static readonly string[] TUTORIAL_BATTLE_2_1_2 = new string[] { "この数字が0になるとスキルが使えるぞ\n数字は自分の番の最初に1減るんだ"
																, "今回は特別にリーダーモンスターのスキルを\nすぐ使えるようにしといた\n早速使ってみるんだ" };
	public static readonly string[] TUTORIAL_BATTLE_2_1_3 = new string[] { "スキルの効果範囲が白い魔法陣で\n表示されるぞ\n今回のスキルは敵モンスター全部が対象だ"
																, "効果範囲に対象がいないと\n無駄になってしまうスキルもあるので\n効果範囲には注意が必要だ"
																, "それではスキルを発動してみるんだ！" };
	public static readonly string[] TUTORIAL_BATTLE_2_1_4 = new string[] { "スキルは発動に時間を要するが\nとても強力なので積極的に使うといいぞ" };

	// 属性説明
	public static readonly string[] TUTORIAL_BATTLE_2_2_1 = new string[] { "最後にモンスターの属性についてだ" };
	public static readonly string[] TUTORIAL_BATTLE_ATTR_EXPLAIN = new string[] { "有利な属性だと\nその分ダメージも増えるぞ"
																, "なるべく優位な属性で\n敵モンスターを攻撃するんだ" };
	public static readonly string[] TUTORIAL_BATTLE_2_2_2 = new string[] { "今回は巨大なボスだ\n巨大なボスは強力だが\nその分コンボが沢山狙えるぞ"
                                                                , "上手く囲んで一気に倒してしまうんだ"
															    };
	/// <summary>
	/// The count of 5 in TUTORIAL_RESULT_ITEM_MESSAGE is fixed wording. 光結晶 there is literal and
	/// does not follow STONE_NAME.
	/// </summary>
	public static readonly string TUTORIAL_RESULT_ITEM_TITLE = "チュートリアル初クリアボーナス";
	public static readonly string TUTORIAL_RESULT_ITEM_MESSAGE = "チュートリアルをクリアしたボーナスで\n光結晶を5個プレゼント";
	
	// 名前登録
	public static readonly string[] TUTORIAL_GACHA600 = new string[] { "ボスを倒してきたな\nもう立派な冒険者だ"
																, "光結晶は特別な力を秘めた結晶石だ\nダンジョンで手に入れた光結晶を使い\n新たなモンスターを召喚するんだ" };
	/// <summary>
	/// Both this array and TUTORIAL_GACHA_NOT_AVAILABLE end with the same request for the player's
	/// name, kept as a separate copy in each.
	/// </summary>
	public static readonly string[] TUTORIAL_GACHA616 = new string[] { "とても強力なモンスターが\n召喚できたな"
	                                                            , "新しいモンスターは編成しないと\nダンジョンへ召喚することができないぞ"
	                                                            , "忘れずに編成するんだ"
																, "最後にキミの名前を教えてくれ" };
	public static readonly string[] TUTORIAL_GACHA_NOT_AVAILABLE = new string[] { "すまない\n今うまくモンスターを召喚できないようだ！\nあとでモンスターを召喚してくれないか"
															, "最後にキミの名前を教えてくれ" };
	
	public static readonly string TUTORIAL_NAME_INPUT_TITLE = "名前入力";
	public static readonly string TUTORIAL_NAME_INPUT_EXPLAIN = "冒険者の名前を入力してください。";
	public static readonly string TUTORIAL_NAME_INPUT_EXPLAIN2 = "^02※名前は後で変更可能です※";

	// ランキングバトル
	public static readonly string[] TUTORIAL_GACHA621 = new string[] { "それでは  早速次のダンジョンに\n挑戦するんだ" };

	/// <summary>
	/// Two entries, and the second contains its own \n line breaks.
	/// </summary>
	public static readonly string[] TUTORIAL_BATTLE_INTRO_01 = new string[] { "ここではランキングバトルが行えるぞ"
																   , "ランキングバトルはダンジョンで獲得できる\nVSチケットを利用して\n他の冒険者と競うことができるんだ" };
	public static readonly string[] TUTORIAL_BATTLE_INTRO_02 = new string[] { "これが今持っているVSチケットだ" };
	public static readonly string[] TUTORIAL_BATTLE_INTRO_03 = new string[] { "ランキングバトルは\nダンジョンに挑む時と同じ\nモンスター編成になるぞ"
	                                                              , "相手に勝てば勝つほど\nランキング順位があがり\nより高い順位ほど良い報酬がもらえるんだ"
	                                                              , "自分が頑張った分だけ\n自分のクラスも上がっていくぞ"
	                                                              , "クラスは上がれば上がるほどよいアイテムを\nもらうことができる"
	                                                              , "VSチケットはランキングバトルでしか\n使うことができないので\n手に入れたらどんどん挑戦してみるんだ"};
	public static readonly string[] TUTORIAL_BATTLE_INTRO_04 = new string[] { "最後にここに注意が必要だ" };
	public static readonly string[] TUTORIAL_BATTLE_INTRO_05 = new string[] { "ランキングバトルは開催期間中しか\n挑戦できないんだ"
                                                                , "いつも開催しているわけではないから\n注意が必要だぞ"
                                                                , "その分開催していない時は\nどんどんダンジョンをクリアして\nVSチケットをためておくんだ"
	                                                            , "「その他」タブの中の「ヘルプ」に\n詳しく説明してあるので\n気になったらそちらも確認するんだ"};
	// ギルド説明
	public static readonly string[] TUTORIAL_GUILD_INTRO = new string[] { "ギルドについて説明するぞ"
                                                           , "ギルドとは他の冒険者とチームを\n組む感じだ"
	                                                       , "他の冒険者とギルドを強化したり\nギルドランキングで報酬を手に入れたり"
	                                                       , "良いことばかりだ\n積極的にギルドに参加するといいぞ" };

	public static readonly string[] TUTORIAL_GUILD_01 = new string[] { "ギルドの内容について簡単に説明するぞ" };
	/// <summary>
	/// Six entries, where one sentence is split across the second and third entries ("…入手した" then
	/// "BPの合算値だ"). The pieces read correctly only in order.
	/// </summary>
	public static readonly string[] TUTORIAL_GUILD_02 = new string[] { "ギルドに関する情報が表示されているぞ\nギルドのメンバー数や\nギルドのBPが表示されているんだ"
																, "ギルドのBPとは\nギルドメンバー個々の\nランキングバトルで入手した"
																, "BPの合算値だ"
	                                                            , "さらに\nこのBPが多ければ多いほど\nギルドランキングが上昇していき"
	                                                            , "上位ギルドには特別な報酬が\nギルドメンバー全員もらえるんだ"
																, "キミの頑張りがギルドに\nギルドメンバーの頑張りがキミに\nメンバー同士の協力が重要だぞ" };
	/// <summary>
	/// Seven entries, where sentences also run across entries, for example the fifth and sixth
	/// through the seventh, so the order has to be kept.
	/// </summary>
	public static readonly string[] TUTORIAL_GUILD_03 = new string[] { "そしてこれはギルド強化！\nキミが獲得したBPを使って\nギルドを強化させることができ"
                                                                , "ギルドメンバー全員で育てていくぞ"
	                                                            , "ギルドを強化すると\nギルドに所属できる最大人数が増加したり\nキミのモンスター達の強さが上昇したり\n良いことしかないぞ"
	                                                            , "BPはここでしか使えないから\nどんどん使ってギルドを成長させるんだ"
                                                                , "そして最高のギルドを目指すんだ！"
	                                                            , "その他詳しくは「その他」タブの中の\n「ヘルプ」に説明してあるので"
                                                                , "もっといろいろ知りたくなったら\nそちらも確認しておこう" };

	// 先々のゲームの説明
	public static readonly string[] TUTORIAL_COMPOSITE_01 = new string[] { "モンスターを育成しているか？\n敵も手強くなってくるぞ！\nどんどんモンスターを育成するんだ" };
	public static readonly string[] TUTORIAL_COMPOSITE_02 = new string[] { "モンスター育成は「モンスター」タブの中の\n「モンスター育成」で行えるぞ！" };
	
	public static readonly string[] TUTORIAL_EVOLUTION_01 = new string[] { "モンスターLvがMAXになったようだな\nモンスターのLvがMAXになると\n進化できるモンスターがいるぞ" };
	public static readonly string[] TUTORIAL_EVOLUTION_02 = new string[] { "進化は「モンスター」タブの\n「モンスター進化」で確認できるぞ"
																, "進化するともっと強くなるので\n積極的に行うんだ！" };
	
	public static readonly string[] TUTORIAL_BATTLE_TICKET_01 = new string[] { "VSチケットを入手したな\nVSチケットはランキングバトルで\n利用できるぞ"
																, "ランキングバトルでは\nモンスター育成に役立つ\nモンスターを手に入れることができるぞ"
																, "VSチケットはランキングバトルでしか\n利用できないので手に入れたら\n積極的に参加してみるんだ" };
	
	public static readonly string[] TUTORIAL_BP_FEVER_01 = new string[] { "だいぶランクが高くなったようだな\nBPフィーバーが発生するようになったぞ！"
																, "BPフィーバーは頑張ってダンジョンを\n攻略していると発生するぞ"
																, "BPフィーバー中にランキングバトルに\n挑むと報酬が5倍になるから見逃すな！" };

	/// <summary>
	/// The limit of 100 messages is wording only. Nothing in this class stores or enforces it.
	/// </summary>
	public static readonly string[] TUTORIAL_MAIL_01 = new string[] { "お知らせを受信したな\nお知らせは運営からの大事なメッセージや\n報酬を受け取ることができるぞ"
																, "お知らせは最大で100件まで保存されるぞ\n場合によっては報酬に受け取り期限が\nあるので気をつけるんだぞ"
																, "お知らせは【その他>お知らせBOX】または\nMAILアイコンをタップで確認できるぞ" };
	
	public static readonly string[] TUTORIAL_EXPLORE_01 = new string[] { "モンスター探索は試してみたか\nモンスターに探索を任せると\nお宝を探してきてくれるぞ"
																, "さらにモンスターの経験値も増えるので\n非常に助かるな"
																, "強いモンスターに探索させると\nいっぱい見つけてきてくれるらしいぞ"};
	public static readonly string[] TUTORIAL_EXPLORE_02 = new string[] { "モンスター探索は\n「モンスター」タブから選べるぞ\n早速確認してみるんだな" };
	
	public static readonly string[] TUTORIAL_GP_GACHA_01 = new string[] { "無料でモンスターが召喚できる\nGPガチャだ"
	                                                            , "GPガチャを利用するには「GP」が\n必要だぞ"
	                                                            , "「GP」はログインボーナスや\nモンスター探索  ランキングバトルで\n手に入れることができるぞ"
	                                                            , "手に入れたらGPガチャでしか\n利用できないから  どんどん使うんだな"};
	
	public static readonly string[] TUTORIAL_SLATE_LIST_01 = new string[] { "ここでは集めた石版のかけらに応じて\nアイテムを受け取ることができるぞ"
	                                                            , "石版のかけらはダンジョンに\n落ちているから、見つけたら\n積極的に集めるんだ"
	                                                            , "石版のかけらをたくさん集めて\nコンプリートを目指すんだ" };
}
