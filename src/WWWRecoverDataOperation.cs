/*
 * Posts deck and box hashes to recoverData. Build sets the hashes and returns the operation for
 * chaining, and Decode keeps only the result code.
 */
using UnityEngine;
using UI;
/// <summary>
/// Recover data operation.
/// </summary>
public class WWWRecoverDataOperation : WWWOperation
{
    static readonly string TAG = "WWWRecoverDataOperation";
	public WWWModel jsonData;
	/// <summary> デッキ</summary>
	string dHash = string.Empty;
	/// <summary> ボックス</summary>
	string bHash = string.Empty;
	public WWWOperation Build(string dHash, string bHash)
	{
		// A null or empty argument keeps the earlier value, which starts as an empty string.
		if(!string.IsNullOrEmpty(dHash)) this.dHash = dHash;
		if(!string.IsNullOrEmpty(bHash)) this.bHash = bHash;
		return this;
	}

	public override void Routine() {
		WWWForm form = GetFormWithCUS();
		form.AddField("dHash", dHash);
		form.AddField("bHash", bHash);
		StartRequest("recoverData", form);
	}
	
	protected override WWW_ERROR_CODE Decode(string json) {
		jsonData = JSONSerializer.Deserialize<WWWModel>(json);
		return jsonData.code;
	}
}
