// Stand-in for Google Play Games' client interface: what the platform asks of a game-services client.
using System;

namespace GooglePlayGames.BasicApi
{
	public interface IPlayGamesClient
	{
		void Authenticate(Action<bool> callback);
		bool IsAuthenticated();
		void SignOut();
		void ReportProgress(string achievementId, double progress, Action<bool> callback);
		void ReportScore(long score, string leaderboardId, Action<bool> callback);
	}
}
