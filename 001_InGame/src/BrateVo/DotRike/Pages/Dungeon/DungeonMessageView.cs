/*
 * Shows queued messages in a scrolling window that keeps at most two lines after each scroll.
 * Enqueue stores message arrays. Update, run each frame, moves them into the on-screen Messages
 * buffer one array at a time, scrolls when more than two lines are buffered and then drops the
 * oldest lines. After 3.6 seconds with nothing pending, it hides the window by setting alpha to 0.
 * StartInternal picks the font size and bottom padding by language before any text is formatted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using InGame;
using WelneLio.UI.Controls;
using UnityEngine;
using UnityEngine.UI;
using UO = UnityEngine.Object;
namespace BrateVo.DotRike.Pages.Dungeon
{
    public class DungeonMessageView : CommonView
    {
        /// <summary>
        /// Lines currently on screen, oldest first. Add can push the count to four lines, and
        /// Compact trims it back to the newest two.
        /// </summary>
        private class Messages
        {
            public int Count
            {
                get { return _stringQueue.Count; }
            }

            private Queue<string> _stringQueue = new Queue<string>();

            public void Add(string[] ss)
            {
                // Each message array holds one or two lines.
                Assert.IsTrue(ss.Length <= 2);
                foreach (var s in ss)
                {
                    _stringQueue.Enqueue(s);
                }
            }

            public string ToText()
            {
                string ret = string.Empty;

                foreach (var s in _stringQueue)
                {
                    ret += s + "\n";
                }

                // Only a single line keeps its trailing newline: one line a gives a followed by a
                // newline, while lines a and b give a, a newline, then b with nothing after it.
                return _stringQueue.Count > 1 ? ret.TrimEnd('\n') : ret;
            }

            public void Compact()
            {
                while (_stringQueue.Count > 2)
                {
                    _stringQueue.Dequeue();
                }
            }

            public void Clear()
            {
                _stringQueue.Clear();
            }
        }

        /// <summary>
        /// Message arrays waiting to be shown. HasNextMessage reads only this queue, so lines
        /// already on screen don't count.
        /// </summary>
        private Queue<string[]> _queue = new Queue<string[]>();

        private Messages _messages = new Messages();

        [SerializeField]
        private CanvasGroup _canvasGroup;
        [SerializeField]
        private VerticalLayoutGroup _messageLayoutGroup;
        [SerializeField]
        private Text _messageText;
        [SerializeField]
        private ScrollRect _messageWindow;

        private int _fontSize = 30;

        private ScrollState _scrollState;
        private float _scrollElapsed = 0.0f;
        private int _padding = 0;

        public bool HasNextMessage
        {
            get { return _queue.Count > 0; }
        }

        protected override void StartInternal()
        {
            base.StartInternal();

            // Languages other than the four listed keep the field defaults of 30 and 0.
            switch (this.GetDataBagValue<LocalizationManager>().LanguageCode)
            {
                case LanguageCode.ja:
                case LanguageCode.ko:
                case LanguageCode.zh:
                    _fontSize = 30;
                    _padding = 0;
                    break;
                case LanguageCode.en:
                    _fontSize = 26;
                    _padding = 4;
                    break;
            }

            _messageLayoutGroup.padding.bottom = _padding;
        }

        public void Enqueue(string[] message)
        {
            _queue.Enqueue(message);
        }

        private void SetText(string text)
        {
            // Wraps the whole block in one rich-text size tag set to _fontSize, so every line
            // shares the language's font size.
            _messageText.text = string.Format("<size={0}>{1}</size>", _fontSize, text);
        }

        private void SetScrollValue(float value)
        {
            _messageWindow.verticalScrollbar.value = value;
        }

        private void Clear()
        {
            _canvasGroup.alpha = 0.0f;
            _messageText.text = string.Empty;
            _messageWindow.verticalScrollbar.value = 1.0f;
            _scrollElapsed = 0.0f;
            _scrollState = ScrollState.Hidden;
            _messages.Clear();
        }

        public void Update()
        {
            switch (_scrollState)
            {
                case ScrollState.Hidden:
                    // The first array appears at once without scrolling and starts the pause timer
                    // used in ScrollFinished.
                    if (_queue.Count > 0)
                    {
                        _canvasGroup.alpha = 1.0f;
                        _scrollElapsed = 0.0f;
                        _scrollState = ScrollState.ScrollFinished;
                        _messages.Add(_queue.Dequeue());
                        SetText(_messages.ToText());
                        SetScrollValue(1f);
                    }
                    break;

                case ScrollState.Scrolling:
                    _scrollElapsed += Time.deltaTime;
                    // The scroll runs a little faster, 0.3 instead of 0.35 seconds, while more
                    // than two arrays are still waiting.
                    float duration = _queue.Count > 2 ? 0.3f : 0.35f;
                    var value = Mathf.Lerp(1.0f, 0.0f, _scrollElapsed / duration);
                    SetScrollValue(value);
                    // Once the scroll ends, the oldest lines are dropped and the scroll value is
                    // reset to 1, so the remaining two lines appear without movement. Example: a
                    // is shown, then b and c are added, giving three lines; after the scroll only
                    // b and c remain.
                    if (_scrollElapsed >= duration)
                    {
                        _scrollElapsed = 0.0f;
                        _scrollState = ScrollState.ScrollFinished;
                        _messages.Compact();
                        SetText(_messages.ToText());
                        SetScrollValue(1f);
                    }
                    break;

                case ScrollState.ScrollFinished:
                    _scrollElapsed += Time.deltaTime;
                    if (_queue.Count > 0)
                    {
                        // A new array is added at most every 0.18 seconds. It triggers a scroll
                        // only when the buffer then holds more than two lines.
                        if (_scrollElapsed >= 0.18f)
                        {
                            _scrollElapsed = 0.0f;
                            var message = _queue.Dequeue();
                            _messages.Add(message);
                            SetText(_messages.ToText());
                            if (_messages.Count > 2)
                            {
                                _scrollState = ScrollState.Scrolling;
                            }
                            else
                            {
                                _scrollState = ScrollState.ScrollFinished;
                            }
                        }
                    }
                    else
                    {
                        // _scrollElapsed was last reset when a line was added or a scroll ended,
                        // so the window clears 3.6 seconds after the last change.
                        if (_scrollElapsed >= 3.6f)
                        {
                            Clear();
                        }
                    }
                    break;

                default:
                    Assert.Fail();
                    break;
            }
        }

        private enum ScrollState
        {
            Hidden,
            Scrolling,
            ScrollFinished
        }
    }
}
