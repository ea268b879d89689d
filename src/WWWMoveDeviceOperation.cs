/// <summary>
/// Move device operation.
/// </summary>
public class WWWMoveDeviceOperation : WWWSessionOperation {
	/// <summary>
	/// Parameters used for Move.
	/// </summary>
	private MoveDeviceRequestParams parameters;

	/// <summary>
	/// 引数付き返却されるjson
	/// </summary>
	public WWWMoveDeviceResultModel jsonData;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		int otype = GetOtype();
		string os_name = UnityEngine.SystemInfo.deviceModel;
		string os_version = UnityEngine.SystemInfo.operatingSystem;
		// The device id is trimmed so that stray whitespace does not yield a different id.
		string uuid = GetUUID().Trim();
		
		// A plain form is used instead of GetFormWithCUS, because this request identifies the user
		// through uid, mCode and hash.
		UnityEngine.WWWForm form = new UnityEngine.WWWForm();
	
		form.AddField("cv", BuildManager.Instance.ClientVersion);
		// SetParams must have been called, or parameters is null here.
		form.AddField("uid", parameters.userId);
		form.AddField("mCode", parameters.mCode);
		form.AddField("hash", parameters.hash);	
		form.AddField("otype", otype);
		form.AddField("osv", os_version);
		form.AddField("osn", os_name);
		form.AddField("duid", uuid);
		
		StartRequest("moveDevice", form);
	}

	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		jsonData = JSONSerializer.Deserialize<WWWMoveDeviceResultModel>(json);
		return jsonData.code;
	}
	
	/// <summary>
	/// Gets the vals.
	/// </summary>
	/// <returns>The vals.</returns>
	public override object GetVals() {
		return jsonData.vals;
	}

	/// <summary>
	/// Sets the parameters.
	/// </summary>
	/// <param name="_parameters">_parameters.</param>
	public void SetParams(MoveDeviceRequestParams _parameters) {
		parameters = _parameters;
	}
}
