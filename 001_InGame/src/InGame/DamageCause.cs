/*
 * Immutable value describing what caused damage: a CauseType, the source master ID, and
 * CauseAttribute flags that the boolean properties test bit by bit.
 */
namespace InGame
{
    /// <summary>
    /// ダメージの原因
    /// </summary>
    public struct DamageCause
    {
        public CauseType Type { get; private set; }

        /// <summary>
        /// ダメージ生成源のマスタID（アイテムか敵）
        /// </summary>
        public int SourceMasterId { get; private set; }

        public CauseAttribute CauseAttribute { get; private set; }

        public bool DisallowEnemyDivision => (this.CauseAttribute & CauseAttribute.DisallowEnemyDivision) != 0;

        public bool DisallowEnemyBlast => (this.CauseAttribute & CauseAttribute.DisallowEnemyBlast) != 0;

        /// <summary>
        /// True only for EnemyDirectAttackReflection.
        /// </summary>
        public bool IsItemDropPromised => this.Type == CauseType.EnemyDirectAttackReflection;

        public DamageCause(CauseType type, int sourceMasterId) : this(type, sourceMasterId, CauseAttribute.None)
        {
        }

        public DamageCause(CauseType type, int sourceMasterId, CauseAttribute causeAttribute)
        {
            // Resets all fields first so that the auto-properties can be assigned inside the
            // struct constructor.
            this = default(DamageCause);
            Type = type;
            SourceMasterId = sourceMasterId;
            CauseAttribute = causeAttribute;
        }
    }
}
