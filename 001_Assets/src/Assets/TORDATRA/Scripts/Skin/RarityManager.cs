/*
 * Maps each skin rarity to a display color and localization key from an inspector array. Both
 * lookups scan in order and return the first matching entry, so a duplicated rarity uses its
 * earliest row; an unlisted rarity, or a null or empty array, gives white or LocalizationKey.None.
 */
using System;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit {
    /// <summary>
    /// Manager for skin rarities.
    /// </summary>
    public class RarityManager : SingletonMB<RarityManager> {
        /// <summary>
        /// Serializable so rows can be edited in the inspector array.
        /// </summary>
        [Serializable]
        public struct SkinRarityProperties {
            public SkinRarity rarity;
            public Color color;
            public LocalizationKey localizationKey;
        }

        [SerializeField] private SkinRarityProperties[] _rarityProperties;

        public Color GetRarityColor(SkinRarity rarity)
        {
            if(_rarityProperties == null || _rarityProperties.Length == 0)
                return Color.white;

            foreach (var item in _rarityProperties)
            {
                if(item.rarity == rarity)
                    return item.color;
            }

            return Color.white;
        }

        public LocalizationKey GetRarityLocalizationKey(SkinRarity rarity)
        {
            if(_rarityProperties == null || _rarityProperties.Length == 0)
                return LocalizationKey.None;

            foreach (var item in _rarityProperties)
            {
                if(item.rarity == rarity)
                    return item.localizationKey;
            }

            return LocalizationKey.None;
        }
    }
}
