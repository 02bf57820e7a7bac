/*
 * A component holding a rarity and a container transform, both set in the Inspector.
 */
using UnityEngine;

namespace  TORDATRA.TelbetorStarterKit
{

    public class BossRarityContainer : MonoBehaviour
    {
        [SerializeField]
        public SkinRarity bossRarity;

        [SerializeField]
        public Transform _bossContainer;
    }
}
