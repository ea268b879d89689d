/// <summary>
/// Slate reward operation.
/// </summary>
public class WWWSlateRewardOperation : WWWOperation {
	public WWWSlateRewardModel jsonData;

	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		// A parameterless fetch of the slate reward list.
		StartRequest("getSlateReward", GetCUS());
	}
	
	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		// vals may be null.
		jsonData = JSONSerializer.Deserialize<WWWSlateRewardModel>(json);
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
