/*
 * Groups the enemies, field items and traps placed on a floor behind read-only properties; the
 * constructor stores the given arrays directly.
 */
namespace InGame
{
    public class FloorPlaceInfo
    {
        public Enemy[] PlacedEnemies { get; private set; }
        public FieldItemContentModel[] PlacedFieldItems { get; private set; }
        public FieldTrap[] PlacedFieldTraps { get; private set; }

        public FloorPlaceInfo(Enemy[] placedEnemies, FieldItemContentModel[] placedFieldItems, FieldTrap[] placedFieldTraps)
        {
            PlacedEnemies = placedEnemies;
            PlacedFieldItems = placedFieldItems;
            PlacedFieldTraps = placedFieldTraps;
        }
    }
}
