/*
 * Drives each gun through a Player: every skin of three pools must equip the gun type its skin
 * data names and fire once per tap, or repeatedly while held, with ammo and bullets to match; two
 * more tests cover re-pressing an automatic gun and picking a gun during the knife's cooldown.
 */
using System.Linq;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using Xunit;

namespace SpinnyGun.Tests
{
    public class GunTests
    {
        [Fact]
        public void EachGunFiresAsItsClassSays()
        {
            string[] pools = { "Default", "Secret", "Premium" };
            int count;
            using (new Player())
                count = pools.Sum(pool => SkinManager.instance.GetSkins(pool).Count);
            // Each index gets a fresh Player; skins are indexed across the pools in the listed
            // order, so with three Default skins index 3 is the first Secret one.
            for (int i = 0; i < count; i++)
            {
                using var player = new Player();
                var skin = pools.SelectMany(pool => SkinManager.instance.GetSkins(pool)).ElementAt(i);
                SkinManager.instance.UnlockSkin(skin, true);
                SkinManager.instance.SetSelectedSkin(skin);
                player.Play();
                var gun = player.gun.equippedGun;
                Assert.Same(((SGSkinData)skin).gunData.GetType(), gun.GetType());
                int fired = 0, ammo = player.gun.ammo;
                Gun.onFire += () => fired++;
                // An rpm above zero means automatic: held for half a second it must fire more than
                // once; otherwise one tap, one shot.
                if (gun.rpm > 0)
                    player.Do("hold", "wait 0.5", "release");
                else
                    player.Do("tap");
                Assert.True(gun.rpm > 0 ? fired > 1 : fired == 1, $"{skin.id} fired {fired} times");
                // A capacity of zero leaves ammo untouched; otherwise each shot takes one, so 12
                // ammo and 3 shots leave 9.
                Assert.Equal(gun.capacity == 0 ? ammo : ammo - fired, player.gun.ammo);
                Assert.True(Object.FindObjectsOfType<Bullet>().Length >= System.Math.Max(1, gun.pellets), skin.id);
                if (skin.id == "nerfgun")
                    for (int shot = 0; shot < 3; shot++)
                    {
                        int score = StatsManager.instance.currentScore;
                        player.Hit();
                        Assert.True(StatsManager.instance.currentScore > score, $"aimed dart {shot} missed");
                    }
                Assert.Empty(StandIn.exceptions);
            }
        }

        static Player WithGun(string id)
        {
            var player = new Player();
            var skin = SkinManager.instance.GetSkin<SGSkinData>(id);
            SkinManager.instance.UnlockSkin(skin, true);
            SkinManager.instance.SetSelectedSkin(skin);
            return player;
        }

        [Fact]
        public void AnAutomaticGunPressedAgainWithinItsIntervalKeepsItsRpm()
        {
            using var player = WithGun("machinegun");
            player.Play();
            int fired = 0;
            Gun.onFire += () => fired++;
            player.Do("hold", "wait 0.05", "release", "hold", "wait 0.5", "release");
            // At least one shot per press; at most two plus what 0.5 s at the rpm allows, e.g. rpm
            // 600 gives 2 + 5 = 7.
            Assert.InRange(fired, 2, 2 + (int)(0.5f * player.gun.equippedGun.rpm / 60));
        }

        [Fact]
        public void AGunChosenDuringTheKnifesCooldownFires()
        {
            using var player = WithGun("knife");
            player.Do("press FooterGuns", "tap", "press pistol", "press FooterPlay");
            player.Play();
            player.Do("tap");
            Assert.Equal(player.gun.capacity - 1, player.gun.ammo);
        }
    }
}
