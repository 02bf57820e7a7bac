/*
 * Checks SkinManager against five skins built in code: two Default skins, one with zero weight,
 * and two Background skins with an empty pool. Starter and sky are given as unlocked by default.
 * The persistence test starts the scene twice on one prefs file, so the second run must read back
 * what the first run saved.
 */
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using Xunit;

namespace SpinnyGun.Tests
{
    public class SkinManagerTests
    {
        static SkinData[] _skins;

        /// <summary>
        /// Builds a BallzSkinData asset whose id and Unity object name are both the given id;
        /// category and pool default to "Default".
        /// </summary>
        static SkinData Skin(string id, float weight, string category = "Default", string pool = "Default")
        {
            var skin = ScriptableObject.CreateInstance<BallzSkinData>();
            skin.id = skin.name = id;
            skin.weight = weight;
            skin.category = category;
            skin.pool = pool;
            return skin;
        }

        static void Scene()
        {
            // Indexes used by the tests: 0 starter, 1 rare, 2 never with weight 0, 3 sky and 4
            // gift, both Background with an empty pool.
            _skins = new[] { Skin("starter", 1f), Skin("rare", 1f), Skin("never", 0f), Skin("sky", 1f, "Background", ""), Skin("gift", 1f, "Background", "") };
            var managers = new GameObject("Managers");
            // The object stays inactive while components are added, so Unity runs their Awake only
            // on SetActive(true), after the private fields have been filled through Set.
            managers.SetActive(false);
            managers.AddComponent<StatsManager>();
            managers.AddComponent<SkinManager>()
                .Set("_usedSkins", _skins)
                .Set("_defaultUnlockedSkins", new[] { _skins[3], _skins[0] });
            managers.SetActive(true);
        }

        [Fact]
        public void UnlockedAndSelectedSkinsAreKept()
        {
            var prefs = Kit.NewPrefsFile();
            Kit.Start(Scene, prefs);
            var skins = SkinManager.instance;
            Assert.Equal("starter", skins.GetSelectedSkin("Default").id);
            skins.UnlockSkin(_skins[1], true);
            skins.SetSelectedSkin(_skins[1]);
            StandIn.Quit();

            // Second start on the same prefs file; the assertions below hold only if the first
            // run's unlock and selection were saved.
            Kit.Start(Scene, prefs);
            Assert.True(_skins[1].isUnlocked);
            Assert.False(_skins[2].isUnlocked);
            Assert.Equal("rare", SkinManager.instance.GetSelectedSkin("Default").id);
            Assert.Equal(2, SkinManager.instance.GetUnlockedSkinsCount());
        }

        [Fact]
        public void ASkinInNoPoolIsUnlocked()
        {
            Kit.Start(Scene);
            SkinManager.instance.UnlockSkin(_skins[4], true);
            Assert.True(_skins[4].isUnlocked);
        }

        [Fact]
        public void LockingTheSelectedSkinSelectsTheDefaultOfItsCategory()
        {
            Kit.Start(Scene);
            var skins = SkinManager.instance;
            skins.UnlockSkin(_skins[1], true);
            skins.SetSelectedSkin(_skins[1]);
            // Locking rare while it is selected must fall back to starter, the default-unlocked
            // skin of the Default category.
            skins.LockSkin(_skins[1]);
            Assert.Equal("starter", skins.GetSelectedSkin("Default").id);
        }

        [Fact]
        public void GachaNeverPicksAZeroWeightSkin()
        {
            Kit.Start(Scene);
            // Starter is already unlocked, never has weight 0, and sky and gift are Background
            // skins with an empty pool, so rare is the only result accepted.
            Assert.Equal("rare", SkinManager.instance.UnlockRandomSkin().id);
        }
    }
}
