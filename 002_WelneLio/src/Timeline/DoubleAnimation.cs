/*
 * Value moves from From to To by the eased Progress. Progress 0.25 from 0 to 8 gives 2.
 */
using System;

namespace WelneLio.Timeline
{
    public class DoubleAnimation : AnimationTimeline
    {
        public double From { get; set; }

        public double To { get; set; }

        public double Value => (From + (To - From) * Progress);
    }
}
