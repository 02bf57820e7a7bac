/*
 * Presents a newly obtained skin. SetParameters stores the skin, and OnShow localizes the texts,
 * marks the skin as selected and calls ShowSkin. ShowSkin destroys the particles left from a
 * previous display, shows the sprite and plays the unlock sound. For skins that expose a rarity,
 * it also colors the text and background and spawns the particle prefab that matches that rarity.
 * OnClose restores the text color and hides the background and the share button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGSkinPopup : Popup
{
    protected SkinData _skinToUnlock;

    [SerializeField] protected Image _image;
    [SerializeField] protected Image _rarityColor;
    [SerializeField] protected Mask _mask;
    [SerializeField] private Transform _parentParticules;
    [SerializeField] protected GameObject _gatcha;
    [SerializeField] private Image _gunBackground = default;
    [SerializeField] private GameObject _shareButton = null;
    [SerializeField] private SGSkinShareButton _sgSkinShareButton = null;

    /// <summary>
    /// The list is static, so particles spawned by any instance are tracked in one list and are
    /// destroyed on the next display by whichever instance shows.
    /// </summary>
    public static List<GameObject> _instantiatedParticles = new List<GameObject>();

    /// <summary>
    /// An Inspector pairing of a rarity with the particle prefab that is spawned for skins of that
    /// rarity.
    /// </summary>
    [Serializable]
    public class ParticulesPerRarity
    {
        [SerializeField] private SkinRarity _rarity = default;
        [SerializeField] protected GameObject _particulePrefab = default;

        public SkinRarity Rarity { get { return _rarity; } }
        public GameObject ParticulePrefab { get { return _particulePrefab; } }
    }

    [SerializeField]
    private List<ParticulesPerRarity> _rarityParticules = new List<ParticulesPerRarity>();

    /// <summary>
    /// Call this before the popup is shown, because OnShow and ShowSkin both read the stored skin.
    /// </summary>
    public virtual void SetParameters(SkinData unlockedSkin)
    {
        _skinToUnlock = unlockedSkin;
    }

    protected override void OnShow()
    {
        SetUIElementsActive(true, true, true, false);

        _shareButton.SetActive(true);
        _sgSkinShareButton.SetParameters(_skinToUnlock as SGSkinData);
        // Forces every canvas to rebuild its layout now, instead of at the end of the frame, right
        // after the share button is activated.
        Canvas.ForceUpdateCanvases();

        _titleTextUI.text = LocalizationManager.instance.GetLocalizedString(LocalizationKey.BallzRushShop_NewBall);
        _mainBtnText.text = LocalizationManager.instance.GetLocalizedString(LocalizationKey.BallzRushShop_Use);

        _image.transform.parent.gameObject.SetActive(true);

        _image.color = new Color(1, 1, 1, 1);
        _gatcha.SetActive(true);
        _mask.enabled = false;
        _rarityColor.enabled = false;

        // The skin becomes the selected one as soon as the popup shows, not when the main button
        // is pressed.
        SkinManager.instance.SetSelectedSkin(_skinToUnlock);

        ShowSkin(_skinToUnlock, true);
    }

    /// <summary>
    /// Passing withParticles as false only skips spawning new particles; the old ones are still
    /// destroyed first. DestroyImmediate removes them within this call, so they never overlap with
    /// the new ones.
    /// </summary>
    protected virtual void ShowSkin(SkinData skin, bool withParticles = true)
    {
        foreach (GameObject particles in _instantiatedParticles)
        {
            DestroyImmediate(particles);
        }
        _instantiatedParticles.Clear();

        var spinnySkin = skin as SGSkinData;
        _image.sprite = spinnySkin.sprite;
        SoundManager.instance.PlaySfx("unlock");

        if (skin is IRarityClassifiable)
        {
            var skinWithRarity = skin as IRarityClassifiable;
            var skinRarity = skinWithRarity.GetRarity();
            _contentTextUI.text = LocalizationManager.instance.GetLocalizedString(RarityManager.instance.GetRarityLocalizationKey(skinRarity));
            _contentTextUI.color = RarityManager.instance.GetRarityColor(skinRarity);
            _gunBackground.color = _contentTextUI.color;

            if (withParticles)
            {
                // Null entries are skipped, and the break means only the first entry with a
                // matching rarity is spawned. If no entry matches, no particles appear.
                foreach (var particulesPerRarity in _rarityParticules)
                {
                    if (particulesPerRarity != null && particulesPerRarity.Rarity == skinRarity)
                    {
                        var g = Instantiate(particulesPerRarity.ParticulePrefab, _parentParticules);

                        // hard reset all the particules
                        if (g != null)
                        {
                            g.transform.localPosition = Vector3.zero;
                        }

                        _instantiatedParticles.Add(g);
                        break;
                    }
                }
            }
        }
        else
        {
            // A skin without a rarity gets an empty content text, while the text and background
            // keep whatever colors they last had.
            _contentTextUI.text = string.Empty;
        }

        _gunBackground.gameObject.SetActive(true);
    }

    public override void OnClose()
    {
        _contentTextUI.color = Color.white;
        _gunBackground.gameObject.SetActive(false);
        _shareButton.SetActive(false);
    }
}
