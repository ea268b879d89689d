using System;
using System.Linq;using System.Linq.Expressions;
/// <summary>
/// Slate報酬一つ受け取りオペレーション
/// </summary>
public class WWWReceiveSlateRewardOperation : WWWSessionOperation {
	
	/// <summary>
	/// 報酬ID
	/// </summary>
	private int reId;
	
	/// <summary>
	/// jsonデータ
	/// </summary>
	public WWWReceiveSlateRewardResultModel jsonData;
	
	/// <summary>
	/// reId is 0 unless SetParams runs first.
	/// </summary>
	public override void Routine() {
		
		// フォーム作成
		UnityEngine.WWWForm form = GetFormWithCUS();
		
		// 引数設定
		form.AddField("reId", reId);
		
		// リクエスト送信
		StartRequest("receiveSlateReward", form);
	}
	
	/// <summary>
	/// str型のjsonデータからオブジェクトを作成する
	/// </summary>
	/// <param name="json">
	/// str型のjsonデータ <see cref="System.String"/>
	/// </param>
	protected override WWW_ERROR_CODE Decode(string json) {
		// The decoded vals may be null.
		jsonData = JSONSerializer.Deserialize<WWWReceiveSlateRewardResultModel>(json);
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
	/// <param name="_reId">_reId.</param>
	public void SetParams(int _reId) {
		reId = _reId;
	}
}
