/// <summary>
/// Guild search member operation.
/// </summary>
public class WWWGuildSearchMemberOperation : WWWOperation {
	public WWWGuildSearchMemberResultModel jsonData;
	private GuildSearchMemberRequestParams parameters;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		UnityEngine.WWWForm form = GetFormWithCUS();
		form.AddField("gid", parameters.gid.ToString());
		form.AddField("type", parameters.type);
		// prm is added only when type is 1; for any other type the server receives gid and type
		// alone.
		if(parameters.type == 1) {
			form.AddField("prm", parameters.prm.ToString());
		}
		StartRequest("searchInviteMember", form);
	}

	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		jsonData = JSONSerializer.Deserialize<WWWGuildSearchMemberResultModel>(json);
		// A missing vals becomes an empty user list; a present vals with null users is passed
		// through unchanged.
		if(jsonData.vals == null) {
			jsonData.vals = new GuildSearchMemberResultModel();
			jsonData.vals.users = new GuildSimpleMemberListModel[0];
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
	public void SetParams(GuildSearchMemberRequestParams parameters_) {
		parameters = parameters_;
	}
}
