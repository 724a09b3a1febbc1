/*
 * Bounce easing built from four parabolas, each with coefficient 7.5625 and with breaks at 4/11,
 * 8/11 and 10/11. Their peaks rise through 3/4, 15/16 and 63/64, and the last segment ends at
 * exactly 1.
 */
using System;

namespace WelneLio.Timeline
{
    public class BounceEase : EasingFunction
    {
        public override Func<float, float> Function => new Func<float, float>(t =>
        {
            if (t < 4.0 / 11.0)
            {
                // 7.5625 is 121/16, so at t = 4/11 this gives 121/16 · 16/121 = 1, meeting the
                // next segment.
                t = (7.5625f * t * t);
            }
            else if (t < 8.0 / 11.0)
            {
                var m = 7.5625f;
                var d = (t - (6.0f / 11.0f));
                t = d;
                t = (m * d * t + 3.0f / 4.0f);
            }
            else if (t < 10.0 / 11.0f)
            {
                var m = 7.5625f;
                var d = (t - (9.0f / 11.0f));
                t = d;
                t = (m * d * t + 15.0f / 16.0f);
            }
            else
            {
                var m = 7.5625f;
                var d = (t - (21.0f / 22.0f));
                t = d;
                t = (m * d * t + 63.0f / 64.0f);
            }
            return t;
        });
    }
}
