/*
 * A UI graphic whose mesh is cleared after the base fills it, so it takes up a rect for pointer
 * raycasts while drawing nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    /// <summary>
    /// マウスキャスト用グラフィック
    /// </summary>
    public class GraphicCast : Graphic
    {
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            base.OnPopulateMesh(vh);
            vh.Clear();
        }
    }
}
