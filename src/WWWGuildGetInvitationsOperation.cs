/// <summary>
/// Guild get invitations operation.
/// </summary>
public class WWWGuildGetInvitationsOperation : WWWOperation {
	/// <summary>
	/// jsonData stays null until Decode runs, so GetVals must not be called before a reply has been
	/// decoded.
	/// </summary>
	public WWWGuildGetInvitationsResultModel jsonData;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		UnityEngine.WWWForm form = GetFormWithCUS();
		StartRequest("getGuildInvitations", form);
	}

	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		jsonData = JSONSerializer.Deserialize<WWWGuildGetInvitationsResultModel>(json);
		// A reply without vals is replaced by an empty guild list, so callers can iterate guilds
		// without a null check.
		if(jsonData.vals == null) {
			jsonData.vals = new GuildGetInvitationsResultModel();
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
}
