/*
 * Moves one settings button between the grid and a separate last row, so that it ends up centered
 * when the other buttons fill two rows. Awake caches whether the player runs on iPhone and
 * subscribes Refresh to the ads-disabled event. OnDestroy removes that subscription, and OnEnable
 * recomputes the placement each time the menu appears.
 */
using UnityEngine;
using UnityEngine.Serialization;
using TORDATRA.TelbetorStarterKit;

namespace CaldeLin
{
    public class SettingsLayout : MonoBehaviour
    {
        #region Inspector Settings
        /// <summary>
        /// The last button of the settings
        /// This button will be centered in the ui when the other button are placed on 2 rows.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("_creditsButton")]
        private Transform _lastButtonToCenter = default;
        [SerializeField] private Transform _gridLayout = default;
        [SerializeField] private Transform _lastLine = default;
        [SerializeField] private bool _isTotalButtonCountOdd = false;
        #endregion

        private bool _isIphone = false;

        private void Awake()
        {
            _isIphone = Application.platform == RuntimePlatform.IPhonePlayer;
            AdsManager.instance.onAdsDisabled += Refresh;
        }

        private void OnDestroy()
        {
            AdsManager.instance.onAdsDisabled -= Refresh;
        }

        private void OnEnable()
        {
            Refresh();
        }

        /// <summary>
        /// The centering test is inverted between platforms. On iPhone the button is centered when
        /// no-ads has not been bought and the odd-count flag is set. Elsewhere it is centered only
        /// when no-ads has been bought and the flag is set. For example, on Android with the flag
        /// set and no-ads bought, the button goes to the last row.
        /// </summary>
        public void Refresh()
        {
            bool centerButton;
            if (_isIphone)
            {
                centerButton = !AdsManager.instance.hasBoughtNoAds && _isTotalButtonCountOdd;
            }
            else
            {
                centerButton = AdsManager.instance.hasBoughtNoAds && _isTotalButtonCountOdd;
            }

            if (centerButton)
            {
                _lastButtonToCenter.SetParent(_lastLine);
            }
            else
            {
                _lastButtonToCenter.SetParent(_gridLayout);
                // Inside the grid, the button takes the sibling index that the last-row transform
                // has under its own parent, rather than staying at the end of the grid.
                _lastButtonToCenter.SetSiblingIndex(_lastLine.GetSiblingIndex());
            }
        }
    }
}
