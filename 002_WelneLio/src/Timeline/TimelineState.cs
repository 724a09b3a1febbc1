/*
 * Play states of a timeline; Stop is the default value and ends the frame loop.
 */
namespace WelneLio.Timeline
{
    public enum TimelineState
    {
        Stop = 0,
        Playing,
        Pause,
    }
}
