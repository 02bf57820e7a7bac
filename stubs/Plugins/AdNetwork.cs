// Stand-in for the ad network SDK (the mediation that the kit's AdsManager shows its ads through): nothing is shown.
// Interstitials and banners print a line; a rewarded video is always ready and, one frame later, reports that it
// was watched to the end.
using System;
using UnityEngine;

public static class AdNetwork
{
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

    /// <summary>Plays a rewarded video; onClosed gets whether it was watched to the end (always, here). False when none could play.</summary>
    public static bool ShowRewardedVideo(Action<bool> onClosed)
    {
        Debug.Log("[Ads] rewarded video watched");
        new GameObject("AdNetwork rewarded video").AddComponent<RewardedVideo>().Play(onClosed);
        return true;
    }

    public static void ShowMediationTestSuite()
    {
        Debug.Log("[Ads] mediation test suite");
    }

    // The SDK answers on a later frame, once its video has closed.
    private sealed class RewardedVideo : MonoBehaviour
    {
        private Action<bool> _onClosed;

        public void Play(Action<bool> onClosed)
        {
            _onClosed = onClosed;
        }

        private void Update()
        {
            Destroy(gameObject);
            _onClosed?.Invoke(true);
        }
    }
}
