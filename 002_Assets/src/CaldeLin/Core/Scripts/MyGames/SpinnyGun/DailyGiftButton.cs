/*
 * Opens the T popup when its button is clicked, and marks the daily gift's first session as over
 * on Start.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Button that opens the daily gift's T popup.
    /// </summary>
    public class DailyGiftButton<T> : ButtonController where T : DailyGiftPopup
    {
        [SerializeField] protected DailyGift _dailyGift;

        protected override void Awake()
        {
            base.Awake();
            _button.onClick.AddListener(ShowPopup);
        }

        protected virtual void Start()
        {
            // From here on IsFirstSession returns false.
            _dailyGift.EndFirstSession();
        }

        protected void ShowPopup()
        {
            PopupView.ShowPopup<T>();
        }
    }
}
