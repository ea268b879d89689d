/*
 * Builds a login form from operation type, client version, operating system and device id, sends
 * it as a "login" request, and decodes the JSON reply into a stored model.
 */
using UnityEngine;

#region JSON

/// <summary>
/// Login.
/// </summary>
public class WWWLoginOperation : WWWSessionOperation
{
	public WWWLoginModel jsonData;

    public WWWLoginOperation()
    { }
		
	public override void Routine ()
	{
        int otype = GetOtype();
        int cv = BuildManager.Instance.ClientVersion;
        string osv = SystemInfo.operatingSystem;
        string duid = GetUUID();

        WWWForm form = new WWWForm();
        form.AddField("otype", otype);
        form.AddField("cv", cv);
        form.AddField("osv", osv);
        form.AddField("duid", duid);

        StartRequest("login", form);
    }

    protected override WWW_ERROR_CODE Decode(string json)
    {
        // Kept in a field so GetVals can later return vals from this same reply.
        jsonData = JSONSerializer.Deserialize<WWWLoginModel>(json);
        // The reply's own code is returned as the operation's result.
        return jsonData.code;
    }

    public override System.Object GetVals()
    {
        return jsonData.vals;
    }
}

#endregion
