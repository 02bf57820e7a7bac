using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Button that shares a localized text through the ViralityManager.
    /// </summary>
    public class ShareButton : ButtonController
    {
        /// <summary>Its text may use {0} for the game's title and {1} for its store page.</summary>
        [SerializeField] protected LocalizationKey _shareLocalizationKey;

        protected override void Awake()
        {
            base.Awake();
            _button.onClick.AddListener(Share);
        }

        protected virtual void Share()
        {
            // Virtual so a subclass such as ScoreShareButton can share something else.
            ViralityManager.instance.Share(GetText());
        }

        protected virtual string GetText()
        {
            ViralityManager virality = ViralityManager.instance;
            // The localized text may use {0} and {1} only. A higher index makes string.Format
            // throw a FormatException.
            return string.Format(LocalizationManager.instance.GetLocalizedString(_shareLocalizationKey),
                virality.nonWsTitle, virality.storeUrl);
        }
    }
}
