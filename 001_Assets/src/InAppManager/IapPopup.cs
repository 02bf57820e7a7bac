namespace TORDATRA.TelbetorStarterKit.InApp
{
    /// <summary>
    /// The popup of a purchase or a restore: it waits for the store, then tells how it ended.
    /// </summary>
    public class IapPopup : Popup
    {
        /// <summary>
        /// Null while the store has not answered. Refresh then shows the searching text and keeps
        /// the third element hidden.
        /// </summary>
        private IapPopupType? _result;

        protected override void OnShow()
        {
            Refresh();
        }

        public override void OnClose()
        {
            // Cleared on close, so the next showing starts on the searching text rather than on
            // the last outcome.
            _result = null;
        }

        /// <summary>
        /// Shows how the purchase or restore the popup waits for has ended.
        /// </summary>
        public void UpdatePopup(IapPopupType type)
        {
            _result = type;
            // While hidden, only the outcome is kept; OnShow shows it when the popup next appears.
            if (gameObject.activeSelf)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Shows the popup with the error of a purchase that could not start.
        /// </summary>
        public void ShowErrorPopup()
        {
            // The popup is shown first. The error then replaces the searching text, because the
            // popup is active by then.
            PopupView.ShowPopup<IapPopup>();
            UpdatePopup(IapPopupType.Error);
        }

        private void Refresh()
        {
            LocalizationKey textKey;
            switch (_result)
            {
                case IapPopupType.Purchase:
                    textKey = LocalizationKey.Popup_PurchaseComplete;
                    break;
                case IapPopupType.Restore:
                    textKey = LocalizationKey.Popup_RestoreComplete;
                    break;
                case IapPopupType.Error:
                    textKey = LocalizationKey.Popup_PurchaseFailed;
                    break;
                case IapPopupType.RestoreFailed:
                    textKey = LocalizationKey.Popup_RestoreFailed;
                    break;
                default:
                    textKey = LocalizationKey.Popup_SearchingPurchase;
                    break;
            }

            _contentTextUI.text = LocalizationManager.instance.GetLocalizedString(textKey);
            _mainBtnText.text = LocalizationManager.instance.GetLocalizedString(LocalizationKey.Popup_Close);
            // Only the third element depends on the outcome: it appears once an outcome is known.
            SetUIElementsActive(false, true, _result.HasValue, false);
        }
    }
}
