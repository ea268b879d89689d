/// <summary>
/// Guild get reward operation.
/// </summary>
public class WWWGuildGetRewardOperation : WWWOperation {
	public WWWBattleRewardResultModel jsonData;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		// Takes no parameters beyond CUS and decodes into the battle reward model, which it shares
		// with other reward requests.
		StartRequest("getGuildRewardData", GetCUS());
	}

	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		jsonData = JSONSerializer.Deserialize<WWWBattleRewardResultModel>(json);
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
