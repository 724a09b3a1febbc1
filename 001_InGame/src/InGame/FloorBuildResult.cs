/*
 * Holds the outcome of building one floor: the floor itself, the player's start position, and the
 * enemies, field items, traps and tips placed on it. Every value is set once through the
 * constructor and exposed through read-only properties.
 */
using BrateVo.DotRike;

namespace InGame
{
    /// <summary>
    /// 階層構築の結果
    /// </summary>
    public class FloorBuildResult
    {
        /// <summary>
        /// 階層
        /// </summary>
        public Floor Floor { get; private set; }

        /// <summary>
        /// プレイヤーが初期で配置される位置
        /// </summary>
        public Loc PlayerLoc { get; private set; }

        /// <summary>
        /// 敵キャラクター達
        /// </summary>
        public Enemy[] Enemies { get; private set; }

        /// <summary>
        /// アイテム達
        /// </summary>
        public FieldItemContentModel[] FieldItems { get; private set; }

        /// <summary>
        /// 罠たち
        /// </summary>
        public FieldTrap[] FieldTraps { get; private set; }

        /// <summary>
        /// Tips
        /// </summary>
        public FieldTips[] FieldTips { get; private set; }

        /// <summary>
        /// Stores the arrays by reference without copying or null checks, so a null argument stays
        /// null in its property.
        /// </summary>
        public FloorBuildResult(Floor floor, Loc playerLoc, Enemy[] enemies, FieldItemContentModel[] fieldItems, FieldTrap[] fieldTraps, FieldTips[] fieldTips)
        {
            this.Floor = floor;
            this.PlayerLoc = playerLoc;
            this.Enemies = enemies;
            this.FieldItems = fieldItems;
            this.FieldTraps = fieldTraps;
            this.FieldTips = fieldTips;
        }
    }
}
