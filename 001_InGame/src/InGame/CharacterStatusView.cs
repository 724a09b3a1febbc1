/*
 * Keeps one status-effect icon per StatusType under a parent GameObject and, when more than one
 * icon exists, cycles through them so only one is visible at a time. Add and Remove keep the list
 * and the icon objects in step and restart the cycle after each change. Activate and Deactivate
 * show or hide the icons without changing the list. A status whose icon path is null is still
 * recorded, so Contains and Remove work for it, but it has no GameObject and is skipped by showing
 * and cycling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GeneratedCommon;
using BrateVo.DotRike;
using Library_SpriteStudio.Utility;
using WelneLio.Timer;

namespace InGame
{
    // 状態異常表示をまとめるやつ
    public class CharacterStatusView : IDisposable
    {
        private struct StatusDatum
        {
            public StatusType StatusType { get; private set; }
            public GameObject GameObject { get; private set; }
            public Script_SpriteStudio_Root SSRoot { get; private set; }

            public StatusDatum(StatusType statusType, GameObject gameObject, Script_SpriteStudio_Root root) : this()
            {
                StatusType = statusType;
                GameObject = gameObject;
                SSRoot = root;
            }

            /// <summary>
            /// Activates both the icon object and its SpriteStudio root; entries without an icon do
            /// nothing.
            /// </summary>
            public void Show()
            {
                if (GameObject != null) {
                    GameObject.SetActive(true);
                    SSRoot.gameObject.SetActive(true);
                }
            }

            /// <summary>
            /// Only the SpriteStudio root is deactivated; the icon object itself keeps its active
            /// state.
            /// </summary>
            public void Hide()
            {
                if (GameObject != null) {
                    SSRoot.gameObject.SetActive(false);
                }
            }
        }

        private class IconSwitchingAnimation
        {
            private IDisposable _disposable;

            public void StartIf(List<StatusDatum> statusList)
            {
                // Stopping first means repeated calls never leave two timers running.
                Stop();
                var icons = statusList.Where(e => e.GameObject != null).ToArray();
                // With zero or one icon no timer starts, and a single icon stays as Show left it.
                if (1 < icons.Length) {
                    // cache is the index shown on the next tick; with three icons it runs 2, 0, 1,
                    // 2 and so on, wrapping after the last index.
                    var cache = icons.Length - 1;
                    Action handler = () => {
                        for (int i = 0; i < icons.Length; i++) {
                            icons[i].GameObject.SetActive(i == cache);
                            if (i == cache) {
                                icons[i].SSRoot.AnimationPlay();
                            }
                        }
                        cache = (cache + 1) == icons.Length ? 0 : cache + 1;
                    };
                    // Ticks every second; the disposable kept here is what Stop releases.
                    _disposable = IntervalUpdater.Start(handler, TimeSpan.FromSeconds(1), ErrorHandlingMethod.Ignore, true);
                }
            }

            public void Stop()
            {
                if (_disposable != null) {
                    _disposable.Dispose();
                    _disposable = null;
                }
            }
        }

        private GameObject _parent;
        private IconSwitchingAnimation _iconSwitchingAnimation = new IconSwitchingAnimation();
        private List<StatusDatum> _statusList = new List<StatusDatum>();

        public CharacterStatusView(GameObject parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Only the timer is stopped; the icon objects stay under the parent.
        /// </summary>
        public void Dispose()
        {
            _iconSwitchingAnimation.Stop();
        }

        public void Activate()
        {
            ResetIconSwitchingAnimation();
        }

        public void Deactivate()
        {
            _iconSwitchingAnimation.Stop();
            foreach (var item in _statusList) {
                item.Hide();
            }
        }

        private void ResetIconSwitchingAnimation()
        {
            foreach (var item in _statusList) {
                item.Show();
            }
            _iconSwitchingAnimation.StartIf(_statusList);
        }

        private bool Contains(StatusType statusType)
        {
            return _statusList.Exists(e => e.StatusType == statusType);
        }

        public void Add(StatusType statusType)
        {
            // Each status type may appear at most once; adding a duplicate fails this assertion.
            Assert.IsFalse(Contains(statusType));
            _statusList.Add(CreateStatus(statusType));
            ResetIconSwitchingAnimation();
        }

        public void Remove(StatusType statusType)
        {
            Assert.IsTrue(Contains(statusType));
            // The cycle stops before the icon is destroyed so no later tick reaches a destroyed
            // object.
            _iconSwitchingAnimation.Stop();
            for (int i = 0; i < _statusList.Count; i++) {
                if (_statusList[i].StatusType == statusType) {
                    if (_statusList[i].GameObject != null) {
                        GameObject.Destroy(_statusList[i].GameObject);
                    }
                    // Only the first match is removed, which is enough because Add rejects
                    // duplicates.
                    _statusList.RemoveAt(i);
                    break;
                }
            }
            ResetIconSwitchingAnimation();
        }

        public void Clear()
        {
            _iconSwitchingAnimation.Stop();
            // Iterates over a copy because Remove deletes from _statusList; each Remove also
            // restarts the cycle, which ends with an empty list.
            foreach (var status in _statusList.ToArray()) {
                Remove(status.StatusType);
            }
            ResetIconSwitchingAnimation();
        }

        private StatusDatum CreateStatus(StatusType statusType)
        {
            var prefabPath = BundlePath.GetStatusIcon(statusType);
            // Without a prefab for this type, an entry with no objects is stored so the type is
            // still tracked.
            if (prefabPath == null) {
                return new StatusDatum(statusType, null, null);
            }

            var gameObj = UnityUtils.Create(prefabPath, _parent);
            gameObj.transform.localPosition = new Vector3(0, -2, 0);
            gameObj.transform.localScale = Vector3.one;
            var ssRoot = Library_SpriteStudio.Utility.Parts.RootGetChild(gameObj);
            return new StatusDatum(statusType, gameObj, ssRoot);
        }
    }
}
