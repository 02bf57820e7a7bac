using UnityEngine;

namespace SpinnyGun.Play
{
    /// <summary>The scene of a Spinny Gun build, made in code (engine scenes are not written).</summary>
    static partial class Scene
    {
        internal static Transform canvas;

        /// <summary>A popup under the PopupView, given the shared frame's title, content and buttons.</summary>
        static T Framed<T>(string name) where T : TORDATRA.TelbetorStarterKit.Popup
        {
            var popups = canvas.GetComponentInChildren<TORDATRA.TelbetorStarterKit.PopupView>(true).transform;
            var frame = popups.Find("Frame");
            return Ui<T>(name, popups)
                .Set("_titleTextUI", frame.Find("Title").GetComponent<UnityEngine.UI.Text>())
                .Set("_contentTextUI", frame.Find("Content").GetComponent<UnityEngine.UI.Text>())
                .Set("_mainBtnText", frame.Find("MainButton/MainButtonText").GetComponent<UnityEngine.UI.Text>())
                .Set("_mainButton", frame.Find("MainButton").GetComponent<UnityEngine.UI.Button>())
                .Set("_closeButton", frame.Find("CloseButton").GetComponent<UnityEngine.UI.Button>());
        }

        public static void Build()
        {
            SceneKit.Begin();
            BuildRun();
            BuildScreens();
            BuildPages();
            BuildShop();
            BuildRewards();
            SceneKit.FillDefaults();
        }
    }
}
