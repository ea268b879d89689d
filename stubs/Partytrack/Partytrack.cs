// Stand-in for the Partytrack install-tracking plug-in: tracks nothing.
public static class Partytrack
{
	public static void start(int appId, string appKey) { }
}
