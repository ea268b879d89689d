/// <summary>
/// Unit operation.
/// </summary>
public class WWWUnitOperation : WWWOperation {
	public WWWUnitModel jsonData;

	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		// A parameterless fetch of unit data.
		StartRequest("getUnitData", GetCUS());
	}
	
	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		// vals is not defaulted.
		jsonData = JSONSerializer.Deserialize<WWWUnitModel>(json);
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
