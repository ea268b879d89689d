/// <summary>
/// Large skill operation.
/// </summary>
public class WWWLargeSkillOperation : WWWOperation {
	public WWWSkillModel jsonData;

	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		// Decodes into the same model as the normal skill data request, only from another
		// endpoint.
		StartRequest("getLargeSkillData", GetCUS());
	}
	
	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		// No default is applied when vals is absent.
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
