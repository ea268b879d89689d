// Stand-in for Google Play Games' social platform: hands sign-in and reports to its client (src's factory gives the Android client, which never signs in).
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform instance;
		readonly IPlayGamesClient client = PlayGamesClientFactory.GetPlatformPlayGamesClient();
		readonly LocalUser user;

		PlayGamesPlatform() { user = new LocalUser(this); }

		public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

		/// <summary>Makes this platform the one Social uses.</summary>
		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return user; } }
		public void Authenticate(Action<bool> callback) { client.Authenticate(callback); }
		public bool IsAuthenticated() { return client.IsAuthenticated(); }
		public void SignOut() { client.SignOut(); }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { client.ReportProgress(achievementID, progress, callback); }
		public void ReportScore(long score, string board, Action<bool> callback) { client.ReportScore(score, board, callback); }
		/// <summary>
		/// Both are empty and show nothing, unlike Google Play Games, which opens its achievements
		/// or leaderboard screen.
		/// </summary>
		public void ShowAchievementsUI() { }
		public void ShowLeaderboardUI() { }

		sealed class LocalUser : ILocalUser
		{
			readonly PlayGamesPlatform platform;
			public LocalUser(PlayGamesPlatform platform) { this.platform = platform; }
			public void Authenticate(Action<bool> callback) { platform.Authenticate(callback); }
			public bool authenticated { get { return platform.IsAuthenticated(); } }
		}
	}
}
