using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// A Text that shows the string of its LocalizationKey in the current language, set each time it is enabled;
    /// scripts may then write over it (a format filled in, a timer).
    /// </summary>
    public class LocalizedText : Text
    {
        [SerializeField] private LocalizationKey _localizationKey;

        protected override void OnEnable()
        {
            base.OnEnable();
            text = GetLocalizedString();
        }

        public string GetLocalizedString()
        {
            return LocalizationManager.instance.GetLocalizedString(_localizationKey);
        }
    }
}
