/*
 * Stretches a RectTransform across its parent, then shrinks one axis through sizeDelta so the
 * rect's aspect ratio stays within configured device ratios. The base resolution picks the axis. A
 * parent narrower than the base ratio keeps full width and gets a height limited by the
 * vertical-stretch ratio. Any other parent keeps full height and gets a width limited by the
 * horizontal-stretch ratio. Recalculation runs on enable, on property changes and when the rect's
 * dimensions change, and only while the component is active. A DrivenRectTransformTracker locks
 * the edited properties against manual changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using UnityEngine.UI;

namespace BrateVo.DotRike.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour,ILayoutSelfController {

        // リサイズタイプ
        public enum OrientationType {
            Portrait,
            Landscape
        }

        /// <summary>
        /// Only the ratios matter. In portrait these give about 0.511, 0.5625 and 0.75.
        /// </summary>
        static Vector2 iPhoneXResolution = new Vector2(375f, 734f);
        static Vector2 iPhoneResolution = new Vector2(9, 16);
        static Vector2 iPadResolution = new Vector2(3, 4);
        
        // 中途半端なデバイス
        public enum AspectType{
            iPhoneX,
            iPhone,
            iPad
        }

        [SerializeField] OrientationType _orientationType;
        [SerializeField] AspectType _baseResolution = AspectType.iPhone;
        /// <summary>
        /// Left at the enum default, which is iPhoneX.
        /// </summary>
        [SerializeField] AspectType _verticalStretch;
        [SerializeField] AspectType _horizontalStrech = AspectType.iPad;

        public OrientationType Orientation {
            get {
                return _orientationType;
            }

            set {
                if (SetStruct(ref _orientationType, value)) {
                    SetDirty();
                }
            }
        }

        public AspectType BaseResolution {
            get {
                return _baseResolution;
            }
            set {
                if (SetStruct(ref _baseResolution, value)) {
                    SetDirty();
                }
            }
        }
        public AspectType VerticalStretch {
            get {
                return _verticalStretch;
            }
            set {
                if (SetStruct(ref _verticalStretch, value)) {
                    SetDirty();
                }
            }
        }
        public AspectType HorizontalStrech {
            get {
                return _horizontalStrech;
            }
            set {
                if (SetStruct(ref _horizontalStrech, value)) {
                    SetDirty();
                }
            }
        }

        [NonSerialized] RectTransform _rect;
        private RectTransform rectTransform {
            get {
                if (_rect == null) {
                    _rect = GetComponent<RectTransform>();
                }
                return _rect;
            }
        }

        DrivenRectTransformTracker _tracker;

        protected AspectRatioFitter() { }

        protected override void OnEnable() {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnDisable() {
            // Releasing the driven properties and requesting a rebuild hands the rect back to
            // other layout code while this component is disabled.
            _tracker.Clear();
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange() {
            UpdateRect();
        }
        //レイアウト再構築処理
        private void UpdateRect() {
            if (!IsActive()) { return; }

            _tracker.Clear();
            // The tracker is cleared first, so only the properties driven by this pass stay
            // registered.
            _tracker.Add(this, rectTransform, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.SizeDelta);
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.anchoredPosition = Vector2.zero;

            var sizeDelta = Vector2.zero;
            var parentSize = GetParentSize();

            
            //デバイスサイズと指定された解像度を比較。
            float defaultAspect = GetAspectRatio(_baseResolution);

            // True when the parent is narrower than the base ratio. Example in portrait, with base
            // iPhone 0.5625 and vertical iPhoneX: a 375x812 parent has ratio about 0.462. The
            // aspect becomes max(0.462, 0.511), the height is 375/0.511 = 734, and sizeDelta.y is
            // 734-812 = -78.
            if (parentSize.y * defaultAspect > parentSize.x) {
                var aspect = Mathf.Max(parentSize.x / parentSize.y, GetAspectRatio(VerticalStretch));
                sizeDelta.y = GetSizeDeltaToProduceSize(parentSize.x / aspect, 1);
            } else {
                // Example in portrait with horizontal iPad: a 1000x1000 parent has ratio 1. The
                // aspect becomes min(1, 0.75), the width is 750 and sizeDelta.x is -250. A parent
                // ratio between the base and 0.75 yields its own width, leaving sizeDelta.x at 0.
                var aspect = Mathf.Min(parentSize.x / parentSize.y, GetAspectRatio(HorizontalStrech));
                sizeDelta.x = GetSizeDeltaToProduceSize(parentSize.y * aspect, 0);
            }

            rectTransform.sizeDelta = sizeDelta;
        }
        

        /// <summary>
        /// With anchors at 0 and 1 the anchored span equals the parent size, so the result is the
        /// target size minus the parent size on that axis (0 is x, 1 is y).
        /// </summary>
        private float GetSizeDeltaToProduceSize(float size, int axis) {
            return size - GetParentSize()[axis] * (rectTransform.anchorMax[axis] - rectTransform.anchorMin[axis]);
        }

        private Vector2 GetParentSize() {
            var parent = rectTransform.parent as RectTransform;
            // Without a RectTransform parent the size is zero.
            if (!parent) { return Vector2.zero; }
            return parent.rect.size;
        }

        private float GetAspectRatio(AspectType type)
        {
            var res = GetResolution(type);

            // Landscape uses height over width of the resolution, for example 16/9 for iPhone.
            switch (_orientationType)
            {
                case OrientationType.Portrait:
                    return res.x / res.y;
                case OrientationType.Landscape:
                     return res.y / res.x;
            }

            //とりあえずPortrait想定で
            return res.x / res.y;

        }

        private Vector2 GetResolution(AspectType type)
        {
            switch (type)
            {
                case AspectType.iPhoneX:
                   return iPhoneXResolution;

                case AspectType.iPhone:
                   return  iPhoneResolution;

                case AspectType.iPad:
                   return iPadResolution;
            }
             // Values outside the enum fall back to the iPhone ratio.
             return iPhoneResolution;
        }

        /// <summary>
        /// The layout-controller callbacks do nothing. Sizing happens in UpdateRect instead.
        /// </summary>
        public virtual void SetLayoutHorizontal() {}
        public virtual void SetLayoutVertical() {}

        protected void SetDirty() {
            if (!IsActive()) { return; }
            UpdateRect();
        }

        /// <summary>
        /// Returns true only when the value actually changed, so the setters recalculate only on a
        /// real change.
        /// </summary>
        private static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct {
            if (currentValue.Equals(newValue)) {
                return false;
            }
            currentValue = newValue;
            return true;
        }
    }
}
