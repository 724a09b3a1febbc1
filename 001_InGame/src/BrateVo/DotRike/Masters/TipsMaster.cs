/*
 * Holds one tip for the player: an id, a title and the tip's text.
 */
namespace BrateVo.DotRike
{
    public class TipsMaster
    {
        public int Id { get; private set; }

        public string Title { get; private set; }

        public string Description { get; private set; }
    }
}
