/// <summary>
/// Purchase mstone operation.
/// </summary>
public class WWWPurchaseMstoneOperation : WWWOperation {
	
	/// <summary>
	/// jsonデータ
	/// </summary>
	public WWWPurchaseMstoneResultModel jsonData;
	
	/// <summary>
	/// 引数
	/// </summary>
	private PurchaseMstoneRequestParams parameters;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		
		string _path = null;
#if !UNITY_EDITOR && UNITY_IPHONE
		_path = "iosPurchaseMstone";
#else
		_path = "adrPurchaseMstone";
#endif
		
		UnityEngine.WWWForm form = GetFormWithCUS();
		form.AddField("signed_data", parameters.signed_data);
		form.AddField("signature", parameters.signature);		
		
		// リクエスト送信
		StartRequest(_path, form);
	}

	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		jsonData = JSONSerializer.Deserialize<WWWPurchaseMstoneResultModel>(json);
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
	/// getter
	/// </summary>
	public PurchaseMstoneRequestParams GetParams() {
		return parameters;
	}
	
	/// <summary>
	/// setter
	/// </summary>
	public void SetParams(PurchaseMstoneRequestParams _parameters) {
		parameters = _parameters;
	}
}
