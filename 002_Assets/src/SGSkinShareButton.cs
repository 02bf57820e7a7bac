/*
 * Builds a skin's share message. The skin's rarity is mapped to a localized rank label, and the
 * share string is formatted with rank, skin name, nonWsTitle and store URL as arguments 0 to 3.
 * SetParameters supplies the skin. Without one, both rank and name are empty.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGSkinShareButton : ShareButton
{
    protected SGSkinData _currentSkinData;

    protected override string GetText()
    {
        // Stays empty when no skin has been set.
        var rankString = string.Empty;
        var skin = _currentSkinData;
        if (skin != null)
        {
            switch (skin.Rarity)
            {
                case SkinRarity.Common:
                    rankString = LocalizationManager.instance.GetLocalizedString(LocalizationKey.BallzRushShop_CommonBall);
                    break;
                case SkinRarity.Rare:
                    rankString = LocalizationManager.instance.GetLocalizedString(LocalizationKey.BallzRushShop_RareBall);
                    break;
                case SkinRarity.Epic:
                    rankString = LocalizationManager.instance.GetLocalizedString(LocalizationKey.BallzRushShop_EpicBall);
                    break;
                case SkinRarity.Secret:
                    rankString = LocalizationManager.instance.GetLocalizedString(LocalizationKey.BallzRushShop_SecretBall);
                    break;
                case SkinRarity.Legendary:
                    rankString = LocalizationManager.instance.GetLocalizedString(LocalizationKey.RARITY_LEGENDARY);
                    break;
                default:
                    // Any rarity not listed above gets the premium label.
                    rankString = LocalizationManager.instance.GetLocalizedString(LocalizationKey.BallzRushShop_PremiumBall);
                    break;
            }
        }
        
        var vm = ViralityManager.instance;
        // The localized share string must contain placeholders {0} to {3} for these four values.
        return string.Format(LocalizationManager.instance.GetLocalizedString(_shareLocalizationKey),
            rankString,
            skin != null ? LocalizationManager.instance.GetLocalizedString(skin.displayNameKey) : string.Empty,
            vm.nonWsTitle, vm.storeUrl);
    }

    public void SetParameters(SGSkinData skinData)
    {
        _currentSkinData = skinData;
    }
}
