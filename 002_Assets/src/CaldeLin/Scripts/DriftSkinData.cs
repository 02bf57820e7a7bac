using System.Collections.Generic;
using UnityEngine;

namespace CaldeLin
{
    [CreateAssetMenu(fileName = "Skin", menuName = "Drift/Skin", order = 1)]
    public class DriftSkinData : TORDATRA.TelbetorStarterKit.SkinData, TORDATRA.TelbetorStarterKit.IRarityClassifiable
    {
        public Sprite Sprite;
        public TORDATRA.TelbetorStarterKit.SkinRarity Rarity;

        public override void Apply(Renderer renderer)
        {
            SpriteRenderer spriteRenderer = (renderer as SpriteRenderer);
            spriteRenderer.sprite = Sprite;
        }

        public TORDATRA.TelbetorStarterKit.SkinRarity GetRarity()
        {
            return Rarity;
        }
    }

    public class SkinDataComparer : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            return Mathf.Clamp((int)((DriftSkinData)x).Rarity - (int)((DriftSkinData)y).Rarity, -1, 1);
        }
    }
}
