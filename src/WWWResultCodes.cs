using System;
using System.Security.Cryptography;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// WWW Resul..
/// </summary>
public enum WWW_RESULT
{
    /// <summary>
    /// Only Success means the request completed, and Num is the count of results, not a result
    /// itself.
    /// </summary>
    Success = 0,
    Cancel  = 1,
    Failed  = 2,
    Timeout = 3,
    num     = 4,
}

/// <summary>
/// WWW Error code..
/// </summary>
public enum WWW_ERROR_CODE
{
    /// <summary>
    /// Codes are grouped by range: 1xxxxxxx are system errors, 2xxxxxxx are feature errors whose
    /// second and third digits give the feature, 3xxxxxxx are database errors, and negatives are
    /// client-side errors.
    /// </summary>
    Normal                      = 0,
    /// <summary>
    /// ReloadData sits below every other server range, so range checks on 10000000 and above do not
    /// include it.
    /// </summary>
    ReloadData = 100000, // リロードが必要な状況
    Maintenance = 10000000, // メンテナンス
    Exception = 10000001, // 誰が見ても不正な動作した場合
    UnKnown = 10000002,
    RootSelectErr = 10000003, // 振り分けで問題が発生した場合
    SystemErr = 10000004, // サーバー側のDBやサーバで問題が生じた場合
    //20000000-　共通機能のエラーコード
    ClientVersionFailed = 20000000, // クライアントバージョン不一致
    SessionTimeOut = 20000001, // セッションタイムアウト
    /// <summary>
    /// The values 20010001 and 20010002 also appear in eFriendApplyErrorCode with other meanings,
    /// so the enum used must follow the request type.
    /// </summary>
    AddedUserData = 20010001, ///< 既に追加されたユーザデータがある場合
    NotUserData = 20010002, ///< 登録されていないユーザデータの場合
    RegisterFailed = 20010003, ///< ユーザデータのアップデートに失敗した場合
    FailedBreakDungeon = 20020001, ///< ダンジョン放棄失敗
    FailedDecStamina = 20020002, ///< スタミナ消費失敗
    FailedDungeonExpired = 20020003, ///< ダンジョン終了できない(クリア報告を行っていない・期限切れ
    FailedClearDungeon = 20030001, ///< ダンジョンクリア処理に失敗
    FailedDungeonAlreadyCleared = 20030002, ///< すでにダンジョンクリア済み
    CompositeFailed = 20040001, ///< 合成失敗
    EvolutionFailed = 20050001, ///< 進化失敗
    SellFailed = 20060001, ///< ユニット売却失敗
    GachaFailed = 20070001, ///< ガチャ引き失敗
    GachaPointFailed = 20070002, ///< ガチャポイント使用失敗
    GachaStoneFailed = 20070003, ///< メガストーン使用失敗
    GachaMonsterBoxFull = 20070004, ///< モンスターBOX上限エラー
    GachaNotAvailable = 20070005, ///< ガチャが利用不可
    GachaNotFound = 20070006, ///< ガチャIDが見つからない場合
    GachaInconsistence = 20070007, ///< ガチャの実行結果に齟齬が発生した場合
    NameChangeFailed = 20080001, ///< トレーナー名変更失敗
    GuildCreateFailed = 20090001, ///< ギルド作成失敗
    GuildNotFound = 20090002, ///< ギルド未検出
    GuildMemberFull = 20090003, ///< ギルド人数の上限に達しているため
    GuildJoinCancelFailed = 20090004, ///< ギルド参加取り消し失敗
    GuildAcceptFailed = 20090005, ///< ギルド参加承認失敗
    GuildNameChangeFailed = 20090006, ///< ギルド名変更失敗
    GuildAcceptListFailed = 20090007, ///< ギルド参加承認者一覧取得失敗
    GuildChangeMasterFailed = 20090008, ///< ギルドマスター権譲渡失敗
    GuildMasterKickFailed = 20090009, ///< ギルドマスターキック失敗
    GuildMasterInviteListFailed = 20090010, ///< ギルド招待者一覧取得失敗
    GuildAlreadyJoined = 20090011, ///< すでにギルド加入している
    GuildMasterInviteFailed = 20090012, ///< ギルドマスター招待失敗
    GuildUserAlreadyRequested = 20090013, ///< すでにギルド参加申請済みの場合
    GuildUserAlreadyRecruited = 20090014, ///< すでに他ユーザからギルド参加申請されている場合
    GuildMasterRecruitListFailed = 20090015, ///< ギルド参加申請者一覧取得失敗
    GuildUserInviteListFailed = 20090016, ///< ギルド招待一覧取得失敗
    GuildMasterInviteCancelFailed = 20090017, ///< ギルドマスターギルド招待取り消し失敗
    GuildMasterDissolveFailed = 20090018, ///< ギルド解散失敗
    GuildUserLeaveFailed = 20090019, ///< ギルド脱退失敗
    GuildNurturePointFailed = 20090020, ///< ギルドハート送信失敗
    GuildNurtureFailed = 20090021, ///< ギルドハート受取失敗
    GuildRankingFailed = 20090022, ///< ギルドランキング取得失敗
    GuildMasterAcceptFailed = 20090023, ///< ギルドマスターギルド加入承認失敗
    GuildAutoRequestFailed = 20090024, ///< ギルド申請失敗
    GuildRewardNotFound = 20090025, ///< ギルド報酬未入手
    GuildHasGone = 20090026, ///< ギルドは解散しました
    BattleOutOfPeriod = 20100001, ///< バトル期間外エラー
    BattleInCombat = 20100002, ///< バトル戦闘中エラー
    BattleLackOfVsTicket = 20100003, ///< バトルチケット不足エラー
    BattleCantStart = 20100004,///< バトル開始処理に失敗
    BattleCantClear = 20100005,///< バトルクリア処理に失敗
    BattleRewardNotFound = 20100006,///< バトル終了報酬記録未検出
    BattleCantContinue = 20200001,///< ダリ金による継続利用はできない
    RecoverStaminaLackOfMstone = 20300001, ///< 無料ハートの不足エラー
    RecoverStaminaFull = 20300002, ///< スタミナ回復済みエラー
    RecoverStaminaLackOfDrug = 20300003, ///< スタミナ回復料金不足エラー
    ExtendBoxLackOfMstone = 20400001, ///< BOX拡張料金不足エラー
    ExtendBoxLimit = 20400002, ///< BOX拡張上限エラー
    DungeonEscapeFailure = 20500001, ///< ダンジョンからのにげる処理に失敗
    PurchaseAlreadyDone = 20600001, ///< 課金が二重登録
    PurchaseInvalidReceipt = 20600002, ///< 無効なレシート
    MailBonusNoInformation = 20900001, ///< メールボーナスが見つからないエラー
    MailBonusAlreadyReceived = 20900002, ///< メールボーナスが既に受け取られているエラー
    MailBonusAlreadyExpired = 20900003, ///< メールボーナスが既に期限切れのエラー
    ExploreFailed = 21000001, ///< エクスプロア処理に失敗
    ExploreDataNotFound = 21000002, ///< エクスプロアデータが見つからないエラー
    ExploreAlreadyDone = 21000003, ///< エクスプロアが終了済みのエラー
    ExploreNowProcessing = 21000004, ///< エクスプロア未開始のエラー
    ExploreAcquireFailed = 21000005, ///< エクスプロアReward取得処理未完了
    MdCodeAlreadyIssued = 22000001, //引継ぎコードがすでに発行されているエラー
    MdCodeAlreadyUsed   = 22000002, //引継ぎコードがすでに使用されているエラー
    MdCodeNotFound      = 22000003, //引継ぎコードが見つからないエラー
    MdCodeExpired       = 22000004, //引継ぎコードがすでに利用されているエラー
    MdCodeHashExpired   = 22000005, //変更が行われていまはデータの引継ぎを行えないエラー
    StaminaDrugLimitOver = 23000001, //スタミナ回復薬の上限に達している
    ReviewBonusAlreadyReceived = 24000001, //レビュー報酬を既に受け取っているエラー
    SlateRewardAlreadyReceived = 25000001, ///< 既に受け取り済みのキャンペーンスタンプ報酬
    SlateLackError = 25000002, ///< キャンペーンスタンプ不足
    DBSelectErr = 30000001, // DB検索エラー
    DBInsertErr = 30000002, // DB登録エラー
    DBDeleteErr = 30000003, // DB削除エラー
    DBUpdateErr = 30000004, // DB更新エラー
    FailedUnitLv = 40000001, ///< リーダーユニットのレベルが条件に満たない場合
    /// <summary>
    /// Negative codes are raised on the client and can never collide with a server code.
    /// </summary>
    csumErr            = -10000000,	// ファイル不正
    EmptyNameErr       = -10000001,	// Name未入力
    AssetBundleNull    = -10000002,    // AssetBundleが見つからない
    SaveFileDamaged    = -10000003,    // セーブファイルが壊れている

    // 指定なし
    Doing = 99999999,
};

/// <summary>
/// frined apply error code.
/// </summary>
public enum eFriendApplyErrorCode
{
	/// <summary>
	/// These codes overlap WWW_ERROR_CODE values, so they are only meaningful for friend requests.
	/// </summary>
	AlreadyFriend = 20010001, //"既にフレンドなら申請できない
	SelectMe = 20010002, //"自分では無理
	MessageType = 20020001, //"リクエストタイプ(0:承認, 1:却下)が不正
	NotFound = 20020002, //"リクエストが見つからない
	Failed = 20020003, //"リクエスト処理に失敗
}


/// <summary>
/// Wwwmanager delegate.
/// </summary>
public interface WWWManagerDelegate
{
	/// <summary>
	/// errorCode is only meaningful when rCode shows the server answered.
	/// </summary>
	void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode);
}
