/// <summary>
/// Set user info operation.
/// </summary>
public class WWWSetUserInfoOperation : WWWSessionOperation {
	
	/// <summary>
	/// json.
	/// </summary>
	public WWWModel jsonData;
	
	/// <summary>
	/// Attr.
	/// </summary>
	/// <remarks> live2d attr.</remarks>
	private GameUtility.Attr attr;
	
	/// <summary>
	/// Build the specified _attr.
	/// </summary>
	/// <param name="_attr">_attr.</param>　<remarks> live2d attr.</remarks>
	public void Build(GameUtility.Attr _attr) {
		// Build must run before Routine, or attr keeps its default value.
		attr = _attr;
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
			
		string uuid = GetUUID();
		// The name is always the default name, never one the player entered.
		string name = StringUtility.DEFAULT_USER_NAME;
		int otype = GetOtype();
					
		// A plain form is used; the user is identified by duid, and this duid is not trimmed.
		UnityEngine.WWWForm form = new UnityEngine.WWWForm();
		form.AddField("duid", uuid);
		form.AddField("name", name);
		form.AddField("attr", (int)attr);
		form.AddField("cv", BuildManager.Instance.ClientVersion);
		form.AddField("otype", otype);
		
		// The tutorial flag is INIT while the tutorial is playing and TYPE_LAST otherwise.
		if(GameManager.Instance.IsPlayTutorial) form.AddField("tutorial", (int)UserTutorialModel.UserTutorialFlag.INIT);
		else form.AddField("tutorial", (int)UserTutorialModel.UserTutorialFlag.TYPE_LAST);
		
		// リクエスト送信
		StartRequest("setUserInfo", form);
	}

	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		jsonData = JSONSerializer.Deserialize<WWWModel>(json);
		return jsonData.code;
	}
}
