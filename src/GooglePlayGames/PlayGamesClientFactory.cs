/*
 * Supplies the Play Games client, always an AndroidClient instance cast to IPlayGamesClient.
 */
using GooglePlayGames.Android;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    internal class PlayGamesClientFactory
    {
        internal static IPlayGamesClient GetPlatformPlayGamesClient()
        {
            return (IPlayGamesClient)new AndroidClient();
        }
    }
}
