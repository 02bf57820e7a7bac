using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// An item of the inventory: shows its skin and whether it is locked. Its Button is wired by the inventory.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class SkinItemView : MonoBehaviour
    {
        [SerializeField][Tooltip("Renderer the skin is applied to.")]
        private Renderer _skinRenderer;
        [SerializeField][Tooltip("Shown while the skin is locked.")]
        private GameObject _lock;

        public SkinData data;

        public void Init(SkinData skin)
        {
            data = skin;
            name = skin.id;
            skin.Apply(_skinRenderer);
            RefreshLockStatus();
        }

        public virtual void RefreshLockStatus()
        {
            _lock.SetActive(!data.isUnlocked);
        }
    }
}
