/*
 * Grants a one-time gun skin the first time this gift is given, then pays a fixed currency amount
 * on every later grant. A PlayerPrefs integer flag records whether the skin was already given.
 * GiveReward finds the scene's PageView lazily, makes sure the flag exists, and branches on it.
 * The skin branch sets the flag to 1 last, after the popup is queued and the inventory page is
 * focused.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

[CreateAssetMenu(fileName="SGSecretGiftReward", menuName="Daily Reward/Spinny Gun Secret Reward", order=1)]
public class SGSecretGiftReward : DailyGiftReward {
    
    /// <summary>
    /// PlayerPrefs flag: 0 means the gun has not been given yet, and any other value means it has.
    /// </summary>
    private const string HAS_GUN_REWARD = "hasRewardGun";
    
    public SkinData skinToUnlock;
    
    /// <summary>
    /// Found with FindObjectOfType on the first GiveReward call. UnlockSkinAndGoToStore depends on
    /// it having been set there.
    /// </summary>
    private PageView _pageView;
    
    [SerializeField]
    private int _amount;
    
    [SerializeField]
    private string _sound;
    
    public int amount {
        get {
            return _amount;
        }
    }
    
    public override void GiveReward(int step) {
        if (_pageView == null) {
            _pageView = Object.FindObjectOfType<PageView>();
        }
        if (!PlayerPrefs.HasKey(HAS_GUN_REWARD)) {
            PlayerPrefs.SetInt(HAS_GUN_REWARD, 0);
        }
        if (PlayerPrefs.GetInt(HAS_GUN_REWARD) == 0) {
            UnlockSkinAndGoToStore();
        }
        else {
            GiveNormalReward();
        }
    }
    
    /// <summary>
    /// A missing key reads as 0, so this returns false before the first GiveReward call.
    /// </summary>
    public bool IsGunGiftRewarded() {
        return PlayerPrefs.GetInt(HAS_GUN_REWARD) != 0;
    }
    
    /// <summary>
    /// Adds the currency, then queues a popup showing the same amount. The sound plays only when a
    /// sound name is set.
    /// </summary>
    private void GiveNormalReward() {
        StatsManager.instance.AddCurrency(_amount);
        CurrencyPopup popup = PopupView.GetPopup<CurrencyPopup>();
        popup.SetAmount(_amount);
        PopupView.QueuePopup(popup);
        if (!string.IsNullOrEmpty(_sound)) {
            SoundManager.instance.PlaySfx(_sound);
        }
    }
    
    /// <summary>
    /// The skin is unlocked and selected before the popup is shown. The flag is written last, so
    /// every later GiveReward takes the currency branch.
    /// </summary>
    private void UnlockSkinAndGoToStore() {
        SkinManager.instance.UnlockSkin(skinToUnlock);
        SkinManager.instance.SetSelectedSkin(skinToUnlock);
        SGSkinPopup popup = PopupView.GetPopup<SGSkinPopup>();
        popup.SetParameters(skinToUnlock);
        PopupView.QueuePopup(popup);
        _pageView.Focus("SGInventoryPage");
        PlayerPrefs.SetInt(HAS_GUN_REWARD, 1);
    }
}
