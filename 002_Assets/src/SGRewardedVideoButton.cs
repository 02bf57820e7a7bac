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
        SingletonMB<AdsManager>.instance.ShowCurrencyRewardedVideo(RewardedVideoCallback);
    }

    private void RewardedVideoCallback(bool result)
    {
        if (result)
        {
            var animationParameters = new UIAnimationsManager.AnimationParameters(SingletonMB<AdsManager>.instance
                .rewardedVideoCurrency,
                initialPosition, destination, prefabToSpawn);
            SingletonMB<UIAnimationsManager>.instance.SpawnAndMove(animationParameters);
        }
    }
}
