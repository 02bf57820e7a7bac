using UnityEngine;

namespace SpinnyGun
{
    /// <summary>
    /// The square of the game-over screen that promotes another game, shown instead of an interstitial.
    /// </summary>
    public class CrossPromoSquare : MonoBehaviour
    {
        public void Show()
        {
            gameObject.SetActive(true);
        }
    }
}
