using UnityEngine;

namespace TORDATRA.TelbetorStarterKit {
    /// <summary>
    /// Base class for all skin related data.
    /// </summary>
    public abstract class SkinData : ScriptableObject {
        /// <summary>
        /// Forms the save key "SKIN_" + id. Ids must be unique, and renaming one loses its saved
        /// unlock state.
        /// </summary>
        [ContextMenuItem("Use Asset Name for Id", nameof(SetIdFromAssetName))]
        public string id = "skin";

        [Tooltip("Category of the skin (in case we have multiple skin categories such (avatar, background...).")]
        public string category = "Default";
        
        /// <summary>
        /// An empty pool keeps the skin out of every SkinManager pool and gacha.
        /// </summary>
        [Tooltip("Name of the gacha pool the skin belongs to.")]
        public string pool = "Default";
        
        [Tooltip("Order in which the skin is shown in the inventory (lower is first).")]
        public int order;

        /// <summary>
        /// The weight of the skin data : used for random pick.
        /// </summary>
        [Tooltip("The weight of the skin data : used for random pick.")]
        public float weight = 1.0f;

        /// <summary>
        /// Is the skin unlocked ?
        /// </summary>
        public bool isUnlocked { get; private set; }

        /// <summary>
        /// Checks if the skin is unlocked by the PlayerPrefs and update the skin unlocked status as cache.
        /// </summary>
        public void UpdateUnlockedStatus() {
            // Cached value. It goes stale until refreshed, which SkinManager does on every lock
            // and unlock.
            isUnlocked = SkinManager.IsSkinUnlockedInSave(this);
        }


        /// <summary>
        /// Reads the save when the asset loads, so the cache is set before any manager uses it.
        /// </summary>
        protected virtual void OnEnable() {
            UpdateUnlockedStatus();
        }


        protected void SetIdFromAssetName() {
            id = name;
        }
        
        /// <summary>
        /// Apply the skin to the given renderer.
        /// </summary>
        /// <param name="renderer">The renderer to apply the skin to.</param>
        public abstract void Apply(Renderer renderer);
    }
}
