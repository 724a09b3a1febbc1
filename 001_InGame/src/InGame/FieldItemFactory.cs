/*
 * Builds floor item models, optionally marked discovered at creation.
 */
namespace InGame
{
	public static class FieldItemFactory
	{
		public static FieldItemContentModel Create(DungeonItem dungeonItem, Loc loc)
		{
			return new FieldItemContentModel(dungeonItem, loc);
		}

		/// <summary>
		/// A blind player leaves the discovered item invisible.
		/// </summary>
		public static FieldItemContentModel CreateWithDiscovered(DungeonItem dungeonItem, Loc loc, bool isPlayerBlind, bool isChecked = false)
		{
			var result = Create(dungeonItem, loc);
			result.OnDiscovered(isPlayerBlind);
			result.IsChecked = isChecked;
			return result;
		}
	}
}
