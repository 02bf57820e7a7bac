using UnityEngine;

namespace SpinnyGun.Play
{
    /// <summary>The scene of a Spinny Gun build, made in code (engine scenes are not written).</summary>
    static partial class Scene
    {
        internal static Transform canvas;

        /// <summary>A popup under the PopupView, with a frame of its own: title, content, main button and close button.</summary>
        static T Framed<T>(string name) where T : TORDATRA.TelbetorStarterKit.Popup
        {
            var popup = Ui<T>(name, canvas.GetComponentInChildren<TORDATRA.TelbetorStarterKit.PopupView>(true).transform);
            // A CanvasGroup: the lucky wheel fades the main button out while it spins, through the button's parent.
            var frame = Ui<CanvasGroup>("Frame", popup.transform).transform;
            popup.Set("_titleTextUI", SceneKit.Label("Title", frame)).Set("_contentTextUI", SceneKit.Label("Content", frame));
            var main = SceneKit.Button("MainButton", frame);
            return popup.Set("_mainButton", main).Set("_mainBtnText", SceneKit.Label("MainButtonText", main.transform))
                .Set("_closeButton", SceneKit.Button("CloseButton", frame));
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
