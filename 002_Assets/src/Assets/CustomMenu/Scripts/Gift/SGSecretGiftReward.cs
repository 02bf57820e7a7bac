[UnityEngine.CreateAssetMenuAttribute(fileName="SGSecretGiftReward", menuName="Daily Reward/Spinny Gun Secret Reward", order=1)]
public class SGSecretGiftReward : TORDATRA.TelbetorStarterKit.DailyGiftReward {
    
    private const string HAS_GUN_REWARD = "hasRewardGun";
    
    public TORDATRA.TelbetorStarterKit.SkinData skinToUnlock;
    
    private TORDATRA.TelbetorStarterKit.PageView _pageView;
    
    private TORDATRA.TelbetorStarterKit.InventoryPage _inventoryPage;
    
    [UnityEngine.SerializeField()]
    private int _amount;
    
    [UnityEngine.SerializeField()]
    private string _sound;
    
    public int amount {
        get {
            return this._amount;
        }
    }
    
    public override void GiveReward(int step) {
        if ((this._pageView == null)) {
            this._pageView = UnityEngine.Object.FindObjectOfType<TORDATRA.TelbetorStarterKit.PageView>();
        }
        if ((UnityEngine.PlayerPrefs.HasKey(HAS_GUN_REWARD) == false)) {
            UnityEngine.PlayerPrefs.SetInt(HAS_GUN_REWARD, 0);
        }
        if ((UnityEngine.PlayerPrefs.GetInt(HAS_GUN_REWARD) == 0)) {
            this.UnlockSkinAndGoToStore();
        }
        else {
            this.GiveNormalReward();
        }
    }
    
    public bool IsGunGiftRewarded() {
        return (UnityEngine.PlayerPrefs.GetInt(HAS_GUN_REWARD) != 0);
    }
    
    private void GiveNormalReward() {
        TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.StatsManager>.instance.AddCurrency(this._amount);
        TORDATRA.TelbetorStarterKit.CurrencyPopup popup = TORDATRA.TelbetorStarterKit.PopupView.GetPopup<TORDATRA.TelbetorStarterKit.CurrencyPopup>();
        popup.SetAmount(this._amount);
        TORDATRA.TelbetorStarterKit.PopupView.QueuePopup(popup);
        if ((string.IsNullOrEmpty(this._sound) == false)) {
            TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.SoundManager>.instance.PlaySfx(this._sound);
        }
    }
    
    private void UnlockSkinAndGoToStore() {
        TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.SkinManager>.instance.UnlockSkin(this.skinToUnlock);
        TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.SkinManager>.instance.SetSelectedSkin(this.skinToUnlock);
        SGSkinPopup popup = TORDATRA.TelbetorStarterKit.PopupView.GetPopup<SGSkinPopup>();
        popup.SetParameters(this.skinToUnlock);
        TORDATRA.TelbetorStarterKit.PopupView.QueuePopup(popup);
        this._pageView.Focus("SGInventoryPage");
        UnityEngine.PlayerPrefs.SetInt(HAS_GUN_REWARD, 1);
    }
}
