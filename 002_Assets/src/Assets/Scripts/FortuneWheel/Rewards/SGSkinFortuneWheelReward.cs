/*
 * A skin reward that, after the base sound and unlock, makes the won skin the selected one, fills
 * the skin popup with it and shows it, and switches the page view to HomePage.
 */
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
[CreateAssetMenu(fileName = "SGSkinFortuneWheelReward", menuName = "SG/Fortune Wheel/Skin Reward", order = 1)]
public class SGSkinFortuneWheelReward : SkinFortuneWheelReward
{
    public override void Claim()
    {
        base.Claim();
        SkinManager.instance.SetSelectedSkin(_skin);

        SGSkinPopup skinPopup = PopupView.GetPopup<SGSkinPopup>();
        skinPopup.SetParameters(_skin);

        PopupView.ShowPopup<SGSkinPopup>();
        Object.FindObjectOfType<PageView>().Focus("HomePage");
    }
}
