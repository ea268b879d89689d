/// <summary>
/// Guild user operation.
/// </summary>
public class WWWGuildUserOperation : WWWOperation {
	public WWWGuildUserResultModel jsonData;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		// Only CUS is sent; the reply describes the current user's guild.
		StartRequest("getUserGuild", GetCUS());
	}

	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		// vals may come back null, for example when the user has no guild entry.
		jsonData = JSONSerializer.Deserialize<WWWGuildUserResultModel>(json);
		return jsonData.code;
	}
	
	/// <summary>
	/// Gets the vals.
	/// </summary>
	/// <returns>The vals.</returns>
	public override object GetVals() {
		return jsonData.vals;
	}
}
