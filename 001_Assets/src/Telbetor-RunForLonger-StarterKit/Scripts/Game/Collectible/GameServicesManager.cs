/*
 * Signs in through Unity's Social API and reports scores to leaderboards looked up by name. On
 * awake it maps each configured leaderboard name to its platform ID and can then sign in. A
 * successful sign-in marks the manager connected and submits the stored best score. Score reports
 * and the leaderboard UI need isConnected, and opening the leaderboard while disconnected only
 * starts a sign-in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace TORDATRA.TelbetorStarterKit
{
    public class GameServicesManager : SingletonMB<GameServicesManager>
    {
        [SerializeField]
        private bool _signInOnAwake = true;

        [SerializeField]
        private Leaderboard[] _leaderboards;

        [SerializeField, Tooltip("Name of the leaderboard to report on sign-in.")]
        private string _autoReportLeaderboardName;

        [SerializeField]
        private BaseGpgsAdapter _gpgsAdapter;

        /// <summary>
        /// Maps leaderboard name to platform ID and is filled once in OnAwake.
        /// </summary>
        private Dictionary<string, string> _leaderboardIds;

        public bool isConnected
        {
            get;
            private set;
        }

        public bool isConnecting
        {
            get;
            private set;
        }

        protected override void OnAwake()
        {
            isConnected = false;
            isConnecting = false;
            _leaderboardIds = new Dictionary<string, string>();

            if (Application.platform == RuntimePlatform.Android)
            {
                foreach (var item in _leaderboards)
                {
                    // Names must be unique, since Dictionary.Add throws on a repeated key.
                    _leaderboardIds.Add(item.name, item.gpgsId);
                }
            }
            else
            {
                foreach (var item in _leaderboards)
                {
                    // Off Android the ID is the app identifier plus the Game Center ID, so
                    // identifier "com.example.run" and ID "best" give "com.example.run.best".
                    _leaderboardIds.Add(item.name, string.Format("{0}.{1}", Application.identifier, item.gameCenterId));
                }
            }

            if (_signInOnAwake)
            {
                SignInToGameAccount();
            }
        }

        private void SignInToGameAccount()
        {
            _gpgsAdapter.InitGpgs();

            // Authentication is skipped only when both Unity and this manager already report a
            // signed-in user.
            if (Social.localUser.authenticated && isConnected)
            {
                OnSocialConnected();
                isConnecting = false;
            }
            else
            {
                isConnecting = true;

                Social.localUser.Authenticate((bool success) =>
                {
                    if (success)
                    {
                        OnSocialConnected();
                    }
                    else
                    {
                        // A failed callback still counts as connected if the local user ended up
                        // authenticated.
                        if (Social.localUser.authenticated)
                        {
                            OnSocialConnected();
                        }
                    }

                    isConnecting = false;
                });
            }
        }

        private void OnSocialConnected()
        {
            isConnecting = false;
            isConnected = true;

            var bestScore = StatsManager.instance.bestScore;

            if (bestScore > 0 && !string.IsNullOrEmpty(_autoReportLeaderboardName))
            {
                ReportScore(_autoReportLeaderboardName, bestScore);
            }
        }

        public void OpenLeaderboard()
        {
            if (!isConnected)
            {
                // When disconnected this only starts a sign-in and returns without showing the UI,
                // so the caller has to call again once connected.
                SignInToGameAccount();
                return;
            }

            Social.ShowLeaderboardUI();
        }

        public void ReportScore(string leaderboard, long score)
        {
            // Reports made while disconnected are dropped; the auto-report board gets the best
            // score again in OnSocialConnected.
            if (!isConnected) return;

            if (_leaderboardIds.ContainsKey(leaderboard))
            {
                Social.ReportScore(score, _leaderboardIds[leaderboard], OnScoreReported);
            }
            else
            {
                // Lists the known names so a mismatched name can be spotted.
                Debug.LogError("No key " + leaderboard + " in " + _leaderboardIds.Count);
                foreach (var item in _leaderboardIds.Keys)
                {
                    Debug.LogError("Key existant : " + item);
                }
            }
        }

        private void OnScoreReported(bool result)
        {
            if (!result)
            {
                Debug.LogError("Could not report score.");
            }
        }
  
    }
}
