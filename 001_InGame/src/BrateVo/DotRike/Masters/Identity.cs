/*
 * Wraps a string key so keyed tables compare by exact ordinal text; ints become keys through
 * ToIdentity.
 */
using System;

namespace BrateVo.DotRike
{
    /// <summary>
    /// The key of a keyed table row (dungeons, galleries, terms, achievements).
    /// </summary>
    public struct Identity : IEquatable<Identity>
    {
        public string Key { get; private set; }

        public Identity(string key)
        {
            Key = key;
        }

        public bool Equals(Identity other)
        {
            // Ordinal comparison matches the string hash used below, so equal keys always hash
            // alike.
            return string.Equals(Key, other.Key, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return obj is Identity other && Equals(other);
        }

        public override int GetHashCode()
        {
            // A null key, as in default(Identity), hashes to 0 instead of throwing.
            return Key == null ? 0 : Key.GetHashCode();
        }

        public override string ToString()
        {
            return Key;
        }
    }

    public static class IdentityExtensions
    {
        public static Identity ToIdentity(this int id)
        {
            // Invariant culture keeps the digits the same whatever the device language.
            return new Identity(id.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
