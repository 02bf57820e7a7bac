/*
 * Tests the gun inventory, gacha, premium guns, VIP offer, coin shop and paid purchases. Purchases
 * are refused unless LetNextPurchaseSucceed has been called on the IAP component, which tests do
 * right before each purchase meant to go through. They drive screens with Player commands and
 * check printed text, StatsManager.instance.currency, SkinManager saves and the gun equipped when
 * a run starts.
 */
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using Xunit;

namespace SpinnyGun.Tests
{
    public class ShopTests
    {
        static void LetNextPurchaseSucceed() => Object.FindObjectOfType<Sdkbox.IAP>().LetNextPurchaseSucceed();

        [Fact]
        public void TheInventoryShowsALockedGunsConditionAndSelectsTheNextRunsGun()
        {
            using var player = new Player();
            // The inventory opens showing the pistol.
            Assert.Contains("GunName: Pistol", player.Do("press FooterGuns", "show"));
            var locked = player.Do("press grappler", "show");
            Assert.Contains("GunName: Grappler", locked);
            // A locked gun shows its unlock condition.
            Assert.Contains("UnlockCondition: Beat 2 more bosses to unlock it", locked);
            // Unlocks knife directly. Selecting it and starting a run must then equip a
            // KnifeGunData.
            SkinManager.instance.UnlockSkin(SkinManager.instance.GetSkin<SGSkinData>("knife"), true);
            // The last two commands are the same ones Player.Play sends to start a run.
            player.Do("press knife", "press FooterPlay", "click SpinnyGunMode.Clear", "wait 1.2");
            Assert.IsType<KnifeGunData>(player.gun.equippedGun);
        }

        [Fact]
        public void TheGachaTakesItsPriceUnlocksTheScriptedGunAndIsRefusedWithoutCoins()
        {
            using var player = new Player();
            var won = player.Do("press FooterGuns", "press GachaButton", "wait 5", "show");
            // 380 at the start, minus the gacha price, leaves 180, so the price is 200.
            Assert.Equal(180, StatsManager.instance.currency);
            // The scripted first win is one of these two guns.
            Assert.True(won.Contains("GunName: Machine Gun") || won.Contains("GunName: Shotgun"), won);
            // With 180 left, the gacha cannot be pressed again, and the balance stays at 180.
            Assert.Contains("No button named GachaButton can be pressed now.", player.Do("press MainButton", "press GachaButton"));
            Assert.Equal(180, StatsManager.instance.currency);
            player.Do("press FooterPlay", "click SpinnyGunMode.Clear", "wait 1.2");
            // The won gun, not the pistol, is equipped for the next run.
            Assert.DoesNotContain("pistol", player.gun.equippedGun.name);
        }

        [Fact]
        public void TheGachaMovesPastScriptedGunsAlreadyOwned()
        {
            using var player = new Player();
            // Owns all four of these guns first. The gacha must still award a new gun for the same
            // 200.
            foreach (var id in new[] { "machinegun", "shotgun", "crossbow", "knife" })
                SkinManager.instance.UnlockSkin(SkinManager.instance.GetSkin<SGSkinData>(id), true);
            Assert.Contains("You won a new gun!", player.Do("press FooterGuns", "press GachaButton", "wait 5", "show"));
            Assert.Equal(180, StatsManager.instance.currency);
        }

        [Fact]
        public void APremiumGunIsTriedItsPurchaseIsRefusedAndItUnlocksAfterItsVideos()
        {
            using var player = new Player();
            var tried = player.Do("press FooterGuns", "press minigun", "wait 0.5", "show");
            Assert.Contains("(SGPremiumSkinTestPopup)", tried);
            // Shows 0/3: three videos unlock this premium gun, and none has been watched yet.
            Assert.Contains("0/3", tried);
            player.Do("tap");
            // A tap during the trial fires a bullet.
            Assert.Contains(Object.FindObjectsOfType<Bullet>(), b => b.name.StartsWith("Bullet"));
            Assert.Contains("The purchase could not be completed.", player.Do("press BuyGunButton", "show"));
            var back = player.Do("press MainButton", "wait 0.5", "show");
            Assert.Contains("Title: Minigun", back);
            // Going back leaves no refusal message on the gun screen.
            Assert.DoesNotContain("could not be completed", back);
            var skin = SkinManager.instance.GetSkin<SGSkinData>("minigun");
            Assert.False(SkinManager.IsSkinUnlockedInSave(skin));
            // Each press counts one video, and after the third the skin is saved as unlocked.
            for (int video = 0; video < 3; video++)
                player.Do("press GunVideoButton", "wait 1");
            Assert.True(SkinManager.IsSkinUnlockedInSave(skin));
        }

        [Fact]
        public void TheVipOfferShowsAndItsPurchaseIsRefused()
        {
            using var player = new Player();
            Assert.Contains("(SGPremiumPopup)", player.Do("click SGHomePage.OnPremiumButtonClicked", "show"));
            Assert.Contains("The purchase could not be completed.", player.Do("press SubscribeButton", "show"));
            Assert.False(SGVipItem.isSubscribed);
        }

        [Fact]
        public void TheCoinShopRefusesBoughtCoinsAndRestoreFindsNothing()
        {
            using var player = new Player();
            Assert.Contains("$1.99", player.Do("press CoinButton", "show"));
            player.Do("press ShopItem(Clone) 2", "press MainButton");
            // The refused coin purchase leaves the 380 starting balance.
            Assert.Equal(380, StatsManager.instance.currency);
            Assert.Contains("No purchases to restore", player.Do("press MainButton", "press SettingsButton", "press RestoreButton"));
        }

        /// <summary>
        /// Plays for 31 seconds before emptying the gun, then returns what printed during the six
        /// seconds after.
        /// </summary>
        static string GameOverAfterHalfAMinute(Player player)
        {
            player.Play();
            player.Do("wait 31");
            player.EmptyTheGun();
            return player.Do("wait 6");
        }

        [Fact]
        public void PaidPurchasesCreditCoinsAndRemoveAdsStopsInterstitials()
        {
            using (var player = new Player())
                Assert.Contains("[Ads] interstitial shown", GameOverAfterHalfAMinute(player));
            using (var player = new Player())
            {
                LetNextPurchaseSucceed();
                player.Do("press CoinButton", "press ShopItem(Clone) 2", "wait 1");
                // Item 2 credits 500 coins: 380 + 500 = 880.
                Assert.Equal(880, StatsManager.instance.currency);
                LetNextPurchaseSucceed();
                player.Do("press MainButton", "press ShopItem(Clone) 4", "wait 1");
                // Item 4 turns ads off, so the same half-minute game over must show no
                // interstitial.
                Assert.True(AdsManager.instance.IsAdsDisabled());
                // Three MainButton presses back out of the shop before the run starts.
                player.Do("press MainButton", "press MainButton", "press MainButton");
                Assert.DoesNotContain("[Ads] interstitial shown", GameOverAfterHalfAMinute(player));
            }
        }

        [Fact]
        public void APaidVipGetsItsTwoGunsAndADailyRewardOnceADay()
        {
            var prefs = Kit.NewPrefsFile();
            using (var player = new Player(prefs))
            {
                LetNextPurchaseSucceed();
                player.Do("click SGHomePage.OnPremiumButtonClicked", "press SubscribeButton", "wait 1");
                // The subscription unlocks flamethrower and p90 and pays 100 coins that day.
                Assert.True(SGVipItem.isSubscribed);
                Assert.True(SkinManager.IsSkinUnlockedInSave(SkinManager.instance.GetSkin<SGSkinData>("flamethrower")));
                Assert.True(SkinManager.IsSkinUnlockedInSave(SkinManager.instance.GetSkin<SGSkinData>("p90")));
                Assert.Contains("You received 100 coins!", player.Do("press MainButton", "wait 1", "press MainButton", "wait 1", "show"));
                player.Do("press MainButton", "quit");
            }
            using (var player = new Player(prefs))
            {
                Assert.True(SGVipItem.isSubscribed);
                // Restarting on the same day pays nothing more.
                Assert.DoesNotContain("You received 100 coins!", player.Do("wait 1", "show"));
                // After the debug option SetLastConnectionSubtractionToYesterday and a return to
                // play, the 100 coins are paid again.
                player.Do("press MainButton", "wait 1", "press MainButton", "click SROptions.SetLastConnectionSubscriptionToYesterday", "press FooterPlay", "wait 1");
                Assert.Contains("You received 100 coins!", player.Do("show"));
            }
        }
    }
}
