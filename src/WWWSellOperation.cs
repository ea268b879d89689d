/// <summary>
/// Sell operation.
/// </summary>
public class WWWSellOperation : WWWOperation {
	/// <summary>
	/// json data.
	/// </summary>
	public WWWSellResultModel jsonData;
	
	/// <summary>
	/// The parameters.
	/// </summary>
	private SellRequestParams parameters;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		// The unit ids are joined into a bracketed list, for example [1,2,3] for ids 1, 2 and 3.
		string muids = MenuUtility.MkString(parameters.uids, "[", ",", "]");
		
		UnityEngine.WWWForm form = GetFormWithCUS();
		form.AddField("muids", muids);
		StartRequest("sellUnit", form);
	}

	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		// vals is passed through without a default.
		jsonData = JSONSerializer.Deserialize<WWWSellResultModel>(json);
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
	public void SetParams(SellRequestParams parameters_) {
		parameters = parameters_;
	}
}
