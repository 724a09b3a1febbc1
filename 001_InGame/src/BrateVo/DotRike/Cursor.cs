/*
 * Turns a per-frame held/not-held flag into key-repeat pulses on the On stream. The first frame
 * held fires at once. A second pulse follows once the hold has lasted over 0.5 s, then one every
 * 0.1 s while still held, and releasing starts over. Update has to be called once per frame,
 * because it adds Time.deltaTime on each call.
 */
using System;
using System.Reactive.Subjects;
using UnityEngine;

namespace BrateVo.DotRike
{

    /// <summary>
    /// カーソルの入力を受け取れる
    /// </summary>
    public class Cursor
    {
        private const float DefaultFirstRepeatSec = 0.5f;
        private const float DefaultRepeatSec = 0.1f;

        private Subject<Null> _on = new Subject<Null>();
        private float? _onSec;
        private float _repeatSec = 0.5f;

        public IObservable<Null> On
        {
            get
            {
                return _on;
            }
        }

        public void Update(bool pressed)
        {
            if (pressed)
            {
                if (_onSec == null)
                {
                    _on.OnNext(null);
                    _onSec = 0f;
                    _repeatSec = DefaultFirstRepeatSec;
                }
                else if (_onSec > _repeatSec)
                {
                    _on.OnNext(null);
                    _onSec = 0f;
                    _repeatSec = DefaultRepeatSec;
                }
                _onSec += Time.deltaTime;
            }
            else
            {   
                _onSec = null;
            }
        }
    }
}
