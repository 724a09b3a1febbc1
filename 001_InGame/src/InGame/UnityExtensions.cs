/*
 * Extension helpers for visual changes on Unity objects: a coroutine that fades a UI graphic's
 * alpha, plus two direct setters for a sprite's alpha and an object's scale.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace InGame
{
    public static class UnityExtensions
    {
        public static IEnumerator Fade(this MaskableGraphic graphic, float fm, float to, float duration)
        {
            // The color is read once, so only alpha changes during the fade, and any RGB change
            // made elsewhere mid-fade is overwritten by this copy on the next step.
            var color = graphic.color;
            yield return CAction.Lerp(duration, fm, to, alpha =>
            {
                color.a = alpha;
                graphic.color = color;
            });
        }

        public static void SetAlpha(this GameObject obj, float a)
        {
            var spriteRenderer = obj.GetComponent<SpriteRenderer>();
            var color = spriteRenderer.color;
            color.a = a;
            spriteRenderer.color = color;
        }

        public static void ScaleBy(this GameObject obj, float scaleFactor)
        {
            var scale = obj.transform.localScale;
            obj.transform.localScale = scale * scaleFactor;
        }
    }
}
