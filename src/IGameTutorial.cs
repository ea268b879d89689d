/// <summary>
/// Game tutorial.
/// </summary>
public interface IGameTutorial
{
	// Play On Stop
	void PlayOnStop();

	// Play On play
	void PlayOnPlay();

	// Play Pop unit
	void PlayPopUnit(int col, int row);

	// Play Pop units
	void PlayPopUnits(GameUtility.UnitStand stand);

	// Play Pop leader unit
	void PlayPopLeaderUnit(GameUtility.UnitStand stand);

	// Stop pop untis
	void StopPopUnits();

	// Play pump arrow
	void PlayPumpArrow();

	// Stop pump arrow
	void StopPumpArrow();

	// Attach play hp arrow
	void AttachPlayerHpArrow();

	// Attach double tap
	void AttachDoubleTap();

	// Attach skill ready arrow
	void AttachSkillReadyArrow();

	// Attach skill leader arrow
	void AttachSkillLeaderArrow();

	// Detach tutorial arrow
	void DetachTutorialArrow ();

	// Attach field arrow
	void AttachFieldArrow(int col, int row);

	// Show move range
	void ShowMoveRange(int col, int row, GameUtility.UnitStand stand);

	// Hide move range
	void HideMoveRange();
}
