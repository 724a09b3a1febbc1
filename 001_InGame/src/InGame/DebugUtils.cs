/*
 * Draws debug shapes by spawning one LineRenderer object from an asset-bundle prefab per segment.
 * `DrawRect` calls the float overload once per edge, and that overload builds vectors for the
 * Vector3 overload.
 */
using UnityEngine;
using UnityEngine.UI;

namespace InGame
{
    public static class DebugUtils
    {
        public static void DrawLine(Vector3 begin, Vector3 end)
        {
            // Both ends are put on z = 0 whatever depth was passed in.
            begin.z = end.z = 0f;

            // No reference to the new object is kept, so each drawn line stays in the scene.
            var line = GameObject.Instantiate<GameObject>(
                AssetBundleAssetLoader.Load<GameObject>(BundlePath.GetDebugLine())
            ).GetComponent<LineRenderer>();
            line.sortingLayerName = "Front Base";
            line.positionCount = 2;
            line.SetPosition(0, begin);
            line.SetPosition(1, end);
        }

        public static void DrawLine(float x1, float y1, float x2, float y2)
        {
            DrawLine(
                new Vector3(x1, y1),
                new Vector3(x2, y2)
            );
        }

        /// <summary>
        /// Rectに添って枠を表示する
        /// </summary>
        public static void DrawRect(Rect rect)
        {
            // Edges run between (x, y) and (x+width, y+height). For example, Rect(0,0,2,1) yields
            // (0,0)-(2,0), (0,0)-(0,1), (2,0)-(2,1) and (0,1)-(2,1).
            var left = rect.x;
            var top = rect.y;
            var width = rect.width;
            var height = rect.height;
            // Top:
            DrawLine(left, top, left + width, top);
            // Left:
            DrawLine(left, top, left, top + height);
            // Right:
            DrawLine(left + width, top, left + width, top + height);
            // Bottom:
            DrawLine(left, top + height, left + width, top + height);
        }
    }
}
