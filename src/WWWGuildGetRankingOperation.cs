/// <summary>
/// Guild get ranking operation.
/// </summary>
public class WWWGuildGetRankingOperation : WWWOperation {
	public WWWGuildGetRankingResultModel jsonData;
	private GuildGetRankingRequestParams parameters;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		System.Text.StringBuilder builder = new System.Text.StringBuilder(GetCUS());
		builder.Append("/");
		// The path is CUS/guildId/page, so the order of these two appends is the order the server
		// reads them.
		builder.Append(parameters.guildId);
		builder.Append("/");
		builder.Append(parameters.page);
		StartRequest("getGuildRanking", builder.ToString());
	}

	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		jsonData = JSONSerializer.Deserialize<WWWGuildGetRankingResultModel>(json);
		if(jsonData.vals == null) {
			jsonData.vals = new GuildGetRankingResultModel();
		}
		// An empty ranking gets placeholder paging values (per 1, total 2, sPage 1), so paging
		// code never sees zero or missing counts.
		if(jsonData.vals.ranking == null) {
			jsonData.vals.ranking = new GuildRankingListModel[0];
			jsonData.vals.per = 1;
			jsonData.vals.total = 2;
			jsonData.vals.sPage = 1;
		}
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
	/// <param name="_parameters">_parameters.</param>
	public void SetParams(GuildGetRankingRequestParams _parameters) {
		parameters = _parameters;
	}
}
