/// <summary>
/// Purchase get list operation.
/// </summary>
public class WWWPurchaseGetListOperation : WWWSessionOperation {
	
	/// <summary>
	/// jsonデータ
	/// </summary>
	public WWWPurchaseGetListResultModel jsonData;
	
	/// <summary>
	/// 年齢確認結果
	/// </summary>
	private GameUtility.AgeType ageType;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		
		System.Text.StringBuilder builder = new System.Text.StringBuilder(GetCUS());
		builder.Append("/");
		// The path is CUS/otype/limit.
		builder.Append(GetOtype());
		builder.Append("/");
		
		// The limit depends on age type: Over20 sends 0, Under20 sends 20000, and any other value
		// falls back to 5000.
		if(ageType == GameUtility.AgeType.Over20) {
			builder.Append(0);
		} else if(ageType == GameUtility.AgeType.Under20) {
			builder.Append(20000);
		} else {
			builder.Append(5000);
		}
		
		StartRequest("getPurchaseList", builder.ToString());
	}
	
	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		// vals is not defaulted, so the list may be null.
		jsonData = JSONSerializer.Deserialize<WWWPurchaseGetListResultModel>(json);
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
	/// setter
	/// </summary>
	/// <param name="_ageType">Age type.</param>
	public void SetParams(GameUtility.AgeType _ageType) {
		ageType = _ageType;
	}
}
