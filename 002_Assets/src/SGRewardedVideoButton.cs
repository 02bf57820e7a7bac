/*
 * Makes the button show AdsManager's currency rewarded video. On success it plays a coin animation
 * sized by rewardedVideoCurrency between the configured spots.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class SGRewardedVideoButton : RewardedVideoButton
{
    [SerializeField]
    private RectTransform prefabToSpawn;
    [SerializeField]
    private AnimationSpotsEnum initialPosition;
    [SerializeField]
    private AnimationSpotsEnum destination;

    protected override void Callback()
    {
        AdsManager.instance.ShowCurrencyRewardedVideo(RewardedVideoCallback);
    }

    private void RewardedVideoCallback(bool result)
    {
        // A false result leaves the UI unchanged. Only the animation is started here.
        if (result)
        {
            var animationParameters = new UIAnimationsManager.AnimationParameters(AdsManager.instance
                .rewardedVideoCurrency,
                initialPosition, destination, prefabToSpawn);
            UIAnimationsManager.instance.SpawnAndMove(animationParameters);
        }
    }
}
