/*
 * Keeps a UI panel's RectTransform fitted to the current screen shape, using ratios and sizes from
 * a ScreenSetting component on the object named "Main". Awake caches that setting and the panel
 * and runs Apply once. Update runs Apply again only when ScreenSize differs from the size seen by
 * the last Apply. Apply picks a strategy from the panel's anchors: a centred panel gets a new
 * sizeDelta, and any other panel gets new anchors that letterbox it inside the screen.
 */
using BrateVo.DotRike;
using UnityEngine;

namespace Assets.Scripts.Platforms
{
    /// <summary>
    ///     現在のスクリーンサイズにあわせて、パネルの
    ///     サイズまたはアンカーを変更するスクリプトです。
    /// </summary>
    internal class KeepAspectRatio : MonoBehaviour
    {
        private RectTransform _panel;
        /// <summary>
        /// Screen size seen by the last Apply; Update compares against it every frame so the layout
        /// is only redone when the size changes.
        /// </summary>
        private Vector2 _lastScreenSize;

        private ScreenSetting _screenSetting;

        private ScreenSetting GetScreenSetting()
        {
            var main = GameObject.Find("Main");
            if (main == null)
            {
                return null;
            }

            return main.GetComponent<ScreenSetting>();
        }

        private void Awake()
        {
            _screenSetting = GetScreenSetting();
            _panel = gameObject.GetComponent<RectTransform>();
            Apply();
        }

        private void Update()
        {
            var setting = _screenSetting;
            // If Main or its ScreenSetting was missing at Awake, the layout is never applied
            // again.
            if (setting == null)
            {
                return;
            }

            if (setting.ScreenSize != _lastScreenSize)
            {
                Apply();
            }
        }

        private void Apply()
        {
            _lastScreenSize = _screenSetting.ScreenSize;

            // These are exact float comparisons: only anchors of exactly 0.5 on both axes count as
            // centred.
            if (_panel.anchorMax.x == 0.5f && _panel.anchorMax.y == 0.5f &&
                _panel.anchorMin.x == 0.5f && _panel.anchorMin.y == 0.5f)
            {
                ApplySize(_screenSetting.ScreenSize);
            }
            else
            {
                ApplyAnchor(_screenSetting.ScreenSize);
            }
        }

        private void ApplySize(Vector2 screenSize)
        {
            var canvas = _screenSetting.ScreenAspectRatio;

            Vector2 rect;

            // ScreenAspectRatio falls into one of three bands. Below the safe-area limit, the
            // height is fixed at width / limit; for example, width 1080 with limit 0.5 gives
            // 1080x2160. Between that limit and CanvasAspectRatio, the height follows the screen
            // ratio. Otherwise the canvas size is used unchanged.
            if (canvas < _screenSetting.HeightMaxSafeAreaAspectRatio)
            {
                rect = new Vector2(
                    _screenSetting.CanvasSize.x,
                    _screenSetting.CanvasSize.x / _screenSetting.HeightMaxSafeAreaAspectRatio
                );
            }
            else if (canvas < _screenSetting.CanvasAspectRatio)
            {
                rect = new Vector2(
                    _screenSetting.CanvasSize.x,
                    _screenSetting.CanvasSize.x / canvas
                );
            }
            else
            {
                rect = _screenSetting.CanvasSize;
            }

            _panel.sizeDelta = rect;
        }

        private void ApplyAnchor(Vector2 screenSize)
        {
            GetAnchor(screenSize, out var min, out var max);

            _panel.anchorMin = min;
            _panel.anchorMax = max;
        }

        private void GetAnchor(Vector2 screenSize, out Vector2 anchorMin, out Vector2 anchorMax)
        {
            var canvas = screenSize.x / screenSize.y;

            float itemWidth;
            float itemHeight;

            if (canvas < _screenSetting.HeightMaxAspectRatio)
            {
                itemWidth = screenSize.x;
                itemHeight = itemWidth / _screenSetting.HeightMaxAspectRatio;
            }
            else if (canvas < _screenSetting.CanvasAspectRatio)
            {
                // Between HeightMaxAspectRatio and CanvasAspectRatio the panel stretches over the
                // whole parent.
                anchorMin = Vector2.zero;
                anchorMax = Vector2.one;
                return;
            }
            else if (canvas < _screenSetting.WidthMaxAspectRatio)
            {
                itemHeight = screenSize.y;
                itemWidth = itemHeight * _screenSetting.ScreenAspectRatio;
            }
            else
            {
                itemHeight = screenSize.y;
                itemWidth = itemHeight * _screenSetting.WidthMaxAspectRatio;
            }

            // The spare space is split evenly on both sides, then divided by the screen size to
            // give anchor fractions. For example, a 2400x1080 screen in the last band with
            // WidthMaxAspectRatio 2.0 gives itemWidth 2160, hs 120 and vs 0, so the anchors run
            // 0.05..0.95 across and 0..1 down.
            var hs = (screenSize.x - itemWidth) / 2;
            var vs = (screenSize.y - itemHeight) / 2;

            anchorMin = new Vector2(
                hs / screenSize.x,
                vs / screenSize.y
            );

            anchorMax = new Vector2(
                (screenSize.x - hs) / screenSize.x,
                (screenSize.y - vs) / screenSize.y
            );
        }
    }
}
