/// <summary>
/// Guild get user invitations operation.
/// </summary>
public class WWWGuildGetRecruitsOperation : WWWOperation {
	public WWWGuildGetRecruitsResultModel jsonData;
	/// <summary>
	/// Stays 0 until SetParams is called, and 0 is sent as is.
	/// </summary>
	private long guildId;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		System.Text.StringBuilder builder = new System.Text.StringBuilder(GetCUS());
		builder.Append("/");
		builder.Append(guildId);
		// The endpoint name differs from the class name; the path is CUS/guildId, for example
		// CUS/42 for guild 42.
		StartRequest("getUserInvitations", builder.ToString());
	}

	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		// vals is not defaulted here, so an absent list reaches callers as null.
		jsonData = JSONSerializer.Deserialize<WWWGuildGetRecruitsResultModel>(json);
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
	/// <param name="_guildId">_guild identifier.</param>
	public void SetParams(long _guildId) {
		guildId = _guildId;
	}
}
