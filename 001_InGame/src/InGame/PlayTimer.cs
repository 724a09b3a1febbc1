/*
 * Measures play time as a stored total plus the span of the segment currently running, starting
 * from an optional total given in seconds. Start opens a segment, and Pause folds the running
 * segment into the total and freezes it. Continue opens a new segment. Stop folds in any running
 * segment and returns the timer to the not-started state. Each call is ignored when the timer is
 * not in the state it expects.
 */
using System;

namespace InGame
{
    /// <summary>
    /// ゲーム内の時間
    /// 現在DungeonSceneのみ使用。
    /// </summary>
    public class PlayTimer
    {
        DateTimeOffset _startTime;
        TimeSpan _elapsedTime;

        bool _isStarted;

        bool _isPause;


        /// <summary>
        /// 続きのプレイ時間(秒) = 秒までを表示する
        /// </summary>
        public TimeSpan ElapsedTime
        {
            get
            {
                if (_isPause)
                    return _elapsedTime;

                // When not running, the accumulated total (including initial seconds) is returned.
                if (!_isStarted)
                    return _elapsedTime;

                // While running, the total is banked time plus the time since _startTime. For
                // example, 90 s banked and 10 s since the last Continue gives 100 s.
                return DateTimeOffset.UtcNow - _startTime + _elapsedTime;
            }
        }

        public PlayTimer()
        {
            Reset();
        }

        public PlayTimer(int initialTotalSeconds)
        {
            // Reset zeroes the total, so the initial seconds must be assigned after it.
            Reset();
            _elapsedTime = TimeSpan.FromSeconds(initialTotalSeconds);
        }

        public void Reset()
        {
            _isStarted = false;
            _isPause = false;
            _elapsedTime = TimeSpan.Zero;
        }

        public void Start()
        {
            if (_isStarted)
                return;

            _isStarted = true;
            _startTime = DateTimeOffset.UtcNow;
        }

        public void Stop()
        {
            if (!_isStarted)
                return;

            if (!_isPause)
            {
                _elapsedTime += DateTimeOffset.UtcNow - _startTime;
            }

            _isStarted = false;
            _isPause = false;
        }

        public void Pause()
        {
            if (!_isStarted)
                return;

            if (_isPause)
                return;

            _isPause = true;
            _elapsedTime += DateTimeOffset.UtcNow - _startTime;
        }

        public void Continue()
        {
            if (!_isStarted)
                return;

            if (!_isPause)
                return;

            _isPause = false;
            _startTime = DateTimeOffset.UtcNow;
        }
    }
}
