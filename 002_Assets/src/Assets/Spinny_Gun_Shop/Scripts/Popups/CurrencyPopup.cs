/*
 * Shows a claim popup for a coin amount. SetAmount stores the number; OnShow then fills the
 * content text from a localized format and the main button from a localized label.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Tells the player the amount of coins they received.
    /// </summary>
    public class CurrencyPopup : Popup
    {
        [SerializeField] private LocalizationKey _formatTextId = LocalizationKey.SpinnyGunRewards_CoinsReward;
        [SerializeField] protected LocalizationKey _buttonTextId = LocalizationKey.Popup_Claim;

        /// <summary>
        /// Stays 0 until SetAmount is called, so SetAmount has to come before the popup is shown.
        /// </summary>
        protected int _currencyAmount;

        public void SetAmount(int amount)
        {
            _currencyAmount = amount;
        }

        protected override void OnShow()
        {
            _contentTextUI.text = Format();
            _mainBtnText.text = LocalizationManager.instance.GetLocalizedString(_buttonTextId);
            SetUIElementsActive(false, true, true, false);
        }

        /// <summary>
        /// The text of the amount received.
        /// </summary>
        protected string Format()
        {
            // The localized text is a composite format string with _currencyAmount as {0}; for
            // example, "{0} coins" with 150 gives "150 coins".
            return string.Format(LocalizationManager.instance.GetLocalizedString(_formatTextId), _currencyAmount);
        }
    }
}
