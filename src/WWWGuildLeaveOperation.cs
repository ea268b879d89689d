/// <summary>
/// Guild leave operation.
/// </summary>
public class WWWGuildLeaveOperation : WWWOperation {
	public WWWModel jsonData;
	private long guildId;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		UnityEngine.WWWForm form = GetFormWithCUS();
		// The guild id stays 0 unless SetParams runs before Routine.
		form.AddField("gid", guildId.ToString());
		StartRequest("leaveGuild", form);
	}
	
	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		jsonData = JSONSerializer.Deserialize<WWWModel>(json);
		return jsonData.code;
	}
	
	/// <summary>
	/// Gets the vals.
	/// </summary>
	/// <returns>The vals.</returns>
	public override object GetVals() {
		// Leaving yields nothing beyond the code, so null is always returned.
		return null;
	}

	/// <summary>
	/// Sets the parameters.
	/// </summary>
	/// <param name="_guildId">_guild identifier.</param>
	public void SetParams(long _guildId) {
		guildId = _guildId;
	}
}
