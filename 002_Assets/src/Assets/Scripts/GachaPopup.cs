using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Shows a gacha roll: the locked skins of the pool go by, slower and slower, until the one unlocked.
    /// </summary>
    public class GachaPopup : Popup
    {
        /// <summary>
        /// Number of skins shown during the roll; the last one is the unlocked skin.
        /// </summary>
        [SerializeField] private int _ticks = 20;

        /// <summary>The skins of the roll, the unlocked one last; null once the roll is over.</summary>
        protected IEnumerator<SkinData> _skinterator;

        private readonly List<SkinData> _rolledSkins = new List<SkinData>();

        /// <summary>
        /// Prepares the roll that ends on the skin just unlocked.
        /// </summary>
        public virtual void SetParameters(SkinData unlockedSkin)
        {
            // Must run before the popup is shown. OnShow starts the animation only when a roll is
            // prepared.
            _skinterator = SkinManager.instance.RollGacha(unlockedSkin, _ticks, _rolledSkins);
        }

        protected override void OnShow()
        {
            // Null after a finished roll, so showing the popup again doesn't replay it.
            if (_skinterator != null)
            {
                StartCoroutine(GachaAnim(_skinterator, _ticks));
            }
        }

        protected virtual IEnumerator GachaAnim(IEnumerator<SkinData> skinIterator, int ticks)
        {
            // The back button and the main button stay disabled until the roll ends, so the popup
            // can't be left mid-roll.
            popupView.SetBackButtonActive(false);
            SetUIElementsActive(true, true, true, false);
            _mainButton.interactable = false;
            _contentTextUI.text = string.Empty;
            _titleTextUI.text = LocalizationManager.instance.GetLocalizedString(LocalizationKey.GACHA_WON_SOMETHING);
            _mainBtnText.text = LocalizationManager.instance.GetLocalizedString(LocalizationKey.BTN_CLAIM_AWESOME);

            var sounds = SoundManager.instance;
            for (int i = 0; i < ticks; ++i)
            {
                skinIterator.MoveNext();
                ShowSkin(skinIterator.Current);
                sounds.PlaySfx("tick_gacha");
                // The wait grows linearly from 0.005 s to 0.4 s of real time. With 20 ticks, the
                // last wait is about 0.38 s (i = 19, 19/20 = 0.95).
                yield return new WaitForSecondsRealtime(Mathf.Lerp(0.005f, 0.4f, (float)i / ticks));
            }

            sounds.PlaySfx("unlock");
            // After exactly ticks MoveNext calls, Current is the last skin of the roll, the
            // unlocked one.
            SkinData unlockedSkin = skinIterator.Current;
            SkinManager.instance.SetSelectedSkin(unlockedSkin);

            // Only skins with a rarity get a rarity text and colour. For the others, the content
            // text stays empty.
            var rarity = unlockedSkin as IRarityClassifiable;
            if (rarity != null)
            {
                var rarityManager = RarityManager.instance;
                _contentTextUI.text = LocalizationManager.instance.GetLocalizedString(rarityManager.GetRarityLocalizationKey(rarity.GetRarity()));
                _contentTextUI.color = rarityManager.GetRarityColor(rarity.GetRarity());
            }

            _mainButton.interactable = true;
            _skinterator = null;
            popupView.SetBackButtonActive(true);
        }

        /// <summary>
        /// Shows a skin of the roll.
        /// </summary>
        protected virtual void ShowSkin(SkinData skin)
        {
        }

        public override void OnClose()
        {
            // The rarity colour would otherwise carry over to the next roll.
            _contentTextUI.color = Color.white;
        }
    }
}
