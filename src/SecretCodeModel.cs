/// <summary>
/// Response wrapper whose payload carries a single code string from the server.
/// </summary>
public class WWWSecretCodeResultModel : WWWModel
{
	public SecretCodeResultModel vals;
}

public class SecretCodeResultModel
{
	public string sCode;	//"E0010"、"E0010A" のような形式で返ってくる
}
