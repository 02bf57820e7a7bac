// Stand-in for the ad network SDK (the mediation that the kit's AdsManager shows its ads through): nothing is shown.
// Interstitials and banners print a line; a rewarded video is always ready and, one frame later, reports that it
// was watched to the end, unless a test has set failNextRewardedVideo.
using System;
using UnityEngine;

public static class AdNetwork
{
    /// <summary>For tests: the next rewarded video reports that it was not watched to the end (then this clears).</summary>
    public static bool failNextRewardedVideo;

    public static void ShowInterstitial()
    {
        Debug.Log("[Ads] interstitial shown");
    }

    public static void ShowBanner()
    {
        Debug.Log("[Ads] banner shown");
    }

    public static void HideBanner()
    {
        Debug.Log("[Ads] banner hidden");
    }

    /// <summary>Videos are always loaded here.</summary>
    public static void FetchRewardedVideo()
    {
    }

    /// <summary>Plays a rewarded video; onClosed gets whether it was watched to the end. False when none could play.</summary>
    public static bool ShowRewardedVideo(Action<bool> onClosed)
    {
        bool watched = !failNextRewardedVideo;
        failNextRewardedVideo = false;
        Debug.Log(watched ? "[Ads] rewarded video watched" : "[Ads] rewarded video failed");
        new GameObject("AdNetwork rewarded video").AddComponent<RewardedVideo>().Play(watched, onClosed);
        return true;
    }

    public static void ShowMediationTestSuite()
    {
        Debug.Log("[Ads] mediation test suite");
    }

    // The SDK answers on a later frame, once its video has closed.
    private sealed class RewardedVideo : MonoBehaviour
    {
        private bool _watched;
        private Action<bool> _onClosed;

        public void Play(bool watched, Action<bool> onClosed)
        {
            _watched = watched;
            _onClosed = onClosed;
        }

        private void Update()
        {
            Destroy(gameObject);
            _onClosed?.Invoke(_watched);
        }
    }
}
