// Stand-in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi; package not available here): configuration and activation; leaderboards go through the Social stand-in.
using UnityEngine;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled;

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public static void InitializeInstance(PlayGamesClientConfiguration pConfiguration)
        {
        }

        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        public void ShowLeaderboardUI(string pBoard)
        {
            Social.ShowBoard(pBoard);
        }
    }
}
