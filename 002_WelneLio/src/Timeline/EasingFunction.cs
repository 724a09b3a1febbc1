/*
 * Ease applies the subclass's Function according to Mode. EaseOut mirrors it, EaseInOut joins two
 * half-size copies, and any other Mode returns p unchanged.
 */
using System;

namespace WelneLio.Timeline
{
    public abstract class EasingFunction
    {
        public abstract Func<float, float> Function { get; }

        public EasingMode Mode { get; set; }

        public float Ease(float p)
        {
            if (Mode == EasingMode.EaseIn) p = Function(p);
            if (Mode == EasingMode.EaseOut) p = 1f - Function(1f - p);
            if (Mode == EasingMode.EaseInOut)
            {
                // With t², p = 0.25 gives 0.5²/2 = 0.125, and p = 0.75 gives (2 − 0.25)/2 = 0.875.
                if (p <= 0.5f) p = Function(2f * p) / 2f;
                else p = (2f - Function(2f * (1f - p))) / 2f;
            }
            return p;
        }

    }
}
