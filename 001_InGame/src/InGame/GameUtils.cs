using WelneLio.Randoms;

namespace InGame
{
    public static class GameUtils
    {
        /// <summary>
        /// Draws an index with the weights as chances: weights {3, 1} give 0 three times in four. Weights of zero
        /// or less are never drawn; when no weight is positive the draw gives 0.
        /// </summary>
        public static int ChooseWithProbability(int[] weights, RandomBase random)
        {
            var total = 0;
            foreach (var weight in weights)
            {
                if (weight > 0)
                {
                    total += weight;
                }
            }
            if (total <= 0)
            {
                return 0;
            }
            var draw = random.Next(total);
            for (var i = 0; i < weights.Length; i++)
            {
                if (weights[i] <= 0)
                {
                    continue;
                }
                if (draw < weights[i])
                {
                    return i;
                }
                draw -= weights[i];
            }
            return weights.Length - 1;
        }
    }
}
