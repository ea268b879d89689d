/// <summary>
/// A WWWModel whose vals payload is a LoadUserModel.
/// </summary>
public class WWWUserModel : WWWModel
{
	public LoadUserModel vals;
}
