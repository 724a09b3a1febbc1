using BrateVo.DotRike;
using BrateVo.DotRike.Pages;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DotRike.Host
{
    /// <summary>
    /// The game's one scene as the player loads it: the camera, the event system and the scene
    /// root "Main" with MainScene and ScreenSetting, the canvas that the camera draws. MainScene's
    /// parts come from its prefab.
    /// </summary>
    public static class HostScene
    {
        public static MainScene Load()
        {
            var camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            new GameObject("EventSystem", typeof(EventSystem));

            var main = Object.Instantiate(Resources.Load<GameObject>(nameof(MainScene)));
            main.name = "Main";
            main.AddComponent<ScreenSetting>();
            main.AddComponent<Canvas>();
            return main.GetComponent<MainScene>();
        }
    }
}
