using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using Xunit;

namespace SpinnyGun.Tests
{
    public class SkinManagerTests
    {
        static SkinData[] _skins;

        static SkinData Skin(string id, float weight)
        {
            var skin = ScriptableObject.CreateInstance<BallzSkinData>();
            skin.id = skin.name = id;
            skin.weight = weight;
            return skin;
        }

        static void Scene()
        {
            _skins = new[] { Skin("starter", 1f), Skin("rare", 1f), Skin("never", 0f) };
            var managers = new GameObject("Managers");
            managers.SetActive(false);
            managers.AddComponent<StatsManager>();
            managers.AddComponent<SkinManager>()
                .Set("_usedSkins", _skins)
                .Set("_defaultUnlockedSkins", new[] { _skins[0] });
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

            Kit.Start(Scene, prefs);
            Assert.True(_skins[1].isUnlocked);
            Assert.False(_skins[2].isUnlocked);
            Assert.Equal("rare", SkinManager.instance.GetSelectedSkin("Default").id);
            Assert.Equal(2, SkinManager.instance.GetUnockedSkinsCount());
        }

        [Fact]
        public void GachaNeverPicksAZeroWeightSkin()
        {
            Kit.Start(Scene);
            Assert.Equal("rare", SkinManager.instance.UnlockRandomSkin().id);
        }
    }
}
