/// <summary>
/// Guild request operation.
/// </summary>
public class WWWGuildRequestOperation : WWWOperation {
	public WWWGuildRequestResultModel jsonData;
	private GuildRequestRequestParams parameters;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		UnityEngine.WWWForm form = GetFormWithCUS();
		// Only gid is sent; any other fields of parameters are ignored by this request.
		form.AddField("gid", parameters.gid.ToString());
		StartRequest("requestGuild", form);
	}

	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		jsonData = JSONSerializer.Deserialize<WWWGuildRequestResultModel>(json);
		// vals may be null when the reply omits it.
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
	/// <param name="parameters_">Parameters.</param>
	public void SetParams(GuildRequestRequestParams parameters_) {
		parameters = parameters_;
	}
}
