// Stand-in for Unity's Social API (Game Center / Play Games): the local user signs in at once, ReportScore keeps and prints the best score per leaderboard, ShowLeaderboardUI prints them.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string userName { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            /// <summary>
            /// The name is fixed, unlike Unity, where it comes from the signed-in platform account.
            /// </summary>
            public string userName => "Player";
            public bool authenticated { get; private set; }
            public void Authenticate(Action<bool> callback)
            {
                // Sign-in always succeeds at once here, unlike Unity, where the platform decides
                // and may report failure.
                authenticated = true;
                callback?.Invoke(true);
            }
        }

        static LocalUser user = new LocalUser();
        static readonly SortedDictionary<string, long> best = new SortedDictionary<string, long>(StringComparer.Ordinal);

        public static ILocalUser localUser => user;

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated)
            {
                callback?.Invoke(false);
                return;
            }
            if (!best.TryGetValue(board, out long b) || score > b) best[board] = b = score;
            Console.WriteLine($"ReportScore: {board} {score} (best {b})");
            callback?.Invoke(true);
        }

        public static void ShowLeaderboardUI()
        {
            if (best.Count == 0) Console.WriteLine("Leaderboards: no scores");
            foreach (var pair in best) Console.WriteLine($"Leaderboard {pair.Key}: {user.userName} {pair.Value}");
        }

        /// <summary>Host hook: signed out, no scores.</summary>
        internal static void Reset()
        {
            user = new LocalUser();
            best.Clear();
        }
    }
}
