/*
 * Raises t to Power, which defaults to 2 and so matches QuadraticEase. With Power 3, 0.5 gives
 * 0.125.
 */
using System;

namespace WelneLio.Timeline
{
    public class PowerEase : EasingFunction
    {
        public double Power { get; set; }

        public override Func<float, float> Function => new Func<float, float>(t => (float)Math.Pow(t, Power));

        public PowerEase()
        {
            Power = 2;
        }
    }
}
