using UnityEngine;
using TORDATRA.TelbetorStarterKit;

namespace SpinnyGun
{
    /// <summary>
    /// The menu's footer: its buttons lead to the menu's pages.
    /// </summary>
    public class FooterButtonManager : MonoBehaviour
    {
        [SerializeField] private PageView _pageView;

        public void OnButtonClicked(int index)
        {
            _pageView.OnButtonFooterClicked(index);
            MainProcess.instance.SetMode(GameModeIndex.NONE);
        }
    }
}
