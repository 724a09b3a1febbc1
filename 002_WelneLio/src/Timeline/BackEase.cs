/*
 * Back easing t³ − A·t·sin(πt), which dips below 0 before reaching 1. With Amplitude 1, t = 0.5
 * gives −0.375.
 */
using System;

namespace WelneLio.Timeline
{
    public class BackEase : EasingFunction
    {
        public override Func<float, float> Function => new Func<float, float>(t => (float)((t * t * t) - (t * Amplitude * Math.Sin(t * Math.PI))));

        public float Amplitude { get; set; }

        public BackEase()
        {
            Amplitude = 1.0f;
        }
    }
}
