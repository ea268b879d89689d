// The album: a unit's book status (None, Checked when met, Geted when gained).
using System.Linq;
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

		// Floor 2000001: enemies 3000003 and 3000009; its first clear gives 3000003 and 3000006.
		DungeonTests.Break(1000001, 2000001);
		DungeonTests.InPlay();
		ResultModel result = DungeonTests.Clear();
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
