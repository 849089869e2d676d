/*
 * Signs the player into Google Play Games and posts the floor count to a leaderboard. Start
 * activates Play Games as the Social platform and records the sign-in result in loggedIn.
 * ShowLeaderboardGeneral checks loggedIn before it posts the score and opens the leaderboard
 * screen.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GooglePlayManager : SingletonPermanent<GooglePlayManager>
{
    string leaderboardID = "LEADERBOARD_ID_PLACEHOLDER";

    public bool loggedIn;
    void Start()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate((bool success) =>
        {
            // handle success or failure
            loggedIn = success;
        });
    }

    /// <summary>
    /// The callback runs only when the score report succeeds; on failure nothing is called.
    /// </summary>
    public void PostScoreTotalFloors(long pScore, System.Action pCallback = null)
    {
            Social.ReportScore(pScore, leaderboardID, (bool success) => {
                if(success)
                {
                    if(pCallback != null)
                    {
                        pCallback();
                    }
                }
            });
    }

    public void ShowLeaderboardTotalFloors()
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardID);
    }

    public void ShowLeaderboardGeneral()
    {
        if(loggedIn)
        {
            PostScoreTotalFloors(SingletonPermanent<GameManager>.Instance.GetFloorCount(), () => {
                Social.ShowLeaderboardUI();
            });
        }

        else
        {
            // The score is posted even when sign-in fails, and the leaderboard then opens only if
            // that report succeeds.
            Social.localUser.Authenticate((bool success) =>
            {
                loggedIn = success;
                PostScoreTotalFloors(SingletonPermanent<GameManager>.Instance.GetFloorCount(), () => {
                    Social.ShowLeaderboardUI();
                });
            });
        }
    }
}
