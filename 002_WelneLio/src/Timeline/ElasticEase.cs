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
                    // Both ends return 0 as written. Between them, a sine with period 0.3 is
                    // scaled by 2^(-10t).
                    if (t == 0) return 0;
                    if (t == 1) return 0;

                    float p = 0.3f;
                    // Asin(0) is 0, so s is 0.
                    double s = p / (2 * Math.PI) * Math.Asin(0);
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 1 - s) * (2 * Math.PI) / p));
                });
            }
        }
    }
}
