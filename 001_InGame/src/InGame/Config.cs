using BrateVo.DotRike;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// Screen and timing constants of the dungeon view. World units are screen pixels: the view is 8 map chips
    /// wide, and sprites are drawn for 40-pixel chips.
    /// </summary>
    public static class Config
    {
        const float SpriteChipSize = 40f;

        /// <summary>Width of the visible area in world units.</summary>
        public static float ViewWidth { get; private set; } = 1080f;

        /// <summary>Height of the visible area in world units.</summary>
        public static float ViewHeight { get; private set; } = 1920f;

        /// <summary>Side of one map cell in world units.</summary>
        public static float ActualMapChipSize => ViewWidth / 8f;

        /// <summary>Scale that draws a 40-pixel sprite chip at the actual chip size.</summary>
        public static float SpriteStudioScale => ActualMapChipSize / SpriteChipSize;

        /// <summary>Height the sprite camera shows at the default column count.</summary>
        public static float SpriteStudioCameraSize => ViewHeight;

        /// <summary>The camera is raised by this much while an ad banner covers the bottom.</summary>
        public static float CameraOffsetYForAdBanner { get; set; }

        /// <summary>A hit deals between these percentages of its computed damage.</summary>
        public const int DamageMinCoefficient = 90;
        public const int DamageMaxCoefficient = 110;

        /// <summary>Seconds one step takes in the current walking mode.</summary>
        public static float WalkingDuration { get; set; } = GetWalkingDuration(WalkingMode.Walking);

        public static float GetWalkingDuration(WalkingMode mode)
        {
            return mode == WalkingMode.Dash ? 0.06f : 0.16f;
        }

        /// <summary>
        /// World units per second of a thrown item; diagonal flights cover more ground in the same time.
        /// </summary>
        public static float GetItemThrowSpeed(bool diagonal)
        {
            return ActualMapChipSize * (diagonal ? 12f : 10f);
        }

        /// <summary>
        /// From a cell's position to where a character standing on it is drawn.
        /// </summary>
        public static Vector3 GetCharacterStandPositionOffset()
        {
            return new Vector3(0f, ActualMapChipSize / 4f, 0f);
        }

        /// <summary>
        /// Fits the visible area to the shape of the screen's view port, keeping its width.
        /// </summary>
        public static void ViewSetting(ScreenSetting screenSetting)
        {
            var size = screenSetting.ViewPortSize;
            ViewHeight = ViewWidth * size.y / size.x;
        }
    }

    public enum WalkingMode
    {
        Walking,
        Dash,
    }
}
