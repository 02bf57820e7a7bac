using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Shows the daily gift's calendar, one item a day, and lets the player claim the reward on offer.
    /// </summary>
    public class DailyGiftPopup : Popup
    {
        /// <summary>
        /// Every DailyGift asset uses the same PlayerPrefs keys, so the state is shared whichever
        /// asset is assigned.
        /// </summary>
        [SerializeField] protected DailyGift _dailyGift;
        [SerializeField] protected DailyGiftItem _dailyGiftItemPrefab;
        [SerializeField] protected Transform _verticalLayoutGroup;
        [SerializeField] protected LocalizationKey _titleTextId;
        [SerializeField] protected LocalizationKey _descriptionTextId;
        [SerializeField] protected LocalizationKey _buttonTextId;
        [SerializeField] protected LocalizationKey _closeButtonTextId;

        protected DailyGiftItem[] _items;
    }
}
