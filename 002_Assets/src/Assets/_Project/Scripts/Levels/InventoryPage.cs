/*
 * Lists one category's skin items, each button asking SkinManager to select its skin. The
 * selection frame and lock icons follow SkinManager's onSkinSelected and onSkinUnlocked events,
 * not the presses. OnInitialize builds and wires the items and subscribes, OnDestroy unsubscribes,
 * and Start scrolls the selected item into view.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Page listing the skins of a category: pressing one selects it (a locked one is only shown).
    /// </summary>
    public class InventoryPage : Page
    {
        #region Serialized Fields
        [SerializeField][Tooltip("Category of the skins listed.")]
        protected string _category = "Default";
        [SerializeField]
        protected SkinItemView _skinItemPrefab;
        [SerializeField][Tooltip("Frame shown on the selected item.")]
        protected Transform _itemSelection;
        [SerializeField]
        protected ScrollRect _scrollRect;
        #endregion

        #region Methods
        /// <summary>
        /// The vertical normalized position of the scroll rect that brings the item to the middle of its view.
        /// </summary>
        public static float GetNormalizedPosition(Transform item, ScrollRect scrollRect)
        {
            RectTransform content = scrollRect.content;
            Rect view = ((RectTransform)scrollRect.transform).rect;
            Rect contentRect = content.rect;
            // Height the content can move past the view; when it fits, nothing scrolls and the
            // top, 1, is returned.
            float scrollable = contentRect.height - view.height;
            if (scrollable <= 0f)
            {
                return 1f;
            }

            // Distance from the content's top edge down to the item's pivot, both in the content's
            // local space.
            float fromTop = contentRect.y + contentRect.height - content.InverseTransformPoint(item.position).y;
            // Offset putting the item at the view's middle, as a fraction of the scrollable
            // height, flipped since 1 is the top. Content 1000, view 400: scrollable 600; an item
            // 500 down gives (500 - 200) / 600 = 0.5; one 100 down clamps to 0 and returns 1.
            return 1f - Mathf.Clamp01((fromTop - view.height / 2f) / scrollable);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Items must exist before the loop below, which wires only the items present now.
            OnPopulateWithItems();
            foreach (SkinItemView item in GetComponentsInChildren<SkinItemView>(true))
            {
                item.GetComponent<Button>().onClick.AddListener(() => OnItemPressed(item));
            }

            SkinManager.onSkinUnlocked += OnSkinUnlocked;
            SkinManager.onSkinSelected += OnSelectedSkinChanged;
            // Puts the frame on the saved selection at once, before any event.
            OnSelectedSkinChanged(SkinManager.instance.GetSelectedSkin(_category), _category);
        }

        protected virtual void Start()
        {
            // Centers the scroll view on each item holding the selected skin.
            SkinData selectedSkin = SkinManager.instance.GetSelectedSkin(_category);
            foreach (SkinItemView item in GetComponentsInChildren<SkinItemView>(true))
            {
                if (item.data == selectedSkin)
                {
                    CenterOnItem(item.transform);
                }
            }
        }

        protected virtual void OnDestroy()
        {
            SkinManager.onSkinUnlocked -= OnSkinUnlocked;
            SkinManager.onSkinSelected -= OnSelectedSkinChanged;
        }

        protected void CenterOnItem(Transform item)
        {
            _scrollRect.verticalNormalizedPosition = GetNormalizedPosition(item, _scrollRect);
        }

        /// <summary>
        /// Creates the items of the page.
        /// </summary>
        protected virtual void OnPopulateWithItems()
        {
        }

        /// <summary>
        /// Called once the item's skin is the selected one, pressed here or selected elsewhere (a locked skin is shown but not saved as selected).
        /// </summary>
        protected virtual void OnSkinSelected(SkinItemView item)
        {
            // As the item's child at its origin, the frame moves with it while the list scrolls.
            _itemSelection.SetParent(item.transform, false);
            _itemSelection.localPosition = Vector3.zero;
        }

        private void OnItemPressed(SkinItemView item)
        {
            SkinManager.instance.SetSelectedSkin(item.data);
        }

        /// <summary>
        /// Matches items by skin; each one holding it gets OnSkinSelected.
        /// </summary>
        private void OnSelectedSkinChanged(SkinData skin, string skinCategory)
        {
            foreach (SkinItemView item in GetComponentsInChildren<SkinItemView>(true))
            {
                if (item.data == skin)
                {
                    OnSkinSelected(item);
                }
            }
        }

        private void OnSkinUnlocked(SkinData skin, bool isGacha)
        {
            foreach (SkinItemView item in GetComponentsInChildren<SkinItemView>(true))
            {
                if (item.data == skin)
                {
                    item.RefreshLockStatus();
                }
            }
        }
        #endregion
    }
}
