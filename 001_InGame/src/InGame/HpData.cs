/*
 * Pairs current and maximum HP as a value; two instances are equal when both fields match, and the
 * hash code XORs them.
 */
using System;

namespace InGame
{
    public struct HpData : IEquatable<HpData>
    {
        public int Hp { get; private set; }

        public int MaxHp { get; private set; }

        public HpData(int hp, int maxHp)
        {
            Hp = hp;
            MaxHp = maxHp;
        }

        public bool Equals(HpData other)
        {
            return Hp == other.Hp && MaxHp == other.MaxHp;
        }

        public override int GetHashCode()
        {
            return Hp ^ MaxHp;
        }
    }
}
