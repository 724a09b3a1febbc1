/*
 * Holds what was placed for one enemy-house room: the room, its enemies, field items and traps,
 * and other locations the player cannot enter. Values are set once in the constructor and stored
 * as passed, with no copying or null checks.
 */
namespace InGame
{
    public class EnemyHouseInfo
    {
        public Room EnemyHouseRoom { get; private set; }
        public Enemy[] PlacedEnemies { get; private set; }
        public FieldItemContentModel[] PlacedFieldItems { get; private set; }
        public FieldTrap[] PlacedFieldTraps { get; private set; }
        // エネミーハウス部屋以外でプレイヤーが立ち入れないロケーション（ドアのない隣接接触している部屋などが含まれる）
        public Loc[] OtherLocs { get; private set; }

        public EnemyHouseInfo(Room enemyHouseRoom, Enemy[] placedEnemies, FieldItemContentModel[] placedFieldItems, FieldTrap[] placedFieldTraps, Loc[] otherLocs)
        {
            EnemyHouseRoom = enemyHouseRoom;
            PlacedEnemies = placedEnemies;
            PlacedFieldItems = placedFieldItems;
            PlacedFieldTraps = placedFieldTraps;
            OtherLocs = otherLocs;
        }
    }
}
