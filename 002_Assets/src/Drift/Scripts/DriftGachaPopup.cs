/*
 * Drift gacha reveal. SetParameters prepares the popup with a transparent image, then GachaAnim
 * cycles ticks skins through that image with growing delays and a tick sound, landing on a final
 * skin. That skin becomes the selected skin, and its rarity, if any, sets a localized, coloured
 * content text. The back button and main button stay disabled during the animation and are
 * restored at the end. Timings use real time, so the animation also plays while paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;
using CaldeLin;

public class DriftGachaPopup : GachaPopup
{
    [SerializeField]
    Image _image;

    [SerializeField]
    CanvasGroup _buttonCanvasGroup;

    [SerializeField]
    Image _glow;

    public override void SetParameters(SkinData unlockedSkin)
    {
        base.SetParameters(unlockedSkin);

        base.SetUIElementsActive(true, true, true, false);
        _image.transform.parent.gameObject.SetActive(true);

        // Alpha 0 keeps the image hidden until the animation sets it to white.
        _image.color = new Color(1, 1, 1, 0);
    }

    protected override IEnumerator GachaAnim(IEnumerator<SkinData> skinIterator, int ticks)
    {
        popupView.SetBackButtonActive(false);

        _buttonCanvasGroup.alpha = 0;
        _mainButton.interactable = false;
        _contentTextUI.text = string.Empty;
        _contentTextUI.canvasRenderer.SetAlpha(0);

        _titleTextUI.text = LocalizationManager.instance.GetLocalizedString(LocalizationKey.GACHA_WON_SOMETHING);
        _mainBtnText.text = LocalizationManager.instance.GetLocalizedString(LocalizationKey.BTN_CLAIM_AWESOME);

        yield return new WaitForSecondsRealtime(0.15f);

        _image.color = Color.white;

        var soundMgr = SoundManager.instance;
        for (int i = 0; i < ticks; ++i)
        {
            // The delay grows linearly with i/ticks: with 10 ticks, tick 0 waits 0.005 s, tick 5
            // waits 0.2025 s and tick 9 waits 0.3605 s.
            var delay = Mathf.Lerp(0.005f, 0.4f, (float)i / ticks);

            // The iterator must yield at least ticks items, each a DriftSkinData, because Current
            // is cast and dereferenced.
            skinIterator.MoveNext();

            DriftSkinData skinData = skinIterator.Current as DriftSkinData;

            _image.sprite = skinData.Sprite;

            soundMgr.PlaySfx("tick_gacha");

            yield return new WaitForSecondsRealtime(delay);
        }

        soundMgr.PlaySfx("unlock");

        // The last skin shown is the one selected.
        SkinManager.instance.SetSelectedSkin(skinIterator.Current);

        IRarityClassifiable rare = skinIterator.Current as IRarityClassifiable;

        if (rare != null)
        {
            SkinRarity rarity = rare.GetRarity();

            string line = "Common";

            switch (rarity)
            {
                case SkinRarity.Rare:
                    line = LocalizationManager.instance.GetLocalizedString(LocalizationKey.RARITY_RARE);
                    break;
                case SkinRarity.Epic:
                    line = LocalizationManager.instance.GetLocalizedString(LocalizationKey.RARITY_EPIC);
                    break;
                case SkinRarity.Legendary:
                    line = LocalizationManager.instance.GetLocalizedString(LocalizationKey.RARITY_LEGENDARY);
                    break;
                default:
                    line = LocalizationManager.instance.GetLocalizedString(LocalizationKey.RARITY_COMMON);
                    break;
            }

            _contentTextUI.text = line;
            _contentTextUI.color = RarityManager.instance.GetRarityColor(rarity);
        }
        else
        {
            _contentTextUI.text = string.Empty;
        }

        _contentTextUI.canvasRenderer.SetAlpha(1);

        _buttonCanvasGroup.alpha = 1;

        _mainButton.interactable = true;

        // Drops the base class's iterator reference once the reveal is done.
        _skinterator = null;

        popupView.SetBackButtonActive(true);
    }

    public override void OnClose()
    {
        // Resets the white colour that the rarity colour replaced.
        _contentTextUI.color = Color.white;
    }
}
