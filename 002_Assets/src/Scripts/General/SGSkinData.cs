[UnityEngine.CreateAssetMenuAttribute(fileName="Skin", menuName="SG/Skin", order=1)]
public class SGSkinData : TORDATRA.TelbetorStarterKit.SkinData, TORDATRA.TelbetorStarterKit.IRarityClassifiable {
    
    public LocalizationKey displayNameKey;

    public float fireRate;

    public GunData gunData;

    public LocalizationKey unlockConditionKey = LocalizationKey.CHEST_REWARD_UNLOCK_STANDARD;

    public UnityEngine.Sprite sprite;

    public TORDATRA.TelbetorStarterKit.SkinRarity Rarity;

    public string[] unlockConditionArguments;
    
    public override void Apply(UnityEngine.Renderer renderer) {
        UnityEngine.SpriteRenderer spriteRenderer = (renderer as UnityEngine.SpriteRenderer);
        spriteRenderer.sprite = this.sprite;
    }
    
    public TORDATRA.TelbetorStarterKit.SkinRarity GetRarity() {
        return this.Rarity;
    }
}
