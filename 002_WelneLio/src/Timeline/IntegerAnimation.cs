/*
 * The float result is cast, which truncates toward zero. From 0 to 10 at Progress 0.55 gives 5.5,
 * so Value is 5.
 */
using System;

namespace WelneLio.Timeline
{
    public class IntegerAnimation : AnimationTimeline
    {
        public int From { get; set; }

        public int To { get; set; }

        public int Value => (int)(From + (To - From) * Progress);
    }
}
