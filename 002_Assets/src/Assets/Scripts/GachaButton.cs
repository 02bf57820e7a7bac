using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Button that unlocks a random skin of a pool for the pool's gacha price, then shows the roll in a T popup.
    /// It can only be pressed while the player has enough coins and the pool still has locked skins.
    /// </summary>
    public class GachaButton<T> : ButtonController where T : GachaPopup
    {
        [SerializeField] protected string _poolName = "Default";

        protected override void Awake()
        {
            base.Awake();
            _button.onClick.AddListener(OnClicked);
            // Static events. They are removed only in OnDestroy, so a disabled button still
            // refreshes.
            StatsManager.onCurrencyChanged += OnCurrencyChanged;
            SkinManager.onSkinUnlocked += OnSkinUnlocked;
        }

        private void OnEnable()
        {
            // Refreshed on each enable, as well as through the events.
            UpdateVisibility();
        }

        private void OnDestroy()
        {
            StatsManager.onCurrencyChanged -= OnCurrencyChanged;
            SkinManager.onSkinUnlocked -= OnSkinUnlocked;
        }

        private void OnCurrencyChanged(int currency)
        {
            UpdateVisibility();
        }

        private void OnSkinUnlocked(SkinData skin, bool isGacha)
        {
            UpdateVisibility();
        }

        private void OnClicked()
        {
            // Checked again on click, since coins or locked skins may have changed since the last
            // refresh.
            if (SkinManager.instance.CanRollGacha(_poolName))
            {
                OnPressed();
            }
        }

        protected void UpdateVisibility()
        {
            bool isAvailable = SkinManager.instance.CanRollGacha(_poolName);
            _button.interactable = isAvailable;
            OnVisibilityUpdated(isAvailable);
        }

        protected virtual void OnVisibilityUpdated(bool isAvailable)
        {
        }

        /// <summary>
        /// Unlocks a random skin of the pool, taking its price, and shows the roll.
        /// </summary>
        protected virtual void OnPressed()
        {
            SkinData unlockedSkin = SkinManager.instance.UnlockRandomSkin(_poolName);
            // Refreshed right after the unlock, since coins or the pool may no longer allow
            // another roll.
            UpdateVisibility();
            // Null when nothing was unlocked. No popup is shown then.
            if (unlockedSkin != null)
            {
                // Parameters are set before ShowPopup, so OnShow finds the roll ready.
                PopupView.GetPopup<T>().SetParameters(unlockedSkin);
                PopupView.ShowPopup<T>();
            }
        }
    }
}
