/// <summary>
/// Guild get members operation.
/// </summary>
public class WWWGuildGetMembersOperation : WWWOperation {
	public WWWGuildGetMembersResultModel jsonData;
	private GuildGetMembersRequestParams parameters;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		// The member query travels in the URL path as whatever parameters.ToString() produces;
		// SetParams must run before Routine, or parameters is null and this line throws.
		StartRequest("getGuildMembers", GetCUS() + "/" + parameters.ToString());
	}

	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		// Unlike the invitation list, a missing vals is left null here, so callers must check it.
		jsonData = JSONSerializer.Deserialize<WWWGuildGetMembersResultModel>(json);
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
	public void SetParams(GuildGetMembersRequestParams _parameters) {
		parameters = _parameters;
	}
}
