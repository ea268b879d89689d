/// <summary>
/// A WWWModel whose vals payload is a UserGetMailsResultModel.
/// </summary>
public class WWWUserGetMailsResultModel : WWWModel
{
	public UserGetMailsResultModel vals;
}
