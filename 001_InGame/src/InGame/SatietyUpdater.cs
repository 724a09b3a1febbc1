/*
 * Counts turns toward the next satiety decrement in thousandths. Each Update adds decrementFactor
 * × 1000 and returns 1 once the total reaches playerSatietyDecrementTurns × 1000, else 0; with 10
 * turns and a factor of 0.5, a decrement comes every 20 calls. ToInterruptionData and From save
 * and restore the running total.
 */
namespace InGame
{
    public class SatietyUpdater
    {
        const int BaseValue = 1000;

        int _playerSatietyDecrementTurns;
        int _value;

        public SatietyUpdater(int playerSatietyDecrementTurns)
        {
            _playerSatietyDecrementTurns = playerSatietyDecrementTurns;
            _value = 0;
        }

        public static SatietyUpdater From(int value, int playerSatietyDecrementTurns)
        {
            return new SatietyUpdater(playerSatietyDecrementTurns)
            {
                _value = value,
            };
        }

        public int Update(float decrementFactor)
        {
            if (decrementFactor == 1.0f)
            {
                _value += BaseValue;
            }
            else
            {
                _value += (int)(BaseValue * decrementFactor);
            }

            var threshold = _playerSatietyDecrementTurns * BaseValue;
            if (_value >= threshold)
            {
                _value -= threshold;
                return 1;
            }

            return 0;
        }

        public int ToInterruptionData()
        {
            return _value;
        }
    }
}
