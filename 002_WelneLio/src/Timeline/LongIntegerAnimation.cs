/*
 * The product is computed in float and then cast, which truncates toward zero. From 0 to 10 at
 * Progress 0.55 gives 5.
 */
using System;

namespace WelneLio.Timeline
{
    public class LongIntegerAnimation : AnimationTimeline
    {
        public Int64 From { get; set; }

        public Int64 To { get; set; }

        public Int64 Value => (long)(From + (To - From) * Progress);
    }
}
