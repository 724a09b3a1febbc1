/*
 * Turns RandomMapParams into a character grid. It runs up to 10 full generation attempts on fresh
 * Map objects that share one Random, keeps the attempt with the most rooms, adds DiggingRate
 * rounds of dead-end digging and renders the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MapGenerator
{
    
    public class RandomMapGenerator
    {
        public char[,] GenerateRandomMap(RandomMapParams param, Random random)
        {
            char[,] result = new char[param.Scale.Height, param.Scale.Width];
            Rectangle rect = new Rectangle();
            rect.Left = rect.Top = 0;
            rect.Right = param.Scale.Width - 1;
            rect.Bottom = param.Scale.Height - 1;
            var candidates = new List<Map>();
            int trial = 10;
            for (int i = 0; i < trial; ++i)
            {
                candidates.Add(new Map(random));
                // For 4 rooms or fewer, every neighbouring pair gets a connection attempt.
                if (param.NumberOfRooms <= 4)
                {
                    candidates.Last().PassageDisappearanceRate = 0;
                }
                candidates.Last().Divide(rect, new List<Border>(), param.NumberOfRooms);
                candidates.Last().GenerateDegaultPassages();
                candidates.Last().ValidateReachability();
                // Stops early once pruning has left exactly the requested number of rooms.
                if (candidates.Last().GetRoomCount() == param.NumberOfRooms)
                {
                    break;
                }
            }
            Map map = candidates.MaxBy(e => e.GetRoomCount());
            for (int i = 0; i < param.DiggingRate; ++i)
            {
                map.Dig();
            }
            map.Fill(result);
            return result;
        }
    }
}
