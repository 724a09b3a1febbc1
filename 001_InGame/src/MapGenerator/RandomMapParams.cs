/*
 * Settings for a random map: scale, room count and digging rate.
 */
namespace MapGenerator
{
    public class RandomMapParams
    {
        public Size Scale { get; set; }
        public int NumberOfRooms { get; set; }
        public int DiggingRate { get; set; }
    }
}
