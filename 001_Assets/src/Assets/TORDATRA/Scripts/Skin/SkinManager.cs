using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit {
    /// <summary>
    /// Main manager for skins.
    /// </summary>
    public class SkinManager : SingletonMB<SkinManager> {
        private const string DEFAULT_POOL_NAME = "Default";
        
        private const string SKIN_SAVE_PREFIX = "SKIN_";

        /// <summary>
        /// Selection keys are formatted "{0}_{1}", so category "Default" becomes "SEL__Default".
        /// </summary>
        private const string SELECTED_SKIN_PREFIX = "SEL_";
        public delegate void OnSkinUnlocked(SkinData unlockedSkin, bool isGacha);

        /// <summary>
        /// Static events keep their subscribers regardless of which SkinManager instance raises
        /// them.
        /// </summary>
        public static event OnSkinUnlocked onSkinUnlocked;

        public delegate void OnSkinLocked(SkinData lockedSkin);

        public static event OnSkinLocked onSkinLocked;

        public delegate void OnSkinSelected(SkinData selectedSkin, string skinCategory);

        public static event OnSkinSelected onSkinSelected;
        /// <summary>
        /// Object for the gacha price per pool.
        /// </summary>
        [Serializable]
        public struct GachaPrice {
            public string poolName;
            public int price;
        }

        [SerializeField][Tooltip("All the skins used in the game should be referenced here (even if it's not in a gacha).")]
        private SkinData[] _usedSkins;

        [SerializeField] private SkinData[] _defaultUnlockedSkins;

        /// <summary>
        /// The default configuration charges 200 for the "Default" pool.
        /// </summary>
        [SerializeField] private GachaPrice[] _gachaPrices = new GachaPrice[] {
            new GachaPrice {
                poolName = DEFAULT_POOL_NAME,
                price = 200,
            }
        };
        
        /// <summary>
        /// Pool map per name.
        /// </summary>
        private Dictionary<string, SkinPool> _skinPoolMap = new Dictionary<string, SkinPool>();

        /// <summary>
        /// Gacha price map per pool name.
        /// </summary>
        private Dictionary<string, int> _gachaPriceMap = new Dictionary<string, int>();

        /// <summary>
        /// Defaults are saved as unlocked before pools are built, so SkinPool.Init counts them as
        /// unlocked.
        /// </summary>
        protected override void OnAwake() {
            for (int i = 0; i < _defaultUnlockedSkins.Length; i++)
            {
                SkinData skin = _defaultUnlockedSkins[i];
                SetSkinUnlocked(skin);

                var key = string.Format("{0}_{1}", SELECTED_SKIN_PREFIX, skin.category);

                // A default is selected only when its category has no saved selection. With
                // several defaults in one category, the first one wins.
                string savedSkin = PlayerPrefs.GetString(key, null);
                
                if (string.IsNullOrEmpty(savedSkin))
                    SetSelectedSkin(skin);

            }
            
            // We build the dictionary of each skin by pool name
            for (int i = 0; i < _usedSkins.Length; i++) {
                SkinData skin = _usedSkins[i];
                // Skins with no pool are skipped. They stay unlockable manually but never appear
                // in a gacha.
                if (string.IsNullOrEmpty(skin.pool)) {
                    continue;
                }

                if (!_skinPoolMap.ContainsKey(skin.pool)) {
                    // Capacity is the full used-skins count, an upper bound for any single pool.
                    _skinPoolMap.Add(skin.pool, new SkinPool() {
                        name = skin.pool,
                        skins = new List<SkinData>(_usedSkins.Length),
                    });
                }

                _skinPoolMap[skin.pool].skins.Add(skin);
            }

            //We build for each pool the locked/unlocked skin lists to be able to pick a locked skin
            foreach (var pool in _skinPoolMap) {
                pool.Value.Init();
            }
            
            // We build the map of gacha price by pool
            for (int i = 0; i < _gachaPrices.Length; i++) {
                // Pool names must be unique here. Add throws on a duplicate.
                _gachaPriceMap.Add(_gachaPrices[i].poolName, _gachaPrices[i].price);
            }
        }

        /// <summary>
        /// Get the amount of locked skins for the pool with given name.
        /// </summary>
        /// <param name="poolName">Name of the pool.</param>
        /// <returns>A positive integer if the pool exists, -1 otherwise.</returns>
        public int GetLockedSkinsCount(string poolName = DEFAULT_POOL_NAME) {
            // Unknown pools log an error and return -1.
            if (_skinPoolMap.ContainsKey(poolName)) {
                return _skinPoolMap[poolName].lockedCount;
            }
            
            Debug.LogError("Dico dont contain " + poolName);
            return -1;
        }

        /// <summary>
        /// Get the amount of unlocked skins for the pool with given name.
        /// </summary>
        /// <param name="poolName">Name of the pool.</param>
        /// <returns>A positive integer if the pool exists, -1 otherwise.</returns>
        public int GetUnlockedSkinsCount(string poolName = DEFAULT_POOL_NAME) {
            if (_skinPoolMap.ContainsKey(poolName)) {
                return _skinPoolMap[poolName].unlockedCount;
            }
            
            Debug.LogError("Dico dont contain " + poolName);
            return -1;
        }

        /// <summary>
        /// Get the amount of unlocked skins.
        /// </summary>
        /// <returns>A positive integer.</returns>
        public int GetAllUnlockedSkinsCount() {
            int unlockedSkins = 0;
            foreach (var pool in _skinPoolMap) {
                unlockedSkins += pool.Value.unlockedCount;
            }
            
            return unlockedSkins;
        }

        /// <summary>
        /// Get the amount of skins in the pool with given name.
        /// </summary>
        /// <param name="poolName">Name of the pool.</param>
        /// <returns>A positive integer if the pool exists, -1 otherwise.</returns>
        public int GetSkinsCount(string poolName = DEFAULT_POOL_NAME) {
            if (_skinPoolMap.ContainsKey(poolName)) {
                return _skinPoolMap[poolName].count;
            }
            
            Debug.LogError("Dico dont contain " + poolName);
            return -1;
        }

        /// <summary>
        /// Get all the skins of a pool.
        /// </summary>
        /// <param name="poolName">Name of the pool.</param>
        /// <returns>All the skins of the pool.</returns>
        public IList<SkinData> GetSkins(string poolName = DEFAULT_POOL_NAME) {
            // Returns the pool's live list, not a copy.
            return _skinPoolMap[poolName].skins;
        }

        /// <summary>
        /// Get the skin with the given name.
        /// </summary>
        /// <param name="name">Name of the skin.</param>
        /// <param name="poolName">Name of the pool.</param>
        /// <typeparam name="T">Type of the skin data.</typeparam>
        /// <returns></returns>
        public T GetSkin<T>(string name, string poolName = null) where T : SkinData {
            // Matches the asset name, not id. A null poolName searches all used skins. An unknown
            // pool throws.
            IList<SkinData> lookUpList = poolName != null ? _skinPoolMap[poolName].skins : _usedSkins;
            for (int i = 0; i < lookUpList.Count; i++) {
                if (lookUpList[i].name.Equals(name)) {
                    return lookUpList[i] as T;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a list containing the locked cached skins from the pool with given name.
        /// </summary>
        /// <param name="poolName">Name of the pool.</param>
        /// <param name="cachedSkinList"></param>
        /// <returns>A list containing the locked cached skins.</returns>
        public List<SkinData> GetLockedSkins(List<SkinData> cachedSkinList, string poolName = DEFAULT_POOL_NAME) {
            // The passed list is reused to avoid allocation; its previous contents are discarded.
            if (cachedSkinList == null) {
                cachedSkinList = new List<SkinData>(_skinPoolMap[poolName].lockedCount);
            }
            cachedSkinList.Clear();
            
            if (_skinPoolMap[poolName].lockedCount > 0) 
                cachedSkinList.AddRange(_skinPoolMap[poolName].lockedSkins);
            
            return cachedSkinList;
        }


        /// <summary>
        /// Select a skin randomly and unlock it.
        /// </summary>
        /// <param name="poolName">Name of the pool.</param>
        /// <param name="isFree">If true, will not take coins for the gacha.</param>
        /// <returns>The unlocked skin.</returns>
        public SkinData UnlockRandomSkin(string poolName = DEFAULT_POOL_NAME, bool isFree = false) {
            // Only an empty pool is caught here. An unknown pool yields -1 and then throws
            // KeyNotFoundException at the lookup below.
            if (GetLockedSkinsCount(poolName) == 0) {
                Debug.LogErrorFormat("No more Skins can be unlocked in the pool: '{0}'", poolName);
                return null;
            }

            SkinPool skinPool = _skinPoolMap[poolName];
            SkinData unlockedSkin = skinPool.UnlockRandomSkin();
            
            SetSkinUnlocked(unlockedSkin);

            if (!isFree) {
                // Charges without checking the balance; CanRollGacha does that. A pool without a
                // gacha price throws here.
                StatsManager.instance.AddCurrency(-_gachaPriceMap[poolName], false);
            }
            
            InvokeSkinUnlockedEvent(unlockedSkin, true);
            
            return unlockedSkin;
        }
        
        
        /// <summary>
        /// Charges the gacha price without unlocking anything. isFree makes it a no-op.
        /// </summary>
        public void TakeCoinForGatcha(string poolName = DEFAULT_POOL_NAME, bool isFree = false) {
            if (!isFree) {
                StatsManager.instance.AddCurrency(-_gachaPriceMap[poolName], false);
            }
        }
        


        /// <summary>
        /// Returns the gacha price for the given pool.
        /// </summary>
        /// <param name="poolName">Name of the pool.</param>
        /// <returns>The gacha price for the given pool.</returns>
        public int GetSkinPoolPrice(string poolName = DEFAULT_POOL_NAME) {
            return _gachaPriceMap[poolName];
        }
        
        /// <summary>
        /// Whether the gacha can be launched for the given pool (price = gacha cost).
        /// </summary>
        /// <param name="poolName">Name of the pool.</param>
        /// <returns>True if the gacha can be launched (i.e. there are locked skins and enough coins), false otherwise.</returns>
        public bool CanRollGacha(string poolName = DEFAULT_POOL_NAME) {
            if (GetLockedSkinsCount(poolName) == 0) {
                return false;
            }
            
            // Also throws for a pool that has locked skins but no gacha price.
            return StatsManager.instance.currency >= _gachaPriceMap[poolName];
        }


        /// <summary>
        /// Call to start the gacha roll.
        /// </summary>
        /// <param name="unlockedSkin">The skin earned after the gacha (it's the last skin of the roll).</param>
        /// <param name="tickCount">Amount of roll before stopping on the unlocked skin.</param>
        /// <param name="cachedGachaSkins">Skins from the pool that are locked and will be present in the roll.</param>
        /// <returns></returns>
        public IEnumerator<SkinData> RollGacha(SkinData unlockedSkin, int tickCount, List<SkinData> cachedGachaSkins) {
            // Meant to follow UnlockRandomSkin, which has already moved the skin out of the locked
            // list, so adding it back puts it in the roll exactly once.
            cachedGachaSkins = GetLockedSkins(cachedGachaSkins, unlockedSkin.pool);
            cachedGachaSkins.Add(unlockedSkin);

            // Fisher-Yates shuffle. The int Random.Range excludes its upper bound, so j covers
            // 0..i.
            for (int i = cachedGachaSkins.Count - 1; i > 0; i--) {
                int j = UnityEngine.Random.Range(0, i + 1);
                SkinData swapped = cachedGachaSkins[i];
                cachedGachaSkins[i] = cachedGachaSkins[j];
                cachedGachaSkins[j] = swapped;
            }
            
            int unlockIndex = 0;

            int lockedSkinCount = cachedGachaSkins.Count;
            
            for (int i = 0; i < lockedSkinCount; i++) {
                if (cachedGachaSkins[i] == unlockedSkin) {
                    unlockIndex = i;
                    break;
                }
            }

            // The start is chosen so the last tick lands on the unlocked skin. Example: 5 skins,
            // unlockIndex 2, tickCount 8 gives start -5, which wraps to 5. The ticks visit
            // 0,1,2,3,4,0,1,2 and end on 2.
            int startIndex = unlockIndex - tickCount + 1;

            if (startIndex < 0) {
                int mod = (-startIndex % lockedSkinCount);
                startIndex = lockedSkinCount - mod;
            }
            
            // A tickCount of 0 or less yields nothing. The list is never empty, because the
            // unlocked skin is always added.
            for (int k = 0; k < tickCount; k++) {
                yield return cachedGachaSkins[(startIndex + k) % lockedSkinCount];
            }
        }


        /// <summary>
        /// Unlock a skin manually.
        /// </summary>
        /// <param name="skin">The skin to unlock.</param>
        /// <param name="isFree">If true, will not take coins for the unlock.</param>
        public void UnlockSkin(SkinData skin, bool isFree = false) {
            // An already unlocked skin is neither charged again nor announced again.
            if (IsSkinUnlockedInSave(skin)) {
                return;
            }
            
            // Skins outside any pool are still saved as unlocked.
            if (_skinPoolMap.TryGetValue(skin.pool, out SkinPool skinPool))
                skinPool.UnlockSkin(skin);
            SetSkinUnlocked(skin);

            // A manual unlock costs the pool's gacha price unless free. Pools without a price
            // charge nothing.
            if (!isFree && _gachaPriceMap.ContainsKey(skin.pool)) {
                StatsManager.instance.AddCurrency(-_gachaPriceMap[skin.pool], false);
            }
            
            InvokeSkinUnlockedEvent(skin, false);
        }


        /// <summary>
        /// Lock a skin manually.
        /// </summary>
        /// <param name="skin">The skin to lock.</param>
        public void LockSkin(SkinData skin) {
            if (!IsSkinUnlockedInSave(skin)) {
                return;
            }
            
            if (_skinPoolMap.TryGetValue(skin.pool, out SkinPool skinPool))
                skinPool.LockSkin(skin);
            
            SetSkinLocked(skin);

            // A locked skin cannot stay selected, so selection falls back to the first default in
            // the same category.
            if (GetSelectedSkin(skin.category) == skin) {
                SkinData defaultSkin = Array.Find(_defaultUnlockedSkins, s => s.category.Equals(skin.category));
                if (defaultSkin == null) {
                    Debug.LogError("No default skin to set");
                }
                else {
                    SetSelectedSkin(defaultSkin);
                }
            }
            
            onSkinLocked?.Invoke(skin);
        }


        /// <summary>
        /// Whether the skin is unlocked in PlayerPrefs.
        /// </summary>
        /// <param name="skin">Skin to check.</param>
        /// <returns>True if the skin is unlocked, false otherwise.</returns>
        public static bool IsSkinUnlockedInSave(SkinData skin) {
            // A missing key reads as 0, so only a stored 1 counts as unlocked.
            return PlayerPrefs.GetInt(SKIN_SAVE_PREFIX + skin.id) == 1;
        }


        public void SetSelectedSkin(SkinData skin) {
            // The event fires even for a locked skin, but only an unlocked selection is saved.
            onSkinSelected?.Invoke(skin, skin.category);
            if (skin.isUnlocked) {
                var key = string.Format("{0}_{1}", SELECTED_SKIN_PREFIX, skin.category);
                PlayerPrefs.SetString(key, skin.id);
            }
        }

        public SkinData GetSelectedSkin(string skinCategory)
        {
            var key = string.Format("{0}_{1}", SELECTED_SKIN_PREFIX, skinCategory);

            var savedSkinId = PlayerPrefs.GetString(key, null);
            // With no saved selection, returns the category's default, or else the first default
            // overall. An empty defaults array throws.
            if(string.IsNullOrEmpty(savedSkinId)) {
                for (int i = 0; i < _defaultUnlockedSkins.Length; i++)
                {
                    if(_defaultUnlockedSkins[i].category.Equals(skinCategory)) {
                        return _defaultUnlockedSkins[i];
                    }
                }
                return _defaultUnlockedSkins[0];
            }
            else {
                // A saved id that no longer matches any used skin also falls back to the first
                // default.
                for (int i = 0; i < _usedSkins.Length; i++)
                {
                    if(_usedSkins[i].id.Equals(savedSkinId)) {
                        return _usedSkins[i];
                    }
                }   
                return _defaultUnlockedSkins[0];    // Returns the 1st default unlocked skin
            }
        }

        public bool IsDefault(SkinData skin) {
            for (int i = 0; i < _defaultUnlockedSkins.Length; i++)
            {
                if(skin == _defaultUnlockedSkins[i]) {
                    return true;
                }
            }
            return false;
        }

        public SkinData[] GetDefaultSkins() {
            // Returns the serialized array itself, so changes by callers affect the manager.
            return _defaultUnlockedSkins;
        }

        /// <summary>
        /// Writes PlayerPrefs without calling Save.
        /// </summary>
        private void SetSkinUnlocked(SkinData skin) {
            PlayerPrefs.SetInt(SKIN_SAVE_PREFIX + skin.id, 1);
            skin.UpdateUnlockedStatus();
        }

        private void SetSkinLocked(SkinData skin) {
            PlayerPrefs.SetInt(SKIN_SAVE_PREFIX + skin.id, 0);
            skin.UpdateUnlockedStatus();
        }
        
        private void InvokeSkinUnlockedEvent(SkinData unlockedSkin, bool isGacha) {
            onSkinUnlocked?.Invoke(unlockedSkin, isGacha);
        }

        /// <summary>
        /// The Conditional attributes remove calls to this method outside the editor and
        /// development builds. The unlock event is raised for every skin, including ones already
        /// unlocked.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
        public void UnlockAll() {
            for (int i = 0; i < _usedSkins.Length; i++) {
                if (_skinPoolMap.TryGetValue(_usedSkins[i].pool, out SkinPool skinPool))
                    skinPool.UnlockSkin(_usedSkins[i]);
                SetSkinUnlocked(_usedSkins[i]);
                
                InvokeSkinUnlockedEvent(_usedSkins[i], false);
            }
        }
    }
}
