/// <summary>
/// L unit opt operation.
/// </summary>
public class WWWLUnitOptOperation : WWWOperation {
	public WWWLUnitOptModel jsonData;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		// A parameterless data fetch; the reply shape is defined by WWWLUnitOptModel.
		StartRequest("getLUnitOptData", GetCUS());
	}

	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		// vals is returned as decoded, with no default when absent.
		jsonData = JSONSerializer.Deserialize<WWWLUnitOptModel>(json);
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
