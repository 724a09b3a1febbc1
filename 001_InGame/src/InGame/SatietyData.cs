/*
 * Holds current and maximum satiety. The constructor raises the maximum to at least 1 and clamps
 * satiety into 0..max, so (150, 0) becomes 1 of 1. Equality compares both values.
 */
using System;
using WelneLio;

namespace InGame
{
    public struct SatietyData : IEquatable<SatietyData>
    {
        public int Satiety { get; private set; }
        public int MaxSatiety { get; private set; }

        public SatietyData(int satiety, int maxSatiety)
        {
            var clampedMaxSatiety = Math.Max(1, maxSatiety);
            Satiety = Utils.Clamp(satiety, 0, clampedMaxSatiety);
            MaxSatiety = clampedMaxSatiety;
        }

        public bool Equals(SatietyData other)
        {
            return Satiety == other.Satiety && MaxSatiety == other.MaxSatiety;
        }

        public override int GetHashCode()
        {
            return Satiety ^ MaxSatiety;
        }
    }
}
