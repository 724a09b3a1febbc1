/*
 * Holds the damage and the miss flag of one direct attack; a default value has Damage 0 and IsMiss
 * false, so it counts as a hit.
 */
namespace InGame
{
    /// <summary>
    /// character directダメージの結果
    /// </summary>
    public struct DirectDamageResult
    {
        public int Damage { get; private set; }

        public bool IsMiss { get; private set; }

        public bool IsHit => !IsMiss;

        public DirectDamageResult(int damage, bool isMiss)
        {
            this = default(DirectDamageResult);
            Damage = damage;
            IsMiss = isMiss;
        }
    }
}
