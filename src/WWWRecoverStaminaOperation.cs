/// <summary>
/// Recover stamina operation.
/// </summary>
public class WWWRecoverStaminaOperation : WWWOperation {
	
	/// <summary>
	/// jsonデータ
	/// </summary>
	public WWWResultModel jsonData;
	
	/// <summary>
	/// 回復要求タイプ
	/// </summary>
	private int rType;
	
	/// <summary>
	/// スタミナ回復処理
	/// </summary>
	public override void Routine() {
		
		// 引数追加
		UnityEngine.WWWForm form = GetFormWithCUS();
		// rType stays 0 unless SetParameters is called first.
		form.AddField("rType", rType);
		
		// リクエスト送信
		StartRequest("recoverSta", form);
	}

	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		jsonData = JSONSerializer.Deserialize<WWWResultModel>(json);
		return jsonData.code;
	}
	
	/// <summary>
	/// Gets the vals.
	/// </summary>
	/// <returns>The vals.</returns>
	public override object GetVals() {
		// Only the result code is used, so GetVals always returns null.
		return null;
	}
	
	/// <summary>
	/// setter
	/// </summary>
	public void SetParameters(int _rType) {
		rType = _rType;
	}
}
