/// <summary>
/// Pairs an id with a book status; UserModel keys its books dictionary by mid.
/// </summary>
public sealed class UserBookModel
{
	public int mid;

	public GameUtility.BookStatus status;

	public UserBookModel()
	{
	}

	public UserBookModel(int _mid, GameUtility.BookStatus _status)
	{
		mid = _mid;
		status = _status;
	}
}
