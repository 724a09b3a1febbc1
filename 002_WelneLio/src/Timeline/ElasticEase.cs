using System;

namespace WelneLio.Timeline
{
    public class ElasticEase : EasingFunction
    {
        public override Func<float, float> Function
        {
            get
            {
                return new Func<float, float>(t =>
                {
                    // The curve starts at 0 and ends at 1. Between them, a sine with period 0.3 is
                    // scaled by 2^(-10t) and offset by 1.
                    if (t == 0) return 0;
                    if (t == 1) return 1;

                    float p = 0.3f;
                    // Asin(1) is pi/2, so s is p/4 and the curve leaves 0 smoothly.
                    double s = p / (2 * Math.PI) * Math.Asin(1);
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 1 - s) * (2 * Math.PI) / p) + 1);
                });
            }
        }
    }
}
