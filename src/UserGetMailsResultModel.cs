/// <summary>
/// Holds an array of UserMailModel records and nothing else.
/// </summary>
public class UserGetMailsResultModel
{
	public UserMailModel[] mails;
}
