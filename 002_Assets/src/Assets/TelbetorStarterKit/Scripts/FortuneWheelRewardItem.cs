/*
 * Shows one reward slot of a fortune wheel: currency and XP rewards show the shared icon and a
 * text, while skin rewards show only a skin image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
    public class FortuneWheelRewardItem : MonoBehaviour
    {
        public enum RewardType
        {
            Currency,
            Xp,
            Skin
        }

        [SerializeField]
        private Sprite _xpSprite;

        [SerializeField]
        private Sprite _currencySprite;

        [SerializeField]
        private Image _icon;

        [SerializeField]
        private Text _text;

        [SerializeField]
        private Image _skinIcon;

        /// <summary>
        /// For Currency and Xp the sprite argument is ignored in favour of the serialized sprite,
        /// and a null text or a null serialized sprite leaves the previous value shown. For Skin
        /// the text is ignored and a null sprite keeps the old skin image. Other type values change
        /// nothing.
        /// </summary>
        public void SetParameters(RewardType type, Sprite sprite = null, string text = null)
        {
            switch (type)
            {
                case RewardType.Currency:
                    _skinIcon.gameObject.SetActive(false);
                    _icon.gameObject.SetActive(true);
                    _text.gameObject.SetActive(true);
                    if (text != null)
                    {
                        _text.text = text;
                    }
                    if (_currencySprite != null)
                    {
                        _icon.sprite = _currencySprite;
                    }
                    break;
                case RewardType.Xp:
                    _skinIcon.gameObject.SetActive(false);
                    _icon.gameObject.SetActive(true);
                    _text.gameObject.SetActive(true);
                    if (text != null)
                    {
                        _text.text = text;
                    }
                    if (_xpSprite != null)
                    {
                        _icon.sprite = _xpSprite;
                    }
                    break;
                case RewardType.Skin:
                    _skinIcon.gameObject.SetActive(true);
                    _icon.gameObject.SetActive(false);
                    _text.gameObject.SetActive(false);
                    if (sprite != null)
                    {
                        _skinIcon.sprite = sprite;
                    }
                    break;
            }
        }
    }
}
