/// <summary>
/// Guild get requests operation.
/// </summary>
public class WWWGuildGetRequestsOperation : WWWOperation {
	public WWWGuildGetRequestsResultModel jsonData;
	private GuildGetRequestsRequestParams parameters;

	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		System.Text.StringBuilder builder = new System.Text.StringBuilder(GetCUS());
		builder.Append("/");
		// Only gid goes into the path; any other fields of parameters are not sent.
		builder.Append(parameters.gid);
		StartRequest("getGuildRequests", builder.ToString());
	}
	
	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		jsonData = JSONSerializer.Deserialize<WWWGuildGetRequestsResultModel>(json);
		// Both levels are defaulted separately, since a reply may carry vals but omit users.
		if(jsonData.vals == null) {
			jsonData.vals = new GuildGetRequestsResultModel();
		}
		if(jsonData.vals.users == null) {
			jsonData.vals.users = new GuildRequestMemberModel[0];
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
	/// <param name="_parameters">_parameters.</param>
	public void SetParams(GuildGetRequestsRequestParams _parameters) {
		parameters = _parameters;
	}
}
