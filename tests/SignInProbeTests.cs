using Xunit;
public class SignInProbeTests
{
	[Fact]
	public void Probe()
	{
		int uid = World.SignIn();
		Assert.True(uid > 0);
		Assert.True(UserManager.Instance.User.Units.Length > 0);
		Assert.NotNull(MasterManager.Instance.GetUnit(UserManager.Instance.User.Units[0].Id));
	}
}
