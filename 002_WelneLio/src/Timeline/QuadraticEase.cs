/*
 * Quadratic easing t², so 0.5 maps to 0.25.
 */
using System;

namespace WelneLio.Timeline
{
    public class QuadraticEase : EasingFunction
    {
        public override Func<float, float> Function => new Func<float, float>(t => t * t);
    }
}
