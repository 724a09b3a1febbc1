/*
 * Value moves from From to To by the eased Progress. Easing that overshoots, such as BackEase,
 * takes Value outside that range.
 */
using System;

namespace WelneLio.Timeline
{
    public class FloatAnimation : AnimationTimeline
    {
        public float From { get; set; }

        public float To { get; set; }

        public float Value => (float)(From + (To - From) * Progress);
    }
}
