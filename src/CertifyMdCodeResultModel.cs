/// <summary>
/// Server response whose vals carry a hash, name, level and mstone count.
/// </summary>
public class WWWCertifyMdCodeResultModel : WWWModel
{
	public CertifyMdCodeResultModel vals;		// 値.
}

public class CertifyMdCodeResultModel
{
	public string hash;
	public string name;
	public int lv;
	public int mstone;
}
