using System;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

/// <summary>
/// A premium gun: bought in the store, or unlocked once its amount of rewarded videos has been watched (kept between sessions).
/// </summary>
[CreateAssetMenu(fileName = "PremiumGunItem", menuName = "Shop/SG Premium Gun Item")]
public class SGPremiumGunItem : SkinItem
{
    /// <summary>
    /// Keyed by shopId, so each gun keeps its own count.
    /// </summary>
    private const string VIDEO_PROGRESSION_PREFIX = "PREMIUM_VIDEOS_";

    [Tooltip("Rewarded videos to watch to unlock the gun.")]
    public int videoAmount = 3;

    public int GetCurrentVideoProgression()
    {
        return PlayerPrefs.GetInt(VIDEO_PROGRESSION_PREFIX + shopId, 0);
    }

    public int GetRemainingVideoAmount()
    {
        // Clamped at 0 because the count keeps rising past videoAmount. For example, videoAmount 3
        // and 4 watched gives 0.
        return Mathf.Max(videoAmount - GetCurrentVideoProgression(), 0);
    }

    /// <summary>
    /// Plays a rewarded video; once watched, it counts towards the unlock, and the last one unlocks the gun.
    /// </summary>
    /// <param name="callback">Invoked with whether the video was watched to the end.</param>
    /// <returns>False if no video could be played (the callback is then not invoked).</returns>
    public bool WatchVideoToUnlock(Action<bool> callback)
    {
        return AdsManager.instance.ShowRewardedVideo(watched =>
        {
            if (watched)
            {
                // The new count is stored before the check below, so the watch that reaches
                // videoAmount unlocks the gun.
                PlayerPrefs.SetInt(VIDEO_PROGRESSION_PREFIX + shopId, GetCurrentVideoProgression() + 1);
                if (GetRemainingVideoAmount() == 0)
                {
                    SkinManager.instance.UnlockSkin(skin, true);
                }
            }

            callback?.Invoke(watched);
        });
    }
}
