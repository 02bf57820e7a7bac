/*
 * Builds the shop side of the scene in code: a P90 VIP skin cloned from the machine gun, the
 * store's products and matching shop items, the popups under the PopupView, and the inventory
 * page. BuildShop calls these steps in an order they rely on. The P90 exists before the store
 * hands it to the VIP item, the shared daily reward exists before the gift and VIP popups take it,
 * and the currency popup is made before the gift popup. The id constants tie products, items,
 * popups and the inventory together, and all steps share the class's canvas, managers and
 * gunSkins.
 */
using System.Linq;
using TORDATRA.TelbetorStarterKit;
using TORDATRA.TelbetorStarterKit.InApp;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace SpinnyGun.Play
{
    static partial class Scene
    {
        /// <summary>
        /// Each id names a store product, the shop item whose shopId and iapId equal it, and the
        /// popups or page that refer to it, so one constant keeps them matched; changing a value
        /// also changes the full store id, since Product prefixes the name.
        /// </summary>
        const string CoinsSmallId = "coins_small", CoinsBigId = "coins_big", RemoveAdsId = "remove_ads";
        const string PremiumGunId = "premium_minigun", VipId = "vip";

        /// <summary>The inventory, gacha, premium and VIP items, the coin shop and the purchase popup.</summary>
        static void BuildShop()
        {
            // The VIP gun is built first because BuildStore makes it the VIP item's second skin,
            // and building it also registers it with the SkinManager.
            var p90 = BuildVipGun();
            var grappler = Skin("grappler");
            // The grappler becomes a Legendary skin with an unlock condition text; the condition's
            // arguments are strings, so the number is passed as "2".
            grappler.Rarity = SkinRarity.Legendary;
            grappler.unlockConditionKey = LocalizationKey.SGGunSecret_DiscoverBossesGeneric;
            grappler.unlockConditionArguments = new[] { "2" };

            BuildStore(p90);


            Framed<IapPopup>("IapPopup");
            // One reward asset, with _amount set to 100, is shared by the daily gift popup and the
            // VIP popup, so both refer to the same amount.
            var reward = SceneKit.Asset<SGSubscriptionReward>("VipDailyReward").Set("_amount", 100);
            // Before the VIP gift, which is a CurrencyPopup too: PopupView.GetPopup<CurrencyPopup>() finds this one.
            Framed<CurrencyPopup>("CurrencyPopup");
            var gift = Framed<SGSubscriptionGiftPopup>("SubscriptionGiftPopup");
            gift.Set("_titleTextId", LocalizationKey.Subscription_DailySubscriptionGift).Set("_subscriptionReward", reward)
                .Set("_coinImg", Ui<Image>("Coin", gift.transform));
            BuildVipPopup(Framed<SGPremiumPopup>("PremiumPopup"), reward);
            BuildGunTryPopup(Framed<SGPremiumSkinTestPopup>("PremiumSkinTestPopup"));
            // The gacha popup gets its own Gun image and GunName label inside its popup object.
            var gacha = Framed<SGGachaPopup>("GachaPopup");
            gacha.Set("_gunImage", SceneKit.Ui<Image>("Gun", gacha.transform)).Set("_gunName", SceneKit.Label("GunName", gacha.transform));
            BuildCoinShop(Framed<SGShopPopup>("ShopPopup"));

            // The search includes inactive objects (the true argument); with no PageView the
            // inventory page is not built at all, while the popups above still are.
            var pageView = canvas.GetComponentInChildren<PageView>(true);
            if (pageView != null)
                BuildInventory(pageView.transform);
        }

        /// <summary>A second VIP gun: a P90, firing as the machine gun.</summary>
        static SGSkinData BuildVipGun()
        {
            var machineGun = Skin("machinegun");
            // The clone is placed beside the machine gun's gun object, under the same parent, so
            // the P90 has a separate copy of that gun data and fires as the machine gun does.
            var gun = Object.Instantiate(machineGun.gunData, machineGun.gunData.transform.parent);
            gun.name = "Gun_p90";
            var p90 = SceneKit.Asset<SGSkinData>("p90");
            p90.id = "p90";
            p90.category = "Gun";
            p90.pool = "Premium";
            // order equals the count of existing gun skins, placing the P90 after them: with 8 gun
            // skins it gets order 8, one past the last index.
            p90.order = gunSkins.Length;
            p90.displayNameKey = LocalizationKey.SGGuns_P90;
            p90.Rarity = SkinRarity.Premium;
            p90.gunData = gun;
            p90.sprite = machineGun.sprite;
            p90.fireRate = machineGun.fireRate;
            // The skin manager's list is replaced by gunSkins with the P90 appended, so the
            // manager knows the new skin; Append builds a new sequence and gunSkins itself keeps
            // its length.
            managers.GetComponent<SkinManager>().Set("_usedSkins", gunSkins.Append(p90).Cast<SkinData>().ToArray());
            return p90;
        }

        /// <summary>The store (its products) and the shop's items: coin packs, no-ads, a premium gun, the VIP subscription.</summary>
        static void BuildStore(SGSkinData p90)
        {
            // Builds a store product whose id is a fixed prefix plus the name, with price text in
            // the invariant culture, so 1.99f always reads "$1.99" and never "$1,99" on a device
            // whose decimal separator is a comma.
            Sdkbox.Product Product(string name, Sdkbox.Product.Type type, float price) => new Sdkbox.Product
            {
                name = name, id = "com.tordatra.spinnygun." + name, type = type,
                price = "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), priceValue = price, currencyCode = "USD",
            };
            // Makes a shop item asset whose shopId and iapId are both the product name, which
            // links the item to the store product of that name; the price is kept only as a
            // default value.
            T Item<T>(string id, float price) where T : ShopItem
            {
                var item = SceneKit.Asset<T>(id);
                item.shopId = item.iapId = id;
                item.defaultPriceValue = price;
                return item;
            }

            // The store, IapManager and ShopManager components are reused when managers already
            // has them and added only otherwise.
            var store = managers.GetComponent<Sdkbox.IAP>();
            if (store == null)
                store = managers.AddComponent<Sdkbox.IAP>();
            // Products are appended to the store's existing list; the coin packs are consumable
            // and can be bought again, while no-ads, the premium gun and VIP are non-consumable.
            store.products.AddRange(new[]
            {
                Product(CoinsSmallId, Sdkbox.Product.Type.CONSUMABLE, 1.99f),
                Product(CoinsBigId, Sdkbox.Product.Type.CONSUMABLE, 4.99f),
                Product(RemoveAdsId, Sdkbox.Product.Type.NON_CONSUMABLE, 2.99f),
                Product(PremiumGunId, Sdkbox.Product.Type.NON_CONSUMABLE, 1.99f),
                Product(VipId, Sdkbox.Product.Type.NON_CONSUMABLE, 4.99f),
            });
            if (managers.GetComponent<IapManager>() == null)
                managers.AddComponent<IapManager>();

            // Prices repeat those of the matching products above: the small pack gives 500 coins
            // for 1.99, the big one 1500 for 4.99.
            var smallCoins = Item<CurrencyItem>(CoinsSmallId, 1.99f);
            smallCoins.amount = 500;
            var bigCoins = Item<CurrencyItem>(CoinsBigId, 4.99f);
            bigCoins.amount = 1500;
            var premiumGun = Item<SGPremiumGunItem>(PremiumGunId, 1.99f);
            premiumGun.skin = Skin("minigun");
            premiumGun.videoAmount = 3;
            // The VIP item carries two skins, the flamethrower and the P90 made by BuildVipGun.
            var vip = Item<SGVipItem>(VipId, 4.99f);
            vip.skin = Skin("flamethrower");
            vip.skin2 = p90;
            var shop = managers.GetComponent<ShopManager>();
            if (shop == null)
                shop = managers.AddComponent<ShopManager>();
            // Five items in this order; the no-ads item needs nothing beyond its id and price, so
            // it is made inline.
            shop.Set("_items", new ShopItem[] { smallCoins, bigCoins, Item<RemoveAdsItem>(RemoveAdsId, 2.99f), premiumGun, vip });
        }

        /// <summary>The VIP offer: two VIP guns and coins every day, for a weekly price.</summary>
        static void BuildVipPopup(SGPremiumPopup popup, SGSubscriptionReward reward)
        {
            // The offer's parts all hang under one Subscription object, which the popup holds as
            // its subscription object.
            var offer = SceneKit.Ui("Subscription", popup.transform);
            Localized("VipTitle", offer, LocalizationKey.SpinnyGunPremiumPopup_Title);
            Localized("VipGuns", offer, LocalizationKey.SpinnyGunPremiumPopup_FirstBulletPoint);
            Localized("VipCoins", offer, LocalizationKey.SpinnyGunPremiumPopup_FourthBulletPointBegin);
            var subscribe = SceneKit.Button("SubscribeButton", offer);
            // The popup gets the VIP id to find its shop item, and the same reward asset as the
            // gift popup for its daily coin line.
            popup.Set("_shopItemId", VipId)
                .Set("subscriptionGameObject", offer.gameObject)
                .Set("_buttonSubscription", subscribe)
                .Set("_mainButtonTextContainer", Localized("SubscribeText", subscribe.transform, LocalizationKey.SpinnyGunPremiumPopup_MainButtonContent))
                .Set("_privacyTermTextContainer", Localized("Terms", offer, LocalizationKey.SpinnyGunPremiumPopup_PrivacyTermContent))
                .Set("__fourthBulletPointTextContainer", SceneKit.Label("DailyCoins", offer))
                .Set("_closeButtonLocalizationKey", LocalizationKey.Popup_Close)
                .Set("_subscriptionReward", reward);
            // The offer is hidden only after all its parts are made and wired, so it starts
            // inactive while its children keep their own active state.
            offer.gameObject.SetActive(false);
        }

        /// <summary>The premium gun's try popup, and the gun it shows (GunUI, on its own layer) that its fire button shoots.</summary>
        static void BuildGunTryPopup(SGPremiumSkinTestPopup popup)
        {
            var t = popup.transform;
            var display = SceneKit.Ui("PremiumGunDisplay", t);
            // The gun display starts hidden; the popup holds it as its premium skin object.
            display.gameObject.SetActive(false);
            var video = SceneKit.Button("GunVideoButton", t);
            var buy = SceneKit.Button("BuyGunButton", t);
            popup.Set("_premiumSkinGameObject", display.gameObject)
                .Set("_closeButtonTextId", LocalizationKey.Popup_Close)
                .Set("_fireButton", SceneKit.Button("FireGunButton", t))
                .Set("_advertisementButton", video)
                .Set("_advertisementButtonText", SceneKit.Label("Text", video.transform))
                .Set("_advertisementButtonTextId", LocalizationKey.ShopPopup_NbrVideoBeforeReward)
                .Set("_buyButton", buy)
                .Set("_buyButtonText", SceneKit.Label("Price", buy.transform));

            // GunUI is made at the scene root, not under the popup; zero gravity keeps its body
            // from falling, and its layer is looked up by name in the project's layer settings.
            var gunUi = SceneKit.Obj("GunUI", null, typeof(Rigidbody2D), typeof(GunUI));
            gunUi.GetComponent<Rigidbody2D>().gravityScale = 0f;
            gunUi.layer = LayerMask.NameToLayer("GunUI");
        }

        /// <summary>The coin shop: coins for a video, two coin packs, no-ads.</summary>
        static void BuildCoinShop(SGShopPopup popup)
        {
            // The item view is a prefab under the inactive holder and reaches the popup as
            // prefabIAPItem; its button calls the view's OnClick through a persistent listener, as
            // one set in the editor would.
            var item = SceneKit.Prefab("ShopItem", typeof(RectTransform), typeof(Image), typeof(Button), typeof(SGShopItemView));
            var view = item.GetComponent<SGShopItemView>();
            var t = item.transform;
            var picture = SceneKit.Ui<Image>("Picture", t);
            var coins = SceneKit.Ui("Coins", t);
            view.Set("thisItemImage", picture)
                .Set("_imageRectTransform", picture.rectTransform)
                .Set("thisItemPriceText", SceneKit.Label("Price", t))
                .Set("_currencyRewardGameObject", coins.gameObject)
                .Set("thisItemContent", SceneKit.Label("Amount", coins))
                .Set("backgroundItem", item.GetComponent<Image>())
                .Set("_freeLocalizationKey", LocalizationKey.IAPShop_Free);
            item.GetComponent<Button>().onClick.AddPersistentListener(view, "OnClick");

            // ShopItems, with its Items child as the container, is the popup's shop-specific
            // object and starts hidden.
            var list = Ui<ShopItemsContainer>("ShopItems", popup.transform);
            list.containerItems = SceneKit.Ui("Items", list.transform);
            list.gameObject.SetActive(false);
            // Four entries: the rewarded video has no shop id and uses blank art through
            // spriteOverride, while the other three name their shop items by the same ids as the
            // store.
            popup.Set("_items", new[]
                {
                    new ShopItemData { type = ShopItemType.RewardedVideo, spriteOverride = SceneKit.Art() },
                    new ShopItemData { type = ShopItemType.Currency, shopItemId = CoinsSmallId },
                    new ShopItemData { type = ShopItemType.Currency, shopItemId = CoinsBigId },
                    new ShopItemData { type = ShopItemType.NoAds, shopItemId = RemoveAdsId },
                })
                .Set("prefabIAPItem", item)
                .Set("_shopSpecificGameObject", list.gameObject)
                .Set("_closebuttonLocalizationKey", LocalizationKey.Popup_Close)
                .Set("_coinPopupTitleLocalizationKey", LocalizationKey.IAPShop_TittleCurrencies);
        }

        /// <summary>
        /// The guns' page: the guns by rarity (their pools' containers, then the premium and VIP guns), the selected gun's
        /// name, stats and unlock condition, a button to try it, the gacha, and a rewarded video for coins.
        /// </summary>
        static void BuildInventory(Transform pageView)
        {
            var page = Ui<SGInventoryPage>("SGInventoryPage", pageView);
            // The page id is the INVENTORY_PAGE value of SGPageIndex cast to int.
            page.id = (int)SGPageIndex.INVENTORY_PAGE;
            var t = page.transform;

            // Makes a cell prefab with a view of type T, a Skin child whose SpriteRenderer shows
            // the gun, and a Lock child object; both the plain gun cell and the premium cell come
            // from it.
            T Cell<T>(string name) where T : SkinItemView
            {
                var cell = SceneKit.Prefab(name, typeof(RectTransform), typeof(Image), typeof(Button), typeof(T)).GetComponent<T>();
                return cell.Set("_skinRenderer", SceneKit.Add<SpriteRenderer>("Skin", cell.transform)).Set("_lock", SceneKit.Ui("Lock", cell.transform).gameObject);
            }
            var premiumCell = Cell<SGPremiumItemView>("PremiumGunCell");
            // The premium cell also gets a Price label, which plain gun cells lack.
            premiumCell.Set("_priceText", SceneKit.Label("Price", premiumCell.transform));

            var scroll = Ui<ScrollRect>("Guns", t);
            scroll.content = SceneKit.Ui("Content", scroll.transform);
            // Each section is a child of the scroll content named after its rarity, as in
            // EpicGuns, with a localized Title and an Items object that becomes the container's
            // parent, plus the given pool name and rarity.
            SGInventoryPage.SkinContainer Section(string pool, SkinRarity rarity, LocalizationKey title)
            {
                var section = SceneKit.Ui(rarity + "Guns", scroll.content);
                Localized("Title", section, title);
                return new SGInventoryPage.SkinContainer { poolName = pool, rarity = rarity, parent = SceneKit.Ui("Items", section) };
            }

            var description = SceneKit.Ui("GunDescription", t);
            var share = SceneKit.Button("InventoryShareButton", description).gameObject.AddComponent<SGSkinShareButton>();
            // The infinity sign label starts hidden and is passed to the page as its infinity ammo
            // text.
            var infinity = SceneKit.Label("InfinityAmmo", t, "\u221e");
            infinity.gameObject.SetActive(false);
            // The Animator is added here, before page.Set fetches it with GetComponent; otherwise
            // the page would get null.
            var freeCoins = CoinsVideoButton("FreeCoinsButton", t, coinIcon);
            freeCoins.AddComponent<Animator>();
            // _containers holds five sections, the Default pool for Common, Rare and Epic and the
            // Secret pool for Secret and Legendary; the Premium section is set apart, with both
            // the premium gun and VIP ids.
            page.Set("_category", "Gun")
                .Set("_skinItemPrefab", Cell<SkinItemView>("GunCell"))
                .Set("_itemSelection", SceneKit.Ui<Image>("Selection", t).transform)
                .Set("_scrollRect", scroll)
                .Set("_containers", new[]
                {
                    Section("Default", SkinRarity.Common, LocalizationKey.RARITY_COMMON),
                    Section("Default", SkinRarity.Rare, LocalizationKey.RARITY_RARE),
                    Section("Default", SkinRarity.Epic, LocalizationKey.RARITY_EPIC),
                    Section("Secret", SkinRarity.Secret, LocalizationKey.BallzRushShop_SecretBall),
                    Section("Secret", SkinRarity.Legendary, LocalizationKey.RARITY_LEGENDARY),
                })
                .Set("_premiumContainer", Section("Premium", SkinRarity.Premium, LocalizationKey.BallzRushShop_PremiumBall))
                .Set("_premiumItemView", premiumCell)
                .Set("_premiumGunShopIds", new[] { PremiumGunId, VipId })
                .Set("_gunDescription", description.gameObject)
                .Set("_weaponName", SceneKit.Label("GunName", t))
                .Set("_ammoCount", SceneKit.Label("Ammo", t))
                .Set("_ammoCountLocalizationKey", LocalizationKey.SGInventoryPage_AmmoCount)
                .Set("_infinityAmmoCountLocalizationKey", LocalizationKey.SGInventoryPage_InfinityAmmoCount)
                .Set("_fireRate", SceneKit.Label("FireRate", t))
                .Set("_fireRateLocalizationKey", LocalizationKey.SGInventoryPage_FireRate)
                .Set("_infinityAmmoText", infinity.gameObject)
                .Set("_rewardedButtonBumpAnimator", freeCoins.GetComponent<Animator>())
                .Set("_gunUnlockCondition", SceneKit.Label("UnlockCondition", t))
                .Set("_skinShareBtn", share);

            // The gun fires while a finger is down on it.
            SceneKit.TouchArea("InventoryGunTouchArea", t, page, "OnPointerDownGun", "OnPointerUpGun");

            // The gacha button gets a CanvasGroup and two lists of two skins each, cast to
            // SkinData to match the lists' element type, with Default as its pool.
            var gacha = SceneKit.Button("GachaButton", t).gameObject.AddComponent<SGGachaButton>();
            gacha.Set("_canvasGroup", gacha.gameObject.AddComponent<CanvasGroup>())
                .Set("_firstGatchaSkinPossibilities", new[] { "machinegun", "shotgun" }.Select(id => (SkinData)Skin(id)).ToList())
                .Set("_secondGatchaSkinPossibilities", new[] { "crossbow", "knife" }.Select(id => (SkinData)Skin(id)).ToList())
                .Set("_poolName", "Default");
        }
    }
}
