/// <summary>
/// Guild invite member operation.
/// </summary>
public class WWWGuildInviteMemberOperation : WWWOperation {
	public WWWResultModel jsonData;
	private long guildId;
	private long userId;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		UnityEngine.WWWForm form = GetFormWithCUS();
		// The ids are sent as decimal strings, gid first and then the invited user as iuid; both
		// stay 0 unless SetParams is called first.
		form.AddField("gid", guildId.ToString());
		form.AddField("iuid", userId.ToString());
		StartRequest("inviteGuildMember", form);
	}
	
	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		jsonData = JSONSerializer.Deserialize<WWWResultModel>(json);
		return jsonData.code;
	}
	
	/// <summary>
	/// Gets the vals.
	/// </summary>
	/// <returns>The vals.</returns>
	public override object GetVals() {
		// Only the result code matters, so GetVals always returns null here.
		return null;
	}

	/// <summary>
	/// Sets the parameters.
	/// </summary>
	/// <param name="_guildId">_guild identifier.</param>
	/// <param name="_userId">_user identifier.</param>
	public void SetParams(long _guildId, long _userId) {
		guildId = _guildId;
		userId = _userId;
	}
}
