using System;
using BrateVo.DotRike;
using BrateVo.DotRike.UI;
using UnityEngine;
using Xunit;

namespace DotRike.Tests.UI
{
    /// <summary>
    /// AspectRatioFitter fits a rect into its parent between two aspect ratios; KeepAspectRatio sizes
    /// or re-anchors a panel from the screen's shape as ScreenSetting gives it.
    /// </summary>
    public class LayoutTests
    {
        private static RectTransform Parent(float width, float height)
        {
            var parent = (RectTransform)new GameObject("Parent", typeof(RectTransform)).transform;
            parent.sizeDelta = new Vector2(width, height);
            return parent;
        }

        private static RectTransform Child(RectTransform parent, string name)
        {
            var child = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            child.SetParent(parent, false);
            return child;
        }

        [Fact]
        public void FitterCapsTheWidthOfAWideParentAndFollowsItsParent()
        {
            Engine.Reset();
            var parent = Parent(2048f, 2048f);
            var child = Child(parent, "Fitted");
            child.gameObject.AddComponent<AspectRatioFitter>();

            // Wider than 9:16: the height stays and the width stops at the iPad ratio 3:4.
            Assert.Equal(2048f, child.rect.height, 3);
            Assert.Equal(1536f, child.rect.width, 3);

            // 1080 x 2400 is narrower than 9:16, so the width stays and the height stops at the
            // iPhoneX ratio 375:734.
            parent.sizeDelta = new Vector2(1080f, 2400f);

            Assert.Equal(Vector2.zero, child.anchorMin);
            Assert.Equal(Vector2.one, child.anchorMax);
            Assert.Equal(1080f, child.rect.width, 3);
            Assert.Equal(1080f * 734f / 375f, child.rect.height, 2);
        }

        [Fact]
        public void LandscapeFitterInvertsTheRatios()
        {
            Engine.Reset();
            var parent = Parent(3000f, 1000f);
            var child = Child(parent, "Fitted");
            var fitter = child.gameObject.AddComponent<AspectRatioFitter>();

            fitter.Orientation = AspectRatioFitter.OrientationType.Landscape;

            // 3000 x 1000 is wider than 16:9, so the height stays and the width stops at 4:3.
            Assert.Equal(1000f, child.rect.height, 3);
            Assert.Equal(1000f * 4f / 3f, child.rect.width, 2);
        }

        private static Type KeepAspectRatio =>
            typeof(ScreenSetting).Assembly.GetType("Assets.Scripts.Platforms.KeepAspectRatio", true);

        private static ScreenSetting Main()
        {
            return new GameObject("Main").AddComponent<ScreenSetting>();
        }

        private static RectTransform Panel(Vector2 anchorMin, Vector2 anchorMax)
        {
            var canvas = Parent(Screen.width, Screen.height);
            var panel = Child(canvas, "Panel");
            panel.anchorMin = anchorMin;
            panel.anchorMax = anchorMax;
            panel.gameObject.AddComponent(KeepAspectRatio);
            return panel;
        }

        [Fact]
        public void ACentredPanelTakesTheCanvasWidthAndAHeightBetweenTheLimits()
        {
            Engine.Reset();
            var setting = Main();
            var canvas = setting.CanvasSize;
            var centre = new Vector2(0.5f, 0.5f);

            // Taller than the safe-area limit: the height stops there.
            Screen.SetResolution(1000, (int)(1000 / (setting.HeightMaxSafeAreaAspectRatio * 0.9f)), true);
            var tall = Panel(centre, centre);
            Assert.Equal(new Vector2(canvas.x, canvas.x / setting.HeightMaxSafeAreaAspectRatio), tall.sizeDelta);

            // Between the limit and the canvas shape: the height follows the screen.
            var ratio = (setting.HeightMaxSafeAreaAspectRatio + setting.CanvasAspectRatio) / 2f;
            Screen.SetResolution(1000, (int)(1000 / ratio), true);
            var between = Panel(centre, centre);
            Assert.Equal(canvas.x / setting.ScreenAspectRatio, between.sizeDelta.y, 2);
            Assert.Equal(setting.ViewPortSize, between.sizeDelta);

            // Wider than the canvas: the canvas size.
            Screen.SetResolution(2000, 2000, true);
            Assert.Equal(canvas, Panel(centre, centre).sizeDelta);
        }

        [Fact]
        public void AStretchedPanelIsReanchoredAndFollowsTheScreen()
        {
            Engine.Reset();
            var setting = Main();

            // Wider than the width limit: the panel keeps that ratio, centred.
            Screen.SetResolution(2400, 2400, true);
            var panel = Panel(Vector2.zero, Vector2.one);
            var side = (1f - setting.WidthMaxAspectRatio) / 2f;
            Assert.Equal(side, panel.anchorMin.x, 4);
            Assert.Equal(1f - side, panel.anchorMax.x, 4);
            Assert.Equal(0f, panel.anchorMin.y, 4);
            Assert.Equal(1f, panel.anchorMax.y, 4);

            // Between the height limit and the canvas shape it spans the screen: applied on the next
            // Update, since the screen size changed.
            var ratio = (setting.HeightMaxAspectRatio + setting.CanvasAspectRatio) / 2f;
            Screen.SetResolution(1000, (int)(1000 / ratio), true);
            Engine.Frame();
            Assert.Equal(Vector2.zero, panel.anchorMin);
            Assert.Equal(Vector2.one, panel.anchorMax);

            // Taller than the height limit: the height stops there, centred.
            Screen.SetResolution(1000, 3000, true);
            Engine.Frame();
            var itemHeight = 1000f / setting.HeightMaxAspectRatio;
            Assert.Equal(0f, panel.anchorMin.x, 4);
            Assert.Equal((3000f - itemHeight) / 2f / 3000f, panel.anchorMin.y, 4);
            Assert.Equal(1f - (3000f - itemHeight) / 2f / 3000f, panel.anchorMax.y, 4);
        }
    }
}
