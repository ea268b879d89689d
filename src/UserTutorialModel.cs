/// <summary>
/// User tutorial model.
/// サーバーに送るチュートリアルの状態
/// </summary>
public class UserTutorialModel
{
	/// <summary>
	/// The tutorial value setUserInfo sends: INIT while the tutorial plays (it starts from the
	/// beginning), TYPE_LAST when it does not (skipped, as SkipTutorial).
	/// </summary>
	public enum UserTutorialFlag
	{
		INIT		= (int)GameUtility.TutorialState.Begin,
		TYPE_LAST	= (int)GameUtility.TutorialState.SkipTutorial,
	}
}
