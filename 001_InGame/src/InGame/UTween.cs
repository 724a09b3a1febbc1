using System;

namespace InGame
{
    /// <summary>
    /// The shapes a tween can take between its two ends.
    /// </summary>
    public enum EaseType
    {
        InQuad,
        OutQuad,
        InCubic,
        OutCubic,
        InSine,
        OutExpo,
    }

    /// <summary>
    /// Eased interpolation between two values.
    /// </summary>
    public static class UTween
    {
        /// <summary>
        /// The value at progress t (0 to 1, clamped) from <paramref name="from"/> to <paramref name="to"/>.
        /// </summary>
        public static float Ease(EaseType easeType, float from, float to, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return from + (to - from) * Rate(easeType, t);
        }

        static float Rate(EaseType easeType, float t)
        {
            switch (easeType)
            {
                case EaseType.InQuad:
                    return t * t;
                case EaseType.OutQuad:
                    return t * (2f - t);
                case EaseType.InCubic:
                    return t * t * t;
                case EaseType.OutCubic:
                {
                    var u = t - 1f;
                    return u * u * u + 1f;
                }
                case EaseType.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case EaseType.OutExpo:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                default:
                    return t;
            }
        }
    }
}
