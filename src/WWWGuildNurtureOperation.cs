/// <summary>
/// Guild nurture operation.
/// </summary>
public class WWWGuildNurtureOperation : WWWOperation {
	public WWWGuildNurtureResultModel jsonData;
	private GuildNurtureRequestParams parameters;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		UnityEngine.WWWForm form = GetFormWithCUS();
		// gid is sent as a string while type and point go through the int overloads of AddField.
		form.AddField("gid", parameters.gid.ToString());
		form.AddField("type", parameters.type);
		form.AddField("point", parameters.point);
		StartRequest("nurtureGuild", form);
	}

	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		// vals is not defaulted, so a reply without it gives null from GetVals.
		jsonData = JSONSerializer.Deserialize<WWWGuildNurtureResultModel>(json);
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
	public void SetParams(GuildNurtureRequestParams parameters_) {
		parameters = parameters_;
	}
}
