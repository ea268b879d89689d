/*
 * Base MonoBehaviour that runs one HTTP or AssetBundle request. A StartRequest overload builds the
 * URL and optional form, then StartConnection resets state and starts Connection, which races
 * ConnectionRoutine against ConnectionTimeout until one of them sets isFinished. Connection turns
 * that outcome into rCode, and FinishConnection dispatches on rCode to a success, cancel, failure
 * or timeout action. Transport failures are retried after one second, and each final path reports
 * to target and then to finished before the WWW is disposed. Subclasses supply Routine and Decode,
 * which maps response text to an error code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public abstract class WWWOperation : MonoBehaviour
{
	#region
	private static readonly string TAG = "WWWOperation";
	public delegate void FinishAction();

	public delegate void Finished(WWW_RESULT res, WWW_ERROR_CODE errorCode);

	/// <summary>
	/// /http::SPICE
	/// </summary>
	private static readonly uint DF_HTTP_SPICE = 0x1028;

	/// <summary>
	/// /http::KA
	/// </summary>
	private static readonly uint DF_HTTP_KA = 0x10;

	/// <summary>
	/// /http::KB
	/// </summary>
	private static readonly uint DF_HTTP_KB = 2 * 512 + 6;

	#endregion

	#region fields
	/** モデル */
	protected WWWModel model = null;

	private int id;
	protected WWW www;
	private WWWForm form;
	private int version; //Cache-Control用
	private bool isAssetBundle;

	public WWWOperationDelegate target;

	//	通信終了
	private bool isFinished = false;
	/// <summary>
	/// Set only after Connection has converted the ended transfer into rCode; StartConnection waits
	/// on this, not on isFinished.
	/// </summary>
	private bool isFinishConnection = false;
	private WWW_ERROR_CODE errorCode;
	public Finished finished;
	private WWW_RESULT rCode;

	private float timeout = WWWManager.TIMEOUT;
	private string url = string.Empty;

	/// <summary>
	/// /リトライ回数
	/// </summary>
	private int retryCnt;

	#endregion

	#region property
	public int Id
	{
		get
		{
			return this.id;
		}
		set
		{
			this.id = value;
		}
	}

	public WWW_ERROR_CODE ErrorCode
	{
		get
		{
			return this.errorCode;
		}
	}

	public float Timeout
	{
		set
		{
			this.timeout = value;
		}
	}

	public string Url
	{
		get
		{
			return this.url;
		}
		set
		{
			// Callers pass unescaped text, and the getter returns the escaped form.
			this.url = Uri.EscapeUriString(value);
		}
	}
	#endregion

	#region helper
	/// <summary>
	/// No separators are added except after the project name and around "api", so the other pieces
	/// must carry their own slashes.
	/// </summary>
	private String GetPath(string apiName)
	{
		StringBuilder builder = new StringBuilder();
		builder.Append(WWWManager.Instance.Domain);
		builder.Append(GameUtility.ProjectName + "/");
		builder.Append(GameUtility.PlatformDir);
		builder.Append(WWWManager.Instance.ApiVersion);
		builder.Append("/api/");
		builder.Append(apiName);
		return builder.ToString();
	}

	protected string GetCUS()
	{
		StringBuilder builder = new StringBuilder();
		builder.Append(BuildManager.Instance.ClientVersion);
		builder.Append("/");
		builder.Append(WWWManager.Instance.Uid);
		builder.Append("/");
		builder.Append(WWWManager.Instance.Sid);
		return builder.ToString();
	}

	protected WWWForm GetFormWithCUS()
	{
		WWWForm form = new WWWForm();
		form.AddField("cv", BuildManager.Instance.ClientVersion);
		form.AddField("uid", WWWManager.Instance.Uid);
		form.AddField("sid", WWWManager.Instance.Sid);

		return form;
	}

	public static string Csum(string json)
	{
		//	jsonデータのバイナリで扱う
		System.Text.Encoding enc = System.Text.Encoding.GetEncoding("utf-8");

		return Csum(enc.GetBytes(json));
	}

	/// <summary>
	/// Sums the bytes into a 32-bit value that wraps on overflow, mixes in the constants and the
	/// low byte of a random key1, and keeps 16 bits. As eight hex digits the result reads: digit 0
	/// is key1 bits 0-3, digits 1-4 are the sum, digit 5 is 0, digit 6 is key1 bits 4-7, and digit
	/// 7 is key2 bits 0-3. The same input therefore gives different strings on each call.
	/// </summary>
	private static string Csum(byte[] data)
	{
		UInt32 cSum;
		UInt32 n1;

		//	検査値生成ルーチン
		UInt32 sum = 0;
		for (int i = 0; i < data.Length; i++) {
			sum += (UInt32)data[i];
		}

		//	Step.1 Xor
		sum ^= DF_HTTP_SPICE;

		UInt32 key1 = (UInt32)UnityEngine.Random.Range(0, 65536);
		UInt32 key2 = (UInt32)UnityEngine.Random.Range(0, 65536);
		n1 = (key1 & 0x0F) << 28;
		n1 |= key2 & 0x0F;

		//	Step.2 Add
		sum += (key1 & 0xFF) * DF_HTTP_KA + DF_HTTP_KB;
		sum = sum & 0xFFFF;

		n1 |= key1 & 0xF0;
		n1 |= sum << 12;

		cSum = n1;

		return cSum.ToString("X8");
	}

	/// <summary>
	/// /JSONのデータのチェックサム比較
	/// </summary>
	/// <param name="data"></param>
	/// <param name="csum"></param>
	private bool ChkSum(string data, string csum)
	{
		// The indexing below expects at least seven characters in csum.
		if (string.IsNullOrEmpty(csum)) {
			return false;
		}

		//	チェックサム作成
		UInt32 sum = 0;

		//	x = (CSUM(7) << 4 | CSUM(1)) & 0xFF;
		System.Text.Encoding enc = System.Text.Encoding.GetEncoding("utf-8");

		// Rebuilds key1 & 0xFF from the layout Csum writes, e.g. csum "3ABCD0A7" gives "A3", so x
		// is 0xA3.
		String c = csum[6].ToString() + csum[0].ToString();
		int x = System.Convert.ToInt32(c, 16);

		byte[] data1 = enc.GetBytes(data);
		for (int i = 0; i < data1.Length; i++) {
			// A leading newline byte is left out of the sum, although Csum does not skip it.
			if ((i == 0) && data1[i] == 0x0A) {
				continue;
			}

			sum += data1[i];
		}

		//	Step.1 xor
		sum ^= DF_HTTP_SPICE;

		//	Step.2 KEY
		sum = sum + (UInt32)(x) * DF_HTTP_KA + DF_HTTP_KB;
		sum &= 0xFFFF;

		//	Step.3 SHIFT
		int check = System.Convert.ToInt32(csum.Substring(1, 4), 16);

		if (check != sum) {
			return false;
		}

		return true;
	}
	#endregion

	#region sys
	void OnDestroy()
	{
		// Callbacks are cleared first, so nothing reports after the object is destroyed.
		this.target = null;
		this.finished = null;
		this.StopAllCoroutines();
		if (this.www != null) {
			this.www.Dispose();
			this.www = null;
		}
	}
	#endregion

	public abstract void Routine();

	protected abstract WWW_ERROR_CODE Decode(string json);

	/// <summary>
	/// /通信開始
	/// </summary>
	public void StartRequest(string api, string data)
	{
		string csum = WWWOperation.Csum(data);
		// The data goes raw into the URL path after its Csum, and the Url setter escapes it.
		this.Url = this.GetPath(api) + "/" + csum + "/" + data;

		//	リトライ回数を初期化
		this.retryCnt = 0;

		this.StartCoroutine("StartConnection", (int)0);
	}

	public void StartRequest(string url)
	{
		GameUtility.Assert(false, this.GetType().Name, "Dont Use StartRequest");
		this.Url = url;

		//	リトライ回数を初期化
		this.retryCnt = 0;

		this.StartCoroutine("StartConnection", (int)0);
	}

	public void StartRequest(string api, WWWForm form)
	{
		// Csum covers the URL-decoded form body before the csum field is added, so it spans only
		// the fields already present.
		string jsonData = WWW.UnEscapeURL(System.Text.Encoding.UTF8.GetString(form.data));

		//	csum生成
		string csum = WWWOperation.Csum(jsonData);

		form.AddField("csum", csum);
		this.Url = this.GetPath(api);
		this.form = form;

		//	リトライ回数を初期化
		this.retryCnt = 0;

		this.StartCoroutine("StartConnection", (int)0);
	}

	// AssetBundleをロード(URLで指定したAssetBundleのversionが異なる場合はダウンロード)
	public void StartRequest(string url, int version)
	{
		this.Url = url;
		// A version of 0 makes Connection fetch directly, and any other value goes through the
		// versioned cache.
		this.version = version;
		this.isAssetBundle = true;

		//	リトライ回数を初期化
		this.retryCnt = 0;

		StartCoroutine("StartConnection", (int)0);
	}

	public virtual object GetVals()
	{
		return null;
	}

	/// <summary>
	/// /通信初期化
	/// </summary>
	private void Initialize()
	{
		// Disposing the previous WWW lets a retry start from a fresh request.
		if (this.www != null) {
			this.www.Dispose();
			this.www = null;
		}
		this.isFinished = false;
		this.isFinishConnection = false;
		this.errorCode = WWW_ERROR_CODE.Normal;
		this.rCode = WWW_RESULT.Success;
	}

	private IEnumerator StartConnection(float delayTime)
	{
		// delayTime is 0 on a first attempt and 1 second on a retry started by FailedAction.
		yield return new WaitForSeconds(delayTime);

		this.Initialize();
		StartCoroutine("Connection");

		while (this.isFinishConnection == false) {
			yield return new WaitForEndOfFrame();
		}

		this.FinishConnection();
	}

	/// <summary>
	/// /通信終了の処理
	/// </summary>
	private void FinishConnection()
	{
		/*
		 * this.SuccessAction		: 成功
		 * this.CancelAction		: キャンセル
		 * this.FailedAction		: 通信失敗
		 * this.TimeoutAction		: タイムアウト
		 */
		FinishAction[] action = new FinishAction[] {
			new FinishAction(this.SuccessAction),
			new FinishAction(this.CancelAction),
			new FinishAction(this.FailedAction),
			new FinishAction(this.TimeoutAction)
		};

		// The array is indexed by rCode's numeric value, so its order must match WWW_RESULT:
		// Success, Cancel, Failed, Timeout.
		FinishAction finish = action[(int)this.rCode];
		if (finish != null) {
			finish();
		}
	}

	/// <summary>
	/// Each final path ends here: finished gets the result and the error code, and then the WWW is
	/// released.
	/// </summary>
	private void FinishOperation()
	{
		if (this.finished != null) {
			this.finished(this.rCode, this.errorCode);
		}
		if (this.www != null) {
			this.www.Dispose();
			this.www = null;
		}
	}

	private void SuccessAction()
	{
		// AssetBundle downloads skip Decode; any other response succeeds only when Decode returns
		// Normal.
		if (!this.isAssetBundle) {
			this.errorCode = this.Decode(www.text);

			if (errorCode != WWW_ERROR_CODE.Normal) {
				// rCode is still Success here, so FailedAction does not retry and turns the result
				// into Failed.
				this.FailedAction();
				return;
			}
		}

		if (this.target != null) {
			this.target.WWWSuccess(this);
		}
		this.FinishOperation();
	}

	private void CancelAction()
	{
		if (this.target != null) {
			this.target.WWWCancel(this);
		}
		this.FinishOperation();
	}

	private void TimeoutAction()
	{
		// A timeout is reported through WWWFailed and is never retried.
		if (this.target != null) {
			this.target.WWWFailed(this);
		}
		this.FinishOperation();
	}

	private void FailedAction()
	{
		if (this.rCode == WWW_RESULT.Failed) {
			// Only transport failures retry: with RETRY_COUNT 3, retryCnt values 0 and 1 pass the
			// test, giving three attempts in all.
			if (this.retryCnt < (WWWManager.RETRY_COUNT - 1)) {
				this.retryCnt++;
				this.StartCoroutine("StartConnection", (float)1.0);
				return;
			}
		}

		if (this.target != null) {
			this.target.WWWFailed(this);
		}
		// Makes decode failures reach finished as Failed too.
		this.rCode = WWW_RESULT.Failed;
		this.FinishOperation();
	}

	public void CancelRequest()
	{
		// Stops every coroutine by name so no late result overwrites Cancel, then dispatches
		// straight to CancelAction.
		this.StopCoroutine("ConnectionRoutine");
		this.StopCoroutine("ConnectionTimeout");
		this.StopCoroutine("Connection");
		this.StopCoroutine("StartConnection");

		this.rCode = WWW_RESULT.Cancel;
		this.FinishConnection();
	}

	private IEnumerator Connection()
	{
		if (this.isAssetBundle) {
			if (version == 0)
				this.www = new WWW(this.Url);
			else {
				www = WWW.LoadFromCacheOrDownload(url, version);
			}
		} else {
			if (this.form == null) {
				this.www = new WWW(this.Url);
			} else {
				this.www = new WWW(this.Url, this.form);
			}
		}

		StartCoroutine("ConnectionRoutine");

		// The timeout is read when each attempt starts, so a change to Timeout applies from the
		// next attempt.
		float _timeout = this.timeout;
		StartCoroutine("ConnectionTimeout", _timeout);

		while (this.isFinished == false) {
			yield return new WaitForEndOfFrame();
		}

		// タイムアウト
		StopCoroutine("ConnectionRoutine");
		StopCoroutine("ConnectionTimeout");
		// 通信失敗
		if (this.rCode == WWW_RESULT.Success) {
			if (!string.IsNullOrEmpty(www.error)) {
				this.rCode = WWW_RESULT.Failed;
			}
		}

		isFinishConnection = true;
	}

	private IEnumerator ConnectionRoutine()
	{
		// Yielding the WWW resumes once it is done, and the loop also ends if www has been
		// disposed.
		yield return this.www;

		while ((this.www != null) && (this.www.isDone == false)) {
			yield return null;
		}

		this.isFinished = true;
	}

	private IEnumerator ConnectionTimeout(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);

		// Acts only if the download has not finished first, and it stops ConnectionRoutine so the
		// two cannot both finish.
		if (this.isFinished == false) {
			StopCoroutine("ConnectionRoutine");
			this.isFinished = true;
			this.rCode = WWW_RESULT.Timeout;
		}
	}
}
