/*
 * Posts "certifyMdCode" with the client version, plus the user id and mCode from the parameters
 * given to SetParams. Unlike the other form-based operations here, it builds a bare WWWForm
 * instead of GetFormWithCUS, so only these three fields go out.
 */
using UnityEngine;
using System;

public class WWWCertifyMdCodeOperation : WWWOperation
{
	public WWWCertifyMdCodeResultModel jsonData;

	private CertifyMdCodeRequestParams parameters;

	public WWWCertifyMdCodeOperation ()
	{
	}

	public override void Routine()
	{
		WWWForm form = new WWWForm ();
		form.AddField ("cv", BuildManager.Instance.ClientVersion);
		form.AddField ("uid", parameters.userId);
		form.AddField ("mCode", parameters.mCode);

		StartRequest ("certifyMdCode", form );
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{

		jsonData = JSONSerializer.Deserialize<WWWCertifyMdCodeResultModel> (json);
		return jsonData.code;
	}

	public override System.Object GetVals ()
	{
		return jsonData.vals;
	}

	public void SetParams (CertifyMdCodeRequestParams _parameters)
	{
		parameters = _parameters;
	}
}
