// Stand-in for Google Play Games' Android client: no game services here, so it never signs in and every report fails.
using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.Android
{
	public class AndroidClient : IPlayGamesClient
	{
		public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
		public bool IsAuthenticated() { return false; }
		public void SignOut() { }
		public void ReportProgress(string achievementId, double progress, Action<bool> callback) { if (callback != null) callback(false); }
		public void ReportScore(long score, string leaderboardId, Action<bool> callback) { if (callback != null) callback(false); }
	}
}
