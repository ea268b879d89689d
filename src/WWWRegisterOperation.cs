/// <summary>
/// Register operation.
/// </summary>
public class WWWRegisterOperation : WWWSessionOperation {
	
	/// <summary>
	/// jsonデータ
	/// </summary>
	public WWWModel jsonData;
	
	/// <summary>
	/// ユーザ新規作成処理
	/// </summary>
	public override void Routine() {
			
		int otype = GetOtype();
		string os_name = UnityEngine.SystemInfo.deviceModel;
		string os_version = UnityEngine.SystemInfo.operatingSystem;
		// The device id is trimmed so that whitespace does not change it.
		string uuid = GetUUID().Trim();
		
		// A plain form is used instead of GetFormWithCUS, since the new user sends device fields
		// only.
		UnityEngine.WWWForm form = new UnityEngine.WWWForm();
	
		form.AddField("otype", otype);
		form.AddField("osv", os_version);
		form.AddField("osn", os_name);
		form.AddField("duid", uuid);
		form.AddField("cv", BuildManager.Instance.ClientVersion);

		// リクエスト送信
		StartRequest("register", form);
	}

	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		jsonData = JSONSerializer.Deserialize<WWWModel>(json);
		return jsonData.code;
	}
}
