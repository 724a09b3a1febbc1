/*
 * Holds one history entry, joining its message lines with newlines into a single Message.
 */
using GeneratedCommon.Data;

namespace BrateVo.DotRike.Pages.Dungeon
{
	public class DungeonMessageHistoryContentModel : BindableBase
	{
		public DungeonMessageHistoryContentModel(string[] messages)
		{
			Message = string.Join("\n", messages);
		}

		public string Message { get; private set; }
	}
}
