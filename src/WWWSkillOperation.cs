/// <summary>
/// Skill operation.
/// </summary>
public class WWWSkillOperation : WWWOperation {
	public WWWSkillModel jsonData;

	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		// A parameterless fetch of skill data.
		StartRequest("getSkillData", GetCUS());
	}
	
	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		// vals is returned as decoded.
		jsonData = JSONSerializer.Deserialize<WWWSkillModel>(json);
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
