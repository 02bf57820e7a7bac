using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

/// <summary>
/// Gacha popup for Spinny Gun: the guns of the roll go by with their picture and name.
/// </summary>
public sealed class SGGachaPopup : GachaPopup
{
    [SerializeField] private Image _gunImage;
    [SerializeField] private Text _gunName;

    protected override void ShowSkin(SkinData skin)
    {
        var gun = (SGSkinData)skin;
        _gunImage.sprite = gun.sprite;
        _gunName.text = LocalizationManager.instance.GetLocalizedString(gun.displayNameKey);
    }
}
