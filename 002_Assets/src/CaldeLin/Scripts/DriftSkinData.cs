/*
 * A sprite skin for SpriteRenderers that exposes its rarity. A comparer in the same namespace
 * orders these skins by rarity.
 */
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

namespace CaldeLin
{
    [CreateAssetMenu(fileName = "Skin", menuName = "Drift/Skin", order = 1)]
    public class DriftSkinData : SkinData, IRarityClassifiable
    {
        public Sprite Sprite;
        public SkinRarity Rarity;

        /// <summary>
        /// The renderer must be a SpriteRenderer, otherwise the cast yields null and the assignment
        /// throws.
        /// </summary>
        public override void Apply(Renderer renderer)
        {
            SpriteRenderer spriteRenderer = (renderer as SpriteRenderer);
            spriteRenderer.sprite = Sprite;
        }

        public SkinRarity GetRarity()
        {
            return Rarity;
        }
    }

    public class SkinDataComparer : System.Collections.IComparer
    {
        /// <summary>
        /// Clamps the rarity difference to -1, 0 or 1. For example, 0 against 2 gives -2, which
        /// becomes -1.
        /// </summary>
        public int Compare(object x, object y)
        {
            return Mathf.Clamp((int)((DriftSkinData)x).Rarity - (int)((DriftSkinData)y).Rarity, -1, 1);
        }
    }
}
