/// <summary>
/// Guild search operation.
/// </summary>
public class WWWGuildSearchOperation : WWWOperation {
	public WWWGuildSearchResultModel jsonData;
	private GuildSearchRequestParams parameters;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		UnityEngine.WWWForm form = GetFormWithCUS();
		form.AddField("type", parameters.type);
		// Type 3 sends no prm at all; every other type must carry a usable prm.
		if(parameters.type != 3) {
			form.AddField("prm", parameters.prm);
		}
		StartRequest("searchGuild", form);
	}

	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		jsonData = JSONSerializer.Deserialize<WWWGuildSearchResultModel>(json);
		// An empty result is replaced by a zero-length guild array so list code need not test for
		// null.
		if(jsonData.vals == null) {
			jsonData.vals = new GuildSearchResultModel();
			jsonData.vals.guilds = new GuildListModel[0];
		}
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
	public void SetParams(GuildSearchRequestParams parameters_) {
		parameters = parameters_;
	}
}
