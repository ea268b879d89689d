/// <summary>
/// User operation.
/// </summary>
public class WWWUserOperation : WWWOperation {
	public WWWUserModel jsonData;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		string hash = SaveManager.Instance.LoadContinueHash();
		
		// Sends 1 when a continue hash is saved and 0 when none is.
		int isNever = string.IsNullOrEmpty(hash)?0:1;
		
		System.Text.StringBuilder builder = new System.Text.StringBuilder(GetCUS());
		builder.Append("/");
		builder.Append(isNever);
		
		StartRequest("getUserData", builder.ToString());
	}

	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		jsonData = JSONSerializer.Deserialize<WWWUserModel>(json);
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
