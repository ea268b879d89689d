/// <summary>
/// マスターの抽象.
/// </summary>
public abstract class MasterModel
{
	/// <summary>
	/// Sequence value shared by every master record.
	/// </summary>
	public int seq;
}
