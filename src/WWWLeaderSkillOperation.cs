/// <summary>
/// Leader skill operation.
/// </summary>
public class WWWLeaderSkillOperation : WWWOperation {
	public WWWLeaderSkillModel jsonData;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		// A parameterless fetch of leader skill data.
		StartRequest("getLeaderSkillData", GetCUS());
	}

	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		// vals is passed on as decoded, so it may be null.
		jsonData = JSONSerializer.Deserialize<WWWLeaderSkillModel>(json);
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
