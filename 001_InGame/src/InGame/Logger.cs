/*
 * Keeps the ten most recent warnings and errors in two separate bounded queues. After each
 * addition it notifies subscribers with that queue's new count and a show flag. The Log methods
 * carry Conditional("DEBUG"), so calls to them are dropped from builds without that symbol, and
 * the queues then stay empty. GetWarnings and GetErrors join the retained entries oldest first,
 * separated by newlines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;

/// <summary>
/// ゲーム内でのログ出力を表すクラス
/// </summary>
namespace InGame
{
    public class Logger
    {
        private const int MaxQueueSize = 10;//最大10個
        private Queue<string>
            _warningQueue = new Queue<string>(), _errorQueue = new Queue<string>();

        private Subject<Tuple<int, bool>>
            _subjectWarningAdd = new Subject<Tuple<int, bool>>(),
            _subjectErrorAdd = new Subject<Tuple<int, bool>>();

        public IObservable<System.Tuple<int, bool>> ObserveWarningAdd
        {
            get { return _subjectWarningAdd; }
        }

        public IObservable<System.Tuple<int, bool>> ObserveErrorAdd
        {
            get { return _subjectErrorAdd; }
        }

        [Conditional("DEBUG")] //デバックのときにログにを出す
        public void LogWarning(string s , bool isShowing = true)
        {
            // When the queue already holds MaxQueueSize entries, the oldest is dropped first, so
            // Count never exceeds ten. For example, the eleventh warning evicts the first one and
            // reports a count of 10.
            if (MaxQueueSize <= _warningQueue.Count)
            {
                _warningQueue.Dequeue();
            }
            _warningQueue.Enqueue(s);
            _subjectWarningAdd.OnNext(new Tuple<int, bool>(_warningQueue.Count , isShowing));
        }

        [Conditional("DEBUG")]//デバックのときにログにを出す
        public void LogError(string s , bool isShowwing = true)
        {
            if (MaxQueueSize <= _errorQueue.Count)
            {
                _errorQueue.Dequeue();
            }
            _errorQueue.Enqueue(s);
            _subjectErrorAdd.OnNext(new Tuple<int, bool>(_errorQueue.Count , isShowwing));
        }

        public string GetWarnings()
        {
            return string.Join("\n" , _warningQueue.ToArray());
        }

        public string GetErrors()
        {
            return string.Join("\n" , _errorQueue.ToArray());
        }
    }
}
