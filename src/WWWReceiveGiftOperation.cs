using System;
using System.Linq;using System.Linq.Expressions;
/// <summary>
/// ギフト受け取りオペレーション
/// </summary>
public class WWWReceiveGiftOperation : WWWSessionOperation {
	
	/// <summary>
	/// ギフトタイプ
	/// </summary>
	private int type;
	
	/// <summary>
	/// jsonデータ
	/// </summary>
	public WWWReceiveGiftResultModel jsonData;
	
	/// <summary>
	/// type is 0 unless SetParams is called before Routine.
	/// </summary>
	public override void Routine() {
		
		// フォーム作成
		UnityEngine.WWWForm form = GetFormWithCUS();
		
		// 引数設定
		form.AddField("type", type);
		
		// リクエスト送信
		StartRequest("receiveGift", form);
	}
	
	/// <summary>
	/// str型のjsonデータからオブジェクトを作成する
	/// </summary>
	/// <param name="json">
	/// str型のjsonデータ <see cref="System.String"/>
	/// </param>
	protected override WWW_ERROR_CODE Decode(string json) {
		// vals is kept as decoded, without a default.
		jsonData = JSONSerializer.Deserialize<WWWReceiveGiftResultModel>(json);
		return jsonData.code;
	}
	
	/// <summary>
	/// Gets the vals.
	/// </summary>
	public override object GetVals() {
		return jsonData.vals;
	}
	
	/// <summary>
	/// Sets the parameters.
	/// </summary>
	/// <param name="_type">_type.</param>
	public void SetParams(int _type) {
		type = _type;
	}
	}
