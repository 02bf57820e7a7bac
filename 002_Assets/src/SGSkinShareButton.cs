using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGSkinShareButton : ShareButton
{
    protected SGSkinData _currentSkinData;

    protected override string GetText()
    {
        var rankString = string.Empty;
        var skin = _currentSkinData;
        if (skin != null)
        {
            switch (skin.Rarity)
            {
                case SkinRarity.Common:
                    rankString = SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.BallzRushShop_CommonBall);
                    break;
                case SkinRarity.Rare:
                    rankString = SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.BallzRushShop_RareBall);
                    break;
                case SkinRarity.Epic:
                    rankString = SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.BallzRushShop_EpicBall);
                    break;
                case SkinRarity.Secret:
                    rankString = SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.BallzRushShop_SecretBall);
                    break;
                case SkinRarity.Legendary:
                    rankString = SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.RARITY_LEGENDARY);
                    break;
                default:
                    rankString = SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.BallzRushShop_PremiumBall);
                    break;
            }
        }
        
        var vm = SingletonMB<ViralityManager>.instance;
        var msg = string.Format(SingletonMB<LocalizationManager>.instance.GetLocalizedString(_shareLocalizationKey),
            rankString,
            skin != null ? SingletonMB<LocalizationManager>.instance.GetLocalizedString(skin.displayNameKey) : string.Empty,
            vm.nonWsTitle, vm.storeUrl);

        return msg;
    }

    public void SetParameters(SGSkinData skinData)
    {
        _currentSkinData = skinData;
    }
}
