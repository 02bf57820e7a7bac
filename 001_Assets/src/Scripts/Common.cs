using System;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Values are explicit, so serialized data keeps its meaning if members are reordered. Do not
    /// renumber them.
    /// </summary>
    public enum GlobalMissionRewardType
    {
        Fixed = 0,
        Additive = 1,
        Random = 2,
        Loop = 3,
    }

    public enum ShopItemType
    {
        Consumable,
        NonConsumable,
        Subscription,
        RewardedVideo,
        Currency,
        NoAds
    }

    /// <summary>
    /// Serializable so Unity shows and saves it in the inspector. gpgsId is the Google Play Games
    /// Services leaderboard id.
    /// </summary>
    [Serializable]
    public struct Leaderboard
    {
        public string name;
        [Tooltip("For GameCenter, the given id is appended to the bundle identifier.")]
        public string gameCenterId;
        public string gpgsId;
    }

    /// <summary>
    /// Pairs a language code with Unity's SystemLanguage value for the same language.
    /// </summary>
    [Serializable]
    public struct Language
    {
        public string languageCode;
        public SystemLanguage systemLanguage;
    }

    namespace InApp
    {
        public enum SimulationMode
        {
            None,
            AlwaysSucced,
            AlwaysFail
        }

        public enum IapType
        {
            None,
            NoAds,
            Currency,
            Subscription,
            Skin        // Non consumable
        }

        public enum BuyType
        {
            None,
            Money,
            SoftCurrency,
            HardCurrency,
            AdRewarded
        }

        /// <summary>
        /// Not marked Serializable, so Unity does not save it in the inspector.
        /// </summary>
        public struct ProductInfo
        {
            public string id;
            public float price;
            public string currencyCode;
        }
    }

    /// <summary>
    /// Interface used to define an object menu style
    /// Basically a way to instantiate a stylized button in a inventory or a shop
    /// </summary>
    public interface IRarityClassifiable
    {
        SkinRarity GetRarity();
    }

    /// <summary>
    /// Used in achievement
    /// </summary>
    [Serializable]
    public struct AchievementLevel
    {
        public int Objective;       // Displayed like 42 / Objective
        public int Reward;
        public int SecondaryObjective; // Some achievements has 2 parts : Reach X but keep it on one game
        public int XPReward;
    }
}

namespace Sdkbox
{
    /// <summary>
    /// Purchase description.
    /// </summary>
    [System.Serializable]
    public struct ProductDescription
    {
        public string name;
        public string id;

        public bool consumable;
    }
}
