/*
 * Turns t into _steps evenly spaced levels from 0 to 1. The constructor rejects fewer than one
 * step.
 */
using System;

namespace WelneLio.Timeline
{
    public class Steps : EasingFunction
    {
        private int _steps;

        public Steps(int steps)
        {
            if(steps < 1) throw new ArgumentOutOfRangeException();
            _steps = steps;
        }

        public override Func<float, float> Function => new Func<float, float>(t =>
        {
            if (_steps == 1) return 1f;

            var s = 1f / _steps;
            var a = (int)(t / s);
            // With 4 steps, t = 0.3 gives level 1, which is 1/3. t = 1 gives level 4, which is 4/3
            // and is capped at 1.
            return Math.Min(1f, a * (1f / (_steps - 1)));
        });
    }
}
