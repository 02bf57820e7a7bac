/*
 * A gun skin asset carrying localization keys, fire rate, gun data, unlock arguments and rarity.
 * Applying it sets its sprite on a SpriteRenderer.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

[CreateAssetMenu(fileName="Skin", menuName="SG/Skin", order=1)]
public class SGSkinData : SkinData, IRarityClassifiable {
    
    public LocalizationKey displayNameKey;

    public float fireRate;

    public GunData gunData;

    public LocalizationKey unlockConditionKey = LocalizationKey.CHEST_REWARD_UNLOCK_STANDARD;

    public Sprite sprite;

    public SkinRarity Rarity;

    public string[] unlockConditionArguments;
    
    /// <summary>
    /// Any renderer that is not a SpriteRenderer becomes null after the cast and makes the
    /// assignment throw.
    /// </summary>
    public override void Apply(Renderer renderer) {
        SpriteRenderer spriteRenderer = (renderer as SpriteRenderer);
        spriteRenderer.sprite = sprite;
    }
    
    public SkinRarity GetRarity() {
        return Rarity;
    }
}
