using UnityEngine;
using Weltavex;

namespace Fly
{
    /// <summary>
    /// The Splash scene: a camera and the SplashWidget panel with its fading child, whose own
    /// SceneManager.LoadSceneAsync("Fly") takes the game on.
    /// </summary>
    public static class SplashScene
    {
        public static void Build()
        {
            Kit.MainCamera(Kit.Root("Main Camera"));

            GameObject canvas = Kit.Root("Canvas");
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<UnityEngine.UI.CanvasScaler>();
            GameObject splash = Kit.Child(canvas, "SplashWidget");
            Kit.Group(splash, true);
            GameObject logo = Kit.Child(splash, "Logo");
            CanvasGroup logoCG = Kit.Group(logo, false);
            Kit.Text(logo, "Title", "Weltavex");
            SplashWidget widget = splash.AddComponent<SplashWidget>();
            widget.childCG = logoCG;
            widget.shaderCollection = new ShaderVariantCollection();
        }
    }
}
