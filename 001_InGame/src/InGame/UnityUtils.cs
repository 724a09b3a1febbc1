/*
 * Builds game objects from asset-bundle prefabs and positions UI elements. Map-chip objects are
 * instantiated, optionally parented and given the map-chip scale from Utils. UI views are parented
 * without moving their authored layout. Development buttons are loaded by size name and can be
 * pinned to one of nine anchor points with a pixel offset. It also maps a Dir to a z rotation for
 * arrow images and wires drag callbacks onto an EventTrigger.
 */
using System;
using BrateVo.DotRike;
using BrateVo.DotRike.UI;
using WelneLio.Randoms;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
namespace InGame
{
    public static class UnityUtils
    {
        public enum DevelopmentButtonType
        {
            Small, Middle, Large
        }

        /// <summary>
        /// アンカーの指定
        /// </summary>
        public enum RectAnchor
        {
            TopLeft, TopCenter, TopRight,
            MiddleLeft, MiddleCenter, MiddleRight,
            BottomLeft, BottomCenter, BottomRight
        }

        /// <summary>
        /// マップチップ用プレハブを生成し、与えられた親に属させる
        /// </summary>
        /// <param name="prefabPath"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static GameObject Create(string prefabPath, GameObject parent = null)
        {
            var prefab = AssetBundleAssetLoader.Load<GameObject>(prefabPath);
            if (prefab == null)
            {
                // When the prefab does not load, the call starts over with the dummy-sprite path
                // and no parent, so the fallback object is left unparented but still receives the
                // map-chip scale.
                return Create(BundlePath.GetDummySprite());
            }
            
            var obj = UnityEngine.Object.Instantiate(prefab);

            if (parent != null)
            {
                // Scale is set after parenting because SetParent with its default keeps the world
                // transform and rewrites localScale; assigning it afterwards makes the chip scale
                // relative to the parent.
                obj.transform.SetParent(parent.transform);
            }
            obj.transform.localScale = Utils.GetMapChipScale();
            return obj;
        }

        /// <summary>
        /// UIビュー用プレハブを生成し、与えられた親に属させる
        /// </summary>
        /// <param name="prefabPath"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static GameObject CreateUIView(string prefabPath, GameObject parent)
        {
            var prefab = AssetBundleAssetLoader.Load<GameObject>(prefabPath);
            if (prefab == null)
            {
                Assert.Fail("not found prefab: path:{0}", prefabPath);
            }
            var obj = UnityEngine.Object.Instantiate(prefab);
            // Passing false keeps the prefab's local position, anchors and scale as authored, so
            // the view lays out inside the parent instead of keeping its world placement.
            obj.transform.SetParent(parent.transform, false);
            return obj;
        }

        public static CommonButton CreateButton(this GameObject parent, string label, DevelopmentButtonType type)
        {
            // The enum name becomes part of the path, e.g. DevelopmentButtonType.Large loads
            // Development/Button_Large.
            var prefab = AssetBundleAssetLoader.Load<GameObject>($"Development/Button_{type}");
            var button = prefab.Create<CommonButton>(parent);
            button.Label = label;
            return button;
        }

        public static CommonButton CreateButton(this GameObject parent, string label, DevelopmentButtonType type, int x, int y, RectAnchor anchor = RectAnchor.MiddleCenter)
        {
            var button = CreateButton(parent, label, type);
            var rect = button.GetComponent<RectTransform>();
            // Anchors and pivot are set to the same normalized point, and x and y are added to the
            // prefab's existing anchoredPosition, so with TopRight (1,1), x = -20 and y = -10
            // shift the button 20 left and 10 down relative to the top-right corner.
            var pos = GetAnchorPosition(anchor);
            rect.anchorMin = pos;
            rect.anchorMax = pos;
            rect.pivot = pos;
            var position = rect.anchoredPosition;
            position.x += x;
            position.y += y;
            rect.anchoredPosition = position;
            return button;
        }

        public static Vector2 GetAnchorPosition(RectAnchor anchor)
        {
            // Values are normalized RectTransform coordinates with (0,0) at bottom-left;
            // MiddleCenter and any unlisted value fall into default and get (0.5, 0.5).
            switch (anchor)
            {
                case RectAnchor.TopLeft:
                    return Vector2.up;
                case RectAnchor.TopCenter:
                    return new Vector2(0.5f, 1.0f);
                case RectAnchor.TopRight:
                    return Vector2.one;
                case RectAnchor.MiddleLeft:
                    return new Vector2(0.0f, 0.5f);
                default:
                    return new Vector2(0.5f, 0.5f);
                case RectAnchor.MiddleRight:
                    return new Vector2(1.0f, 0.5f);
                case RectAnchor.BottomLeft:
                    return Vector2.zero;
                case RectAnchor.BottomCenter:
                    return new Vector2(0.5f, 0.0f);
                case RectAnchor.BottomRight:
                    return Vector2.right;
            }
        }
        
        public static Vector3 GetArrowImageRotationAngle(Dir dir)
        {
            var angle = 0.0f;
            // Down is 0 and the angle grows by 45 per step through RightDown, Right, RightUp, Up,
            // LeftUp, Left and LeftDown; any other Dir value leaves the angle at 0.
            switch (dir)
            {
                case Dir.Left:
                    angle = 270.0f;
                    break;
                case Dir.LeftDown:
                    angle = 315.0f;
                    break;
                case Dir.Down:
                    angle = 0.0f;
                    break;
                case Dir.RightDown:
                    angle = 45.0f;
                    break;
                case Dir.Right:
                    angle = 90.0f;
                    break;
                case Dir.RightUp:
                    angle = 135.0f;
                    break;
                case Dir.Up:
                    angle = 180.0f;
                    break;
                case Dir.LeftUp:
                    angle = 225.0f;
                    break;
            }

            return new Vector3(0.0f, 0.0f, angle);
        }

        public static void AddDragEventTriger(this GameObject obj, 
            Action<PointerEventData> beginDrag, Action<PointerEventData> onDrag, Action<PointerEventData> endDrag)
        {

            // A new EventTrigger is added on each call, and a null callback simply gets no entry;
            // each listener casts the BaseEventData to PointerEventData, which drag events
            // deliver.
            var trigger = obj.AddComponent<EventTrigger>();
            
            if (onDrag != null)
            {
                var entry = new EventTrigger.Entry
                {
                    eventID = EventTriggerType.Drag
                };
                entry.callback.AddListener(data => onDrag((PointerEventData)data));
                trigger.triggers.Add(entry);
            }
            
            if (beginDrag != null)
            {
                var entry = new EventTrigger.Entry
                {
                    eventID = EventTriggerType.BeginDrag
                };
                entry.callback.AddListener(data => beginDrag((PointerEventData)data));
                trigger.triggers.Add(entry);
            }
            
            if (endDrag != null)
            {
                var entry = new EventTrigger.Entry
                {
                    eventID = EventTriggerType.EndDrag
                };
                entry.callback.AddListener(data => endDrag((PointerEventData)data));
                trigger.triggers.Add(entry);
            }
        }
    }
}
