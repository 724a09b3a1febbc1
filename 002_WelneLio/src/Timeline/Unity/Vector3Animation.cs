using UnityEngine;

namespace WelneLio.Timeline.Unity
{
    public class Vector3Animation : AnimationTimeline
    {
        public Vector3 From { get; set; }

        public Vector3 To { get; set; }

        /// <summary>
        /// Linear blend by eased progress, as in FloatAnimation.
        /// </summary>
        public Vector3 Value => From + (To - From) * Progress;
    }
}
