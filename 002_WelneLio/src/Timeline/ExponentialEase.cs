/*
 * (e^(kt) − 1)/(e^k − 1) maps 0 to 0 and 1 to 1, with k set by Exponent, default 2. An Exponent of
 * 0 gives 0/0, which is NaN.
 */
using System;

namespace WelneLio.Timeline
{
    public class ExponentialEase : EasingFunction
    {
        public float Exponent { get; set; }

        public override Func<float, float> Function => new Func<float, float>(t => (float)(((Math.Exp(Exponent * t)) - 1.0) / (Math.Exp(Exponent) - 1.0)));

        public ExponentialEase()
        {
            Exponent = 2f;
        }
    }
}
