namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Button that plays a rewarded video, by default the one that pays coins.
    /// </summary>
    public class RewardedVideoButton : ButtonController
    {
        protected override void Awake()
        {
            base.Awake();
            _button.onClick.AddListener(Callback);
        }

        protected virtual void Callback()
        {
            // No callback is passed; subclasses override Callback for other rewards.
            AdsManager.instance.ShowCurrencyRewardedVideo(null);
        }
    }
}
