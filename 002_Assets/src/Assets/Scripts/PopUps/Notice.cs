using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// A source of toasts: it hands the texts to show to its NoticeView, which shows them one after the other.
    /// </summary>
    public class Notice : MonoBehaviour
    {
        [SerializeField] protected NoticeView _noticeView;

        [Tooltip("Seconds each of this notice's texts stays on screen.")]
        public float duration = 2f;

        private void Awake()
        {
            OnAwake();
        }

        protected virtual void OnAwake()
        {
        }
    }
}
