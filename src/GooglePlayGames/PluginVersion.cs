/*
 * Holds the plugin version as an integer and a display string.
 */
namespace GooglePlayGames
{
    public class PluginVersion
    {
        public const int VersionInt = 8 * 256; // 2048

        public const string VersionString = "0.8.00";
    }
}
