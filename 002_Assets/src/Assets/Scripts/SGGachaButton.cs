using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;


/// <summary>
/// Override GachaButton class for SketchGun.
///
/// This gacha button displays the corresponding gacha popup.
/// </summary>
public sealed class SGGachaButton : GachaButton<SGGachaPopup>
{
    #region Private Serialized Fields

    [SerializeField]
    private CanvasGroup _canvasGroup;

    /// <summary>Save for knowing which gatcha skin we need to unlock</summary>
    private const string INITIAL_GACHA_STEPS = "initialGachaSteps";

    /// <summary>Skins possibly unlocked by the first gacha.</summary>
    [SerializeField]
    private List<SkinData> _firstGatchaSkinPossibilities;
    /// <summary>Skins possibly unlocked by the second gacha.</summary>
    [SerializeField]
    private List<SkinData> _secondGatchaSkinPossibilities;

    #endregion

    #region Private Methods

    // Initialize the gacha steps save if it doesn't exist yet.
    protected override void Awake()
    {
        base.Awake();

        // Step 0 draws from the first pool, 1 from the second, and any other value from the
        // regular pool. It is set to 0 only when missing, so the sequence runs once per save.
        if (!PlayerPrefs.HasKey(INITIAL_GACHA_STEPS))
            PlayerPrefs.SetInt(INITIAL_GACHA_STEPS, 0);
    }

    protected override  void OnVisibilityUpdated(bool isAvailable)
    {
        // Make the gacha button transparent if it's not available.
        _canvasGroup.alpha = isAvailable ? 1.0f : 0.5f;
    }

    protected override void OnPressed()
    {
        SkinData skinUnlocked;

        // The first press unlocks a skin from the first pool, the second one from the second pool.
        if (PlayerPrefs.GetInt(INITIAL_GACHA_STEPS) == 0)
        {
            skinUnlocked = GetFirstGatchaSkin();
        }
        else if (PlayerPrefs.GetInt(INITIAL_GACHA_STEPS) == 1)
        {
            skinUnlocked = GetSecondGatchaSkin();
         }
         // Else we unlock a random skin from this chest gacha skin pool.
         else
         {
            skinUnlocked = GetRegularGatchaSkin();
         }
 
         UpdateVisibility();
 
         // A null result shows no popup.
         if (skinUnlocked != null)
         {
             SGGachaPopup popup = PopupView.GetPopup<SGGachaPopup>();
             popup.SetParameters(skinUnlocked);
             PopupView.ShowPopup<SGGachaPopup>();
         }
    }

    private SkinData GetFirstGatchaSkin()
    {
        // Don't unlock dupplicate, by removing this skin from the selectable pool if already unlock.
        int rand = Random.Range(0, _firstGatchaSkinPossibilities.Count);

        // Owned skins are removed from the pool list for this instance, and the draw repeats until
        // it finds an unowned skin.
        while (SkinManager.IsSkinUnlockedInSave(_firstGatchaSkinPossibilities[rand]))
        {
            _firstGatchaSkinPossibilities.RemoveAt(rand);

            // Shouldn't happen.
            if (_firstGatchaSkinPossibilities.Count <= 0)
            {   
                Debug.Log("Error, not enough first gatcha skins.");
                
                PlayerPrefs.SetInt(INITIAL_GACHA_STEPS, 1);
                return GetSecondGatchaSkin();
            }

            rand = Random.Range(0, _firstGatchaSkinPossibilities.Count);
        }

        // Set skin as discovered by overriding unlockskin
        SkinManager.instance.UnlockSkin(_firstGatchaSkinPossibilities[rand], false);

        // The step is saved only after the skin is unlocked.
        PlayerPrefs.SetInt(INITIAL_GACHA_STEPS, 1);

        return _firstGatchaSkinPossibilities[rand];
    }

    private SkinData GetSecondGatchaSkin()
    {
        int rand = Random.Range(0, _secondGatchaSkinPossibilities.Count);

        while (SkinManager.IsSkinUnlockedInSave(_secondGatchaSkinPossibilities[rand]))
        {
            _secondGatchaSkinPossibilities.RemoveAt(rand);

            // Shouldn't happen.
            if (_secondGatchaSkinPossibilities.Count <= 0)
            {
                Debug.Log("Error, not enough second gatcha skins.");
                
                // Same fallback one step later: the step moves to 2 and a regular skin is drawn.
                PlayerPrefs.SetInt(INITIAL_GACHA_STEPS, 2);
                return GetRegularGatchaSkin();
            }

            rand = Random.Range(0, _secondGatchaSkinPossibilities.Count);
        }

        // Set skin as discovered by overriding unlockskin
        SkinManager.instance.UnlockSkin(_secondGatchaSkinPossibilities[rand], false);

        PlayerPrefs.SetInt(INITIAL_GACHA_STEPS, 2);

        return _secondGatchaSkinPossibilities[rand];
    }

    /// <summary>
    /// Default behaviour for GachaButton
    /// </summary>
    /// <returns></returns>
    private SkinData GetRegularGatchaSkin()
    {
        // _poolName comes from the base GachaButton.
        return SkinManager.instance.UnlockRandomSkin(_poolName, false);
    }

    #endregion
}
