using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// A page of the menu's PageView, reached by the footer button of its id. Only the focused page is shown;
    /// the others stay active (their scripts run on, as their _isFocused checks expect), hidden through their CanvasGroup.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class Page : MonoBehaviour
    {
        [Tooltip("Index of the footer button that leads to this page.")]
        public int id;

        public PageView pageView;

        internal void Initialize(PageView view)
        {
            pageView = view;
            OnInitialize();
        }

        internal void Show()
        {
            SetVisible(true);
            OnFocused();
        }

        internal void Hide()
        {
            OnHide();
            SetVisible(false);
        }

        internal void SetVisible(bool visible)
        {
            CanvasGroup group = GetComponent<CanvasGroup>();
            group.alpha = visible ? 1f : 0f;
            group.interactable = visible;
            group.blocksRaycasts = visible;
        }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnFocused()
        {
        }

        protected virtual void OnHide()
        {
        }
    }
}
