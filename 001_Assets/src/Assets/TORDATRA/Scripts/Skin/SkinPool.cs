using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit {
    /// <summary>
    /// Pool object which contains skins.
    /// </summary>
    [Serializable]
    public class SkinPool {
        /// <summary>
        /// Locked and unlocked lists split the skins. SkinManager keeps them in step with the save.
        /// </summary>
        public string name = "Default";
        /// <summary>
        /// All skins in the pool.
        /// </summary>
        public IList<SkinData> skins;

        /// <summary>
        /// Locked skins from the pool.
        /// </summary>
        private List<SkinData> _lockedSkins;
        
        /// <summary>
        /// Unlocked skins from the pool.
        /// </summary>
        private List<SkinData> _unlockedSkins;
        
        /// <summary>
        /// Locked skins from the pool.
        /// </summary>
        public List<SkinData> lockedSkins => _lockedSkins;
        
        /// <summary>
        /// Amount of locked skins in the pool.
        /// </summary>
        public int lockedCount => _lockedSkins.Count;

        /// <summary>
        /// Amount of unlocked skins in the pool.
        /// </summary>
        public int unlockedCount => _unlockedSkins.Count;
        
        /// <summary>
        /// Amoung of skins in the pool.
        /// </summary>
        public int count => skins.Count;

        /// <summary>
        /// Initialize the pool, automatically called from SkinManager.
        /// </summary>
        public void Init() {
            // The counts and lists are null until Init runs.
            _lockedSkins = new List<SkinData>(skins.Count);
            _unlockedSkins = new List<SkinData>(skins.Count);
            
            SkinManager skinManager = SkinManager.instance;
            
            //We annoyingly have to iterate instead of using a simple AddRange because I don't find a way to create an IList from a List
            foreach (SkinData data in skins) {
                // Refreshes from the save first, so defaults unlocked in the same awake land in
                // the unlocked list.
                data.UpdateUnlockedStatus();
                
                if (data.isUnlocked) {
                    _unlockedSkins.Add(data);
                    continue;
                }
                
                _lockedSkins.Add(data);
            }

            _lockedSkins.TrimExcess();
        }

        /// <summary>
        /// Unlock a random locked skins in the pool.
        /// </summary>
        /// <returns>The unlocked skin.</returns>
        public SkinData UnlockRandomSkin() {
            SkinData unlockedSkin = null;
            int index = -1;

            // Picks by weight. index is -1 when nothing is picked.
            unlockedSkin = WeightedPicker.Pick<SkinData>(_lockedSkins, (i, array) => {
                return array[i].weight;
            }, out index);

            if(index != -1)                 // Exception in case all the skins have a weight of 0
                _lockedSkins.RemoveAt(index);

            // Only a picked skin moves to the unlocked list.
            if (unlockedSkin != null) {
                _unlockedSkins.Add(unlockedSkin);
            }

            return unlockedSkin;
        }


        /// <summary>
        /// Unlock a specific skin in the pool. (for specific unlock, not gacha)
        /// </summary>
        /// <param name="skin">Skin to unlock</param>
        public void UnlockSkin(SkinData skin)
        {
            // Callers must ensure the skin is locked, because Add does not check for duplicates.
            // SkinManager.UnlockSkin checks the save first.
            _lockedSkins.Remove(skin);
            _unlockedSkins.Add(skin);
        }


        /// <summary>
        /// Lock a specific skin in the pool.
        /// </summary>
        /// <param name="skin">Skin to lock</param>
        public void LockSkin(SkinData skin)
        {
            // Callers must ensure the skin is unlocked. SkinManager.LockSkin checks the save
            // first.
            _unlockedSkins.Remove(skin);
            _lockedSkins.Add(skin);
        }
    }
}
