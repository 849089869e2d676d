// Stand-in for Unity's UnityEngine.Social and UnityEngine.SocialPlatforms (the Play Games sign-in and leaderboards; device not available here): signs in a local player, keeps the best reported score per board, prints a board when shown.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> pCallback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        public static ILocalUser localUser { get; } = new LocalPlayer();

        public static void ReportScore(long pScore, string pBoard, Action<bool> pCallback)
        {
            bool success = localUser.authenticated;
            if (success && (!scores.TryGetValue(pBoard, out long best) || pScore > best))
            {
                scores[pBoard] = pScore;
            }
            NextFrame.Run(() => pCallback?.Invoke(success));
        }

        /// <summary>
        /// Scores are printed to the console instead of opening the platform's leaderboard UI as
        /// Unity does.
        /// </summary>
        public static void ShowLeaderboardUI()
        {
            ShowBoard(null);
        }

        internal static void ShowBoard(string pBoard)
        {
            bool any = false;
            foreach (KeyValuePair<string, long> entry in scores)
            {
                if (pBoard == null || pBoard == entry.Key)
                {
                    Console.WriteLine("Leaderboard " + entry.Key + ": 1. " + LocalPlayer.Name + " " + entry.Value);
                    any = true;
                }
            }
            if (!any)
            {
                Console.WriteLine((pBoard == null ? "Leaderboards" : "Leaderboard " + pBoard) + ": no scores");
            }
        }

        private class LocalPlayer : ILocalUser
        {
            public const string Name = "Local Player";

            public bool authenticated { get; private set; }

            /// <summary>
            /// Sign-in always succeeds here, a frame later, with no account prompt.
            /// </summary>
            public void Authenticate(Action<bool> pCallback)
            {
                NextFrame.Run(() =>
                {
                    if (!authenticated)
                    {
                        Console.WriteLine("Google Play Games: signed in as " + Name);
                    }
                    authenticated = true;
                    pCallback?.Invoke(true);
                });
            }
        }
    }
}
