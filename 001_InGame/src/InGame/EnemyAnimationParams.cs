/*
 * Holds three per-enemy animation numbers, set once through the constructor and read-only after
 * that because every setter is private; Enemy receives one when constructed and exposes it as
 * AnimParams.
 */
namespace InGame
{
    public struct EnemyAnimationParams
    {
        public int AttackHitStartFrameNo { get; private set; }
        public int AdditionalAttackHitStartFrameNo { get; private set; }

        public int AttackApproachDistanceRate { get; private set; }

        public EnemyAnimationParams(int attackHitStartFrameNo, int additionalAttackHitStartFrameNo, int attackApproachDistanceRate)
        {
            AttackHitStartFrameNo = attackHitStartFrameNo;
            AdditionalAttackHitStartFrameNo = additionalAttackHitStartFrameNo;
            AttackApproachDistanceRate = attackApproachDistanceRate;
        }
    }
}
