using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// A view listing skins: pressing one selects it (a locked one is only shown).
    /// </summary>
    public class StoreView : View
    {
        [SerializeField]
        protected SkinItemView _skinItemPrefab;
        [SerializeField][Tooltip("Frame shown on the selected item.")]
        protected Transform _itemSelection;

        protected override void OnInitialize()
        {
            // Populates first so that created items also get listeners. The true argument includes
            // inactive children.
            OnPopulateWithItems();
            foreach (SkinItemView item in GetComponentsInChildren<SkinItemView>(true))
            {
                // A C# foreach gives each pass a new item, so each button selects its own skin.
                item.GetComponent<Button>().onClick.AddListener(() => OnItemPressed(item));
            }
        }

        /// <summary>
        /// Creates the items of the view.
        /// </summary>
        protected virtual void OnPopulateWithItems()
        {
        }

        /// <summary>
        /// Called once the pressed skin is the selected one.
        /// </summary>
        protected virtual void OnSkinSelected(SkinItemView item)
        {
            _itemSelection.SetParent(item.transform, false);
            _itemSelection.localPosition = Vector3.zero;
        }

        private void OnItemPressed(SkinItemView item)
        {
            // The selection is stored before the frame moves, so overrides of OnSkinSelected see
            // it already set.
            SkinManager.instance.SetSelectedSkin(item.data);
            OnSkinSelected(item);
        }
    }
}
