/*
 * Runs queued network operations one at a time, builds request URLs from the chosen server
 * environment and the current login session, and keeps an offset to the server's clock. Callers
 * register operations with SetOperation while idle, then StartOperations runs the queue. Each
 * operation reports back through FinishOperation, which starts the next one, or on failure moves
 * the current and remaining operations into a retry pool that Retry restores after a wait. A
 * session-timeout failure instead starts a login operation, whose success in WWWSuccess replaces
 * the stored login model and resyncs the clock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class WWWManager : MonoBehaviour, WWWOperationDelegate
{
	#region const
	private readonly string TAG = "WWWManager";
	public static readonly float TIMEOUT = 30.0f;
	public static readonly int RETRY_COUNT; /**< RETRY_COUNT=1で1回試行(ー＞リトライ回数は0) */
	/// <summary>
	/// Seconds Retry enforces between the last failure or retry and the next attempt.
	/// </summary>
	private readonly int RETRY_WAIT_TIME = 15;
	#endregion

	/// <summary>
	/// The numeric values index Domains, AssetDomains and bannerURLs4Android, so those arrays must
	/// be ordered to match.
	/// </summary>
	public enum ServerEnvironment
	{
		Distribution = 0,
		Dev1 = 1,
		Dev2 = 2,
		Staging1 = 3,
		Staging2 = 4,
	}

	#region enums

	#endregion

	#region serialize_fields
	/// <summary>
	/// Indexed by (int)environment, so it needs an entry for every environment that may be
	/// selected.
	/// </summary>
	public string[] Domains;
	/// <summary> 環境別アセット直下ディレクトリ </summary>
	public string[] AssetDomains;
	public string[] bannerURLs4iOS;
	public string[] bannerURLs4Android;
	#endregion

	#region fields
	private LoginModel login;

	public GameObject pool;

	private WWWManagerDelegate target;
	private WWWOperation op;

	private bool isLoading;

	private bool isCanceling;

	private static WWWManager instance;

	public ServerEnvironment environment = ServerEnvironment.Dev1;
	public string DebugUUID = string.Empty;

	/// <summary>
	/// Set on each failure and each Retry, and used as the base for the retry wait.
	/// </summary>
	private DateTime retryTime = DateTime.Now;
	/// <summary>
	/// Zero until a login succeeds, so Now equals the device clock before that.
	/// </summary>
	private TimeSpan serverTimeDiff = new TimeSpan(0L);

	/// <summary>
	/// Pending queue, consumed from the front by StartQue.
	/// </summary>
	private List<WWWOperation> opList = new List<WWWOperation>();
	/// <summary>
	/// Holds failed operations until Retry moves them back or StartOperations destroys them.
	/// </summary>
	private List<WWWOperation> opPool = new List<WWWOperation>();
	#endregion

	#region properties
	public string ApiVersion
	{
		get
		{
			if (Instance.environment == ServerEnvironment.Distribution) {
				return Application.platform == RuntimePlatform.IPhonePlayer ? BuildManager.Instance.distIosApiVersion : BuildManager.Instance.distAndApiVersion;
			} else {
				return BuildManager.Instance.devApiVersion;
			}
		}
	}

	public string Domain
	{
		get
		{
			return this.Domains[(int)this.environment];
		}
	}

	public string AssetDomain
	{
		get
		{
			// With Distribution selected and a login flagged stg2, asset URLs switch to the
			// Staging2 entry.
			if ((this.environment == ServerEnvironment.Distribution) && this.Stg2) {
				return this.AssetDomains[(int)ServerEnvironment.Staging2];
			}

			return this.AssetDomains[(int)this.environment];
		}
	}

	public string BannerURL
	{
		get
		{
			// Appends seconds since startup, so the returned string changes from call to call.
			return this.bannerURLs4Android[(int)this.environment] + "?time=" + Time.time;
		}
	}
	#endregion

	#region url_properties
	public string URL_STONE_HIS
	{
		get
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(this.Domain);
			builder.Append(GameUtility.ProjectName + "/");
			builder.Append(GameUtility.PlatformDir);
			builder.Append(this.ApiVersion);
			builder.Append("/api/getUserStoneHis/");
			// The checksum covers "clientVersion/uid/sid", and the same three values follow it in
			// the path; before login they are 0 and an empty string.
			builder.Append(WWWOperation.Csum("" + BuildManager.Instance.ClientVersion + "/" + this.Uid + "/" + this.Sid));
			builder.Append("/");
			builder.Append(BuildManager.Instance.ClientVersion);
			builder.Append("/");
			builder.Append(this.Uid);
			builder.Append("/");
			builder.Append(this.Sid);
			return builder.ToString();
		}
	}

	public string URL_CREDIT
	{
		get
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(this.Domain);
			builder.Append(GameUtility.ProjectName + "/");
			builder.Append(GameUtility.PlatformDir);
			builder.Append(this.ApiVersion);
			builder.Append("/api/getCredit/");
			builder.Append(WWWOperation.Csum("" + BuildManager.Instance.ClientVersion + "/" + this.Uid + "/" + this.Sid));
			builder.Append("/");
			builder.Append(BuildManager.Instance.ClientVersion);
			builder.Append("/");
			builder.Append(this.Uid);
			builder.Append("/");
			builder.Append(this.Sid);
			return builder.ToString();
		}
	}

	public string URL_MOVE_DEVICE_GUIDE
	{
		get
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(this.Domain);
			builder.Append(GameUtility.ProjectName + "/");
			builder.Append(GameUtility.PlatformDir);
			builder.Append(this.ApiVersion);
			builder.Append("/api/moveDeviceGuide/");
			builder.Append(WWWOperation.Csum("" + BuildManager.Instance.ClientVersion + "/" + this.Uid + "/" + this.Sid));
			builder.Append("/");
			builder.Append(BuildManager.Instance.ClientVersion);
			builder.Append("/");
			builder.Append(this.Uid);
			builder.Append("/");
			builder.Append(this.Sid);
			return builder.ToString();
		}
	}
	#endregion

	#region property_methods
	public int Uid
	{
		get
		{
			if (this.login == null) {
				return 0;
			}
			return this.login.uid;
		}
	}

	public string Sid
	{
		get
		{
			if (this.login == null) {
				return null;
			}
			return this.login.sid;
		}
	}

	public string LoginTime
	{
		get
		{
			if (this.login == null) {
				return null;
			}
			return this.login.time;
		}
	}

	public bool Stg2
	{
		get
		{
			if (this.login == null) {
				return false;
			}

			return (this.login.stg2 == 1) ? true : false;
		}
	}

	/** サーバーの時間に更新 */
	private void UpdateNow(DateTime serverNow)
	{
		// Example: a server time of 12:00:05 read at local 12:00:00 stores +5 s, so Now then runs
		// 5 seconds ahead of the device.
		this.serverTimeDiff = serverNow.Subtract(DateTime.Now);
	}

	public DateTime Now
	{
		get
		{
			return DateTime.Now + this.serverTimeDiff;
		}
	}

	public int Count
	{
		get
		{
			return this.opList.Count;
		}
	}

	public bool IsLoading
	{
		get
		{
			return this.isLoading;
		}
	}
	#endregion

	#region helper



	/// <summary>
	/// /ダムに配置されているインスタンスを返す
	/// </summary>
	public static WWWManager Instance
	{
		get
		{
			// Looks for a root ManagerCollection, then instantiates the Resources prefab, then
			// creates an empty object, and reuses or adds the component.
			if (instance == null) {
				GameObject obj = GameObject.Find("/ManagerCollection");
				if (obj == null) {
					UnityEngine.Object objTemplate = Resources.Load("ManagerCollection");
					if (objTemplate) {
						obj = Instantiate((UnityEngine.Object)objTemplate) as GameObject;
					}
					if (obj == null) {
						obj = new GameObject("ManagerCollection");
					}
				}
				if (obj != null) {
					if (obj.GetComponent<WWWManager>()) {
						instance = obj.GetComponent<WWWManager>();
					} else {
						instance = obj.AddComponent<WWWManager>();
					}
				}
			}
			return instance;
		}
	}
	#endregion

	#region method
	public void OnApplicationQuit()
	{
		// Clearing the static reference makes the next Instance access look up or create a
		// component again.
		instance = null;
	}

	void OnDestroy()
	{
		this.opList.Clear();
		instance = null;
	}

	void Awake()
	{
	}

	void Start()
	{
	}

	public void StartOperations(WWWManagerDelegate target)
	{
		this.target = target;
		this.isLoading = true;

		//	プールクリア
		foreach (WWWOperation op in this.opPool) {
			// Pooled failed operations are destroyed here, so calling this instead of Retry after
			// a failure discards them.
			Destroy(op.gameObject);
		}
		this.opPool.Clear();

		//	強制リロードチェック
		if (this.CheckReload()) {
			// Takes FinishOperation's failure path, so the queued operations move to the retry
			// pool and the delegate gets Failed with ReloadData.
			this.FinishOperation(WWW_RESULT.Failed, WWW_ERROR_CODE.ReloadData);
			return;
		}

		this.StartQue();
	}

	/// <summary>
	/// /リトライ
	/// </summary>
	/// <param name="target"></param>
	public void Retry(WWWManagerDelegate target)
	{
		this.opList.Clear();
		foreach (WWWOperation op in this.opPool) {
			this.opList.Add(op);
		}
		this.opPool.Clear();

		//	リトライまでの時間間隔を計算
		int diffTime = (int)(DateTime.Now - this.retryTime).TotalSeconds;
		int timer = 0;	// リトライまでの時間 
		if (diffTime < this.RETRY_WAIT_TIME) {
			timer = this.RETRY_WAIT_TIME - diffTime;
		}
		this.retryTime = DateTime.Now;

		StartCoroutine(RetryAfterDelay(target, timer));
	}

	/// <summary>
	/// /リトライ用の時間を確保
	/// </summary>
	/// <returns></returns>
	private IEnumerator RetryAfterDelay(WWWManagerDelegate target, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		this.StartOperations(target);
	}

	/// <summary>
	/// /データのREloadが必要か判定する
	/// </summary>
	/// <returns></returns>
	public bool CheckReload()
	{
		// Returns true only outside the tutorial, in the Menu scene, after NextReloadTime, and
		// when no queued operation is a WWWUserOperation.
		if (GameManager.Instance.IsPlayTutorial)
			return false;

		//	domeシーンの時だけ動作させる
		if (SceneManager.Instance.Scene != SceneName.Menu)
			return false;

		//	ユーザーデータリロードまでの時間超えたか
		if (this.Now > UserManager.Instance.NextReloadTime) {
			foreach (WWWOperation op in this.opList) {
				if (op is WWWUserOperation) {
					return false;
				}
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// /通信開始
	/// </summary>
	private void StartQue()
	{
		// isCanceling is true only inside CancelOperations, so a completion arriving during a
		// cancel does not start the next operation.
		if (this.isCanceling == true) {
			return;
		}

		if (this.opList.Count > 0) {
			//	op列から通信の準備
			this.op = this.opList[0];
			this.opList.RemoveAt(0);
			this.op.Routine();
		}
	}

	/// <summary>
	/// /通信キャンセル
	/// </summary>
	public void CancelOperations()
	{
		try {
			// Target is cleared before Finish, so a cancel calls no Complete callback; the finally
			// block resets isCanceling even if cancelling throws.
			this.isLoading = false;
			this.isCanceling = true;
			this.target = null;
			if (this.op != null) {
				this.op.CancelRequest();
				this.op = null;
			}
			this.RemoveAllOperation();
			this.Finish(WWW_RESULT.Cancel, WWW_ERROR_CODE.Normal);
		} finally {
			this.isCanceling = false;
		}
	}

	/// <summary>
	/// /setから外す
	/// </summary>
	public void Clear()
	{
		// Clear and SetOperation work only while idle, whereas AddOperation works only during a
		// run, appending to the live queue.
		if (this.isLoading) {
			return;
		}

		this.RemoveAllOperation();
	}

	/// <summary>
	/// /通信に登録
	/// </summary>
	/// <param name="op"></param>
	public void SetOperation(WWWOperation op)
	{
		if (this.isLoading) {
			return;
		}

		// Requires pool to be assigned; the operation's completion is routed into FinishOperation.
		op.transform.parent = this.pool.transform;
		op.finished = new WWWOperation.Finished(this.FinishOperation);
		this.opList.Add(op);
	}

	public void AddOperation(WWWOperation op)
	{
		if (this.isLoading == false) {
			return;
		}

		op.transform.parent = this.pool.transform;
		op.finished = new WWWOperation.Finished(this.FinishOperation);
		this.opList.Add(op);
	}

	/// <summary>
	/// /通信オペレーション取得
	/// </summary>
	/// <param name="target"></param>
	/// <returns></returns>
	public static Type GetOperation<Type>(WWWOperationDelegate target) where Type : WWWOperation
	{
		// Creates a new GameObject per call; the operation lives until FinishOperation or
		// RemoveAllOperation destroys it.
		GameObject obj = new GameObject();
		Type op = obj.AddComponent<Type>();
		op.target = target;
		return op;
	}

	#endregion

	#region private_method
	/// <summary>
	/// /通信終了
	/// </summary>
	private void Finish(WWW_RESULT res, WWW_ERROR_CODE errorCode)
	{
		this.isLoading = false;
		if (this.target != null) {
			this.target.Complete(res, errorCode);
		}
	}

	private void FinishOperation(WWW_RESULT res, WWW_ERROR_CODE errorCode)
	{
		if (res == WWW_RESULT.Success) {
			// On success the finished operation is destroyed; if more remain, the next starts,
			// otherwise control falls through to Finish with Success.
			Destroy(this.op.gameObject);
			if (this.opList.Count > 0) {
				this.StartQue();
				return;
			}
		} else {
			if (this.op != null) {
				// The failed operation goes back to the front, so a retry runs it first.
				this.opList.Insert(0, this.op);
			}

			//	セッションタイムアウト
			if (errorCode == WWW_ERROR_CODE.SessionTimeOut) {
				// Relogin uses FinishOperation as its callback, so a successful login is destroyed
				// and the still-queued failed operation resumes without the delegate being told.
				this.StartLogin(null);
				return;
			}

			//	リトライプールに退避
			this.opPool.Clear();
			foreach (WWWOperation op in this.opList) {
				this.opPool.Add(op);
			}
			this.opList.Clear();

			this.op = null;
			this.retryTime = DateTime.Now;
		}

		this.Finish(res, errorCode);
	}

	private void RemoveAllOperation()
	{
		foreach (WWWOperation op in this.opList) {
			if ((op != null) && (op.gameObject != null)) {
				Destroy(op.gameObject);
			}
		}
		this.opList.Clear();

		foreach (WWWOperation op in this.opPool) {
			if ((op != null) && (op.gameObject != null)) {
				Destroy(op.gameObject);
			}
		}
		this.opPool.Clear();

		this.op = null;
	}

	#endregion

	#region operation_method
	/// <summary>
	/// /ログイン
	/// </summary>
	/// <param name="target"></param>
	public void StartLogin(WWWManagerDelegate target)
	{
		// A null target marks an internal relogin, which keeps the current target and skips the
		// double-load guard.
		if (target != null) {
			if (this.isLoading == true) {
				//	読み込み中だったら、二重でロードしない
				return;
			}

			this.target = target;
			this.isLoading = true;
		}

		this.op = WWWManager.GetOperation<WWWLoginOperation>(this);
		this.op.transform.parent = this.pool.transform;
		this.op.finished = new WWWOperation.Finished(this.FinishOperation);
		this.op.Routine();
	}
	#endregion

	#region interface
	public void WWWSuccess(WWWOperation op)
	{
		System.Type t = op.GetType();

		// Only login results are handled here; successes of other operation types are ignored.
		if (t == typeof(WWWLoginOperation)) {
			this.login = (LoginModel)op.GetVals();

			//	チュートリアルクリアしたかどうか
			GameManager.Instance.FinishTutorial(this.login.tutorial);

			//	uidを保存
			SaveManager.Instance.SaveUid(this.login.uid);

			// Resyncs Now to the login response's server time.
			this.UpdateNow(GameUtility.ParseDate(this.login.time));
		}
	}

	public void WWWFailed(WWWOperation op)
	{
	}

	public void WWWCancel(WWWOperation op)
	{
	}
	#endregion
}
