/*
 * Three easing modes numbered from zero: EaseIn 0, EaseOut 1, EaseInOut 2.
 */
namespace WelneLio.Timeline
{
    public enum EasingMode
    {
        EaseIn = 0,
        EaseOut,
        EaseInOut,
    }
}
