/*
 * Circular easing 1 − √(1 − t²): a quarter circle from 0 to 1.
 */
using System;

namespace WelneLio.Timeline
{
    public class CircleEase : EasingFunction
    {
        public override Func<float, float> Function => new Func<float, float>(t => (float)(1.0f - Math.Sqrt(1f - (t * t))));
    }
}
