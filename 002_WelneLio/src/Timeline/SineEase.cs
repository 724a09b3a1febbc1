/*
 * Sine easing 1 − sin((1 − t)·π/2), so 0.5 maps to about 0.293.
 */
using System;

namespace WelneLio.Timeline
{
    public class SineEase : EasingFunction
    {
        public override Func<float, float> Function => new Func<float, float>(t => (float)(1.0 - (Math.Sin((1.0 - t) * (Math.PI * 0.5)))));
    }
}
