// Job 22: the album: a unit's book status (None, Checked when met, Geted when gained).
using System.Linq;
using UnityEngine;
using Xunit;

public class AlbumTests
{
	[Fact]
	public void AUnitMetIsCheckedAndAUnitGainedIsGeted()
	{
		World.SignIn(GameUtility.Attr.Fire);
		UserManager um = UserManager.Instance;
		Assert.Equal(GameUtility.BookStatus.Geted, um.GetBookStatus(3000001));
		Assert.Equal(GameUtility.BookStatus.None, um.GetBookStatus(3000003));
		Assert.Equal(GameUtility.BookStatus.None, um.GetBookStatus(3000006));
		Assert.Equal(GameUtility.BookStatus.None, um.GetBookStatus(3000009));

		FirstFloorRun.Break();
		ResultModel result = FirstFloorRun.Clear();
		Assert.Equal(new[] { (3000003, true), (3000006, true) }, result.units.Select(u => (u.mid, u.IsNew)));
		Assert.Equal(GameUtility.BookStatus.Geted, um.GetBookStatus(3000003));
		Assert.Equal(GameUtility.BookStatus.Geted, um.GetBookStatus(3000006));
		Assert.Equal(GameUtility.BookStatus.Checked, um.GetBookStatus(3000009));
		Assert.Equal(GameUtility.BookStatus.None, um.GetBookStatus(3000012));

		// The next start reads the book from the server.
		World.Boot(keepSave: true);
		World.LoadUser();
		um = UserManager.Instance;
		Assert.Equal(GameUtility.BookStatus.Geted, um.GetBookStatus(3000006));
		Assert.Equal(GameUtility.BookStatus.Checked, um.GetBookStatus(3000009));
	}
}

/// <summary>A run of floor 2000001 (enemies 3000003 and 3000009; its first clear gives 3000003 and 3000006).</summary>
static class FirstFloorRun
{
	/// <summary>The break as GameSceneController sends it .</summary>
	public static void Break()
	{
		GamePlayManager gpm = GamePlayManager.Instance;
		gpm.BreakDungeon(1000001, 2000001);
		var op = WWWManager.GetOperation<WWWBreakDungeonOperation>(World.Call.None);
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Send(op.Build()));
		gpm.BreakModel = (BreakDungeonModel)op.GetVals();
		// GameMainController.Start: the first resume snapshot, once the board is set (no unit views here).
		gpm.ResumeSave(new GameObject("UnitRoot").AddComponent<UnitRootController>(), null, false);
	}

	/// <summary>The clear, then what GameMainController.GoToMenu does on the way back (its scene can't be
	/// built here): the result saved and the enemies shown marked Checked.</summary>
	public static ResultModel Clear()
	{
		GamePlayManager gpm = GamePlayManager.Instance;
		Assert.Equal(WWW_ERROR_CODE.Normal, World.Run(d => gpm.ClearRequest(d)));
		gpm.SaveResult();
		foreach (int enemyId in gpm.GetShowedEnemyIds(gpm.AreaIndex))
			UserManager.Instance.UpdateBook(enemyId, GameUtility.BookStatus.Checked);
		return gpm.ResultData;
	}
}
