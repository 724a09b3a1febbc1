/*
 * An Image that forwards its crossfades to every other Graphic beneath it, so color or alpha
 * transitions on the parent also reach its children. The child list is gathered on start, when the
 * transform's parent changes, and lazily when empty at crossfade time. UpdateGraphics also copies
 * the image's current renderer color onto each child.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    /// <summary>
    /// 子要素にグラフィックを持つコンテナとしてのImage
    /// </summary>
    public class ImageGroup : Image
    {
        /// <summary>
        /// 対象のGraphic
        /// </summary>
        List<Graphic> _targetGraphics = new List<Graphic>();

        protected override void Start()
        {
            base.Start();
            UpdateGraphics();
        }

        public override void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            base.CrossFadeAlpha(alpha, duration, ignoreTimeScale);

            // The lazy scan covers crossfades that arrive before Start. An image with no child
            // graphics rescans on every call.
            if (!_targetGraphics.EmptyIfNull().Any())
            {
                GetGraphics();
            }
            foreach (var graphic in _targetGraphics)
            {
                graphic.CrossFadeAlpha(alpha, duration, ignoreTimeScale);
            }
        }

        public override void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            base.CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, useRGB);

            if (!_targetGraphics.EmptyIfNull().Any())
            {
                GetGraphics();
            }
            foreach (var graphic in _targetGraphics)
            {
                graphic.CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, useRGB);
            }
        }


        protected override void OnTransformParentChanged()
        {
            base.OnTransformParentChanged();
            GetGraphics();
        }


        private void GetGraphics()
        {
            // Inactive children are included, and the image itself is removed from the list
            // because GetComponentsInChildren also returns the component on the same object.
            var graphics = GetComponentsInChildren<Graphic>(true);
            _targetGraphics = graphics.Where(x => x != this).ToList();
        }


        [ContextMenu("Update Graphics")]
        public void UpdateGraphics()
        {
            GetGraphics();
            // Copies the current renderer color right away, so children match the image before any
            // crossfade runs.
            var color = canvasRenderer.GetColor();
            foreach (var graphic in _targetGraphics)
            {
                graphic.canvasRenderer.SetColor(color);
            }
        }
    }
}
