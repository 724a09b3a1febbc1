/*
 * Debug menu list. `AddContent` instantiates a button prefab under the content root for each entry
 * and sets its label. On click, the entry's callback runs and its bool result is pushed to
 * `ObserveItemClick` subscribers. `Clear` destroys all entries and can scroll the list back to the
 * top.
 */
using System;
using System.Reactive.Subjects;
using UnityEngine;
using UnityEngine.UI;
using BrateVo.DotRike.UI;

namespace InGame
{
    /// <summary>
    /// デバッグリストビュー
    /// </summary>
    public class DebugListView : MonoBehaviour
    {
        [SerializeField] GameObject _contentRoot;
        [SerializeField] RectTransform _prefab;

        Subject<bool> _subjectItemClick = new Subject<bool>();
        /// <summary>
        /// アイテム押下
        /// </summary>
        public IObservable<bool> ObserveItemClick => _subjectItemClick;

        /// <summary>
        /// クリア
        /// </summary>
        public void Clear(bool resetScrollPosition = true)
        {
            foreach (Transform child in _contentRoot.transform)
            {
                // Unity's Destroy takes effect at the end of the frame, so the children are still
                // present while this loop runs.
                Destroy(child.gameObject);
            }
            if (resetScrollPosition)
            {
                // A vertical normalized position of 1 is the top of the scroll area.
                transform.GetComponentInChildren<ScrollRect>().verticalNormalizedPosition = 1f;
            }
        }

        /// <summary>
        /// ビューの追加
        /// </summary>
        public void AddContent(string title, Func<bool> clickCallback)
        {
            var item = Instantiate(_prefab);
            // Passing false keeps the prefab's local layout rather than its world position under
            // the new parent.
            item.SetParent(_contentRoot.transform, false);

            var view = item.GetComponent<CommonButton>();

            view.Label = title;
            view.Click.Subscribe(_ =>
            {
                // The callback's return value is forwarded as the click event's payload.
                var isOpen = clickCallback();
                _subjectItemClick.OnNext(isOpen);
            });
        }
    }
}
