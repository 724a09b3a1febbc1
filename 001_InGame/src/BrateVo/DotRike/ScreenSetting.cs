using UnityEngine;

namespace BrateVo.DotRike
{
    /// <summary>
    /// The screen shape settings, on the scene root "Main": the canvas size the screens are laid out
    /// for, the aspect ratios (width / height) the panels keep to, the current screen and view port
    /// sizes, and the wallpaper behind the pages.
    /// </summary>
    public class ScreenSetting : MonoBehaviour
    {
        /// <summary>
        /// The portrait canvas the screens are laid out for.
        /// </summary>
        [SerializeField] private Vector2 _canvasSize = new Vector2(1080f, 1920f);

        /// <summary>
        /// On screens narrower than this the anchored panels stop growing in height (9:19.5).
        /// </summary>
        [SerializeField] private float _heightMaxAspectRatio = 9f / 19.5f;

        /// <summary>
        /// On screens narrower than this the sized panels stop growing in height, so they stay
        /// inside the safe area (9:18, e.g. width 1080 gives height 2160).
        /// </summary>
        [SerializeField] private float _heightMaxSafeAreaAspectRatio = 0.5f;

        /// <summary>
        /// On screens wider than this the anchored panels stop growing in width (3:4, e.g. a
        /// 2400 x 2400 screen gives a panel 1800 wide).
        /// </summary>
        [SerializeField] private float _widthMaxAspectRatio = 0.75f;

        /// <summary>
        /// Shown behind the pages; the title screen hides it.
        /// </summary>
        [SerializeField] private GameObject _wallpaper;

        public Vector2 CanvasSize => _canvasSize;

        public float CanvasAspectRatio => _canvasSize.x / _canvasSize.y;

        public float HeightMaxAspectRatio => _heightMaxAspectRatio;

        public float HeightMaxSafeAreaAspectRatio => _heightMaxSafeAreaAspectRatio;

        public float WidthMaxAspectRatio => _widthMaxAspectRatio;

        public Vector2 ScreenSize => new Vector2(Screen.width, Screen.height);

        public float ScreenAspectRatio => ScreenSize.x / ScreenSize.y;

        /// <summary>
        /// The size of the view port panel on the current screen, in canvas units: the canvas width,
        /// and a height that follows the screen's shape between the canvas ratio and the safe-area
        /// limit.
        /// </summary>
        public Vector2 ViewPortSize
        {
            get
            {
                var ratio = ScreenAspectRatio;
                if (ratio < _heightMaxSafeAreaAspectRatio)
                {
                    return new Vector2(_canvasSize.x, _canvasSize.x / _heightMaxSafeAreaAspectRatio);
                }
                if (ratio < CanvasAspectRatio)
                {
                    return new Vector2(_canvasSize.x, _canvasSize.x / ratio);
                }
                return _canvasSize;
            }
        }

        public void DisplayWallpaper(bool display)
        {
            if (_wallpaper != null)
            {
                _wallpaper.SetActive(display);
            }
        }
    }
}
