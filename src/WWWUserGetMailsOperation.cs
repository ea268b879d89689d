using System.Text;
/// <summary>
/// User get mails operation.
/// </summary>
public class WWWUserGetMailsOperation : WWWOperation {
	public WWWUserGetMailsResultModel jsonData;
	private UserGetMailsRequestParams parameters;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Routine() {
		// This local is never read.
		WWWManager www = WWWManager.Instance;
		System.Text.StringBuilder builder = new System.Text.StringBuilder(GetCUS());
		builder.Append("/");
		// The path is CUS/time/limit, with the time formatted by ParseDate.
		builder.Append(GameUtility.ParseDate(parameters.time));
		builder.Append("/");
		builder.Append(parameters.limit);
		
		StartRequest("getUserMails", builder.ToString());
	}

	/// <summary>
	/// Decode the specified json.
	/// </summary>
	/// <param name="json">Json.</param>
	protected override WWW_ERROR_CODE Decode(string json) {
		jsonData = JSONSerializer.Deserialize<WWWUserGetMailsResultModel>(json);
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
	public void SetParams(UserGetMailsRequestParams parameters_) {
		parameters = parameters_;
	}
}
