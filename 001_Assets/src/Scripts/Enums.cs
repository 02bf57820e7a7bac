using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// Social network buttons type
	/// </summary>
    public enum SocialNetwork
    {
        None, Facebook, Instagram, Twitter, YouTube
    }

    /// <summary>
    /// Rarity of an object : From the crappy to the luminescent.
    /// </summary>
	public enum SkinRarity
	{
		/// <summary>
		/// Values are implicit ints in declaration order. Inserting a member before others would
		/// shift values that are already saved.
		/// </summary>
		Common, Rare, Epic, Secret,
        Social, Level, Legendary, Premium, Mythical
	}

	/// <summary>
	/// Popup back button mode
	/// </summary>
	public enum PopupBackButtonMode
	{
		None,
		Close,
		MainButton,
		AdditionalButton
	}

    public enum IapPopupType
    {
        Purchase,
        Restore,
        Error,
        RestoreFailed
    }

    /// <summary>
    /// Implicit values follow declaration order, so new members belong at the end.
    /// </summary>
    public enum GameOverAd
    {
        None,
        RewardedVideo,
        Interstitial,
        CrossPromo,
        ONLY_REWARDED,
        ONLY_CROSS_PROMO
    }
}
