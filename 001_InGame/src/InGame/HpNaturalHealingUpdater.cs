/*
 * Accumulates natural HP regeneration in fixed-point units of 1/1000 HP. Each NextTurn adds a
 * per-turn delta and returns the whole HP points gained, keeping the remainder in HpFraction.
 */
namespace InGame
{
    /// <summary>
    /// HP自然回復量を加算していくクラス.
    /// </summary>
    public class HpNaturalHealingUpdater
    {
        const int Magnification = 1000;

        int _hpNaturalHealingValue;
        int _maxHp;
        int _delta;

        public int HpFraction { get; private set; }

        public HpNaturalHealingUpdater(int maxHp, int hpNaturalHealingValue, int initialHpFraction)
        {
            _hpNaturalHealingValue = hpNaturalHealingValue;
            HpFraction = initialHpFraction;
            UpdateMaxHp(maxHp);
        }

        public void UpdateMaxHp(int maxHp)
        {
            _maxHp = maxHp;
            // The delta is maxHp / hpNaturalHealingValue * 1000. For example, maxHp 300 and a
            // value of 200 give 1500, so successive turns heal 1, 2, 1, 2 HP. HpFraction survives
            // changes to max HP.
            _delta = (int) (1f * _maxHp / _hpNaturalHealingValue * Magnification);
        }

        public int NextTurn()
        {
            HpFraction += _delta;

            if (HpFraction >= Magnification)
            {
                int healHp = HpFraction / Magnification;
                HpFraction -= healHp * Magnification;
                return healHp;
            }

            return 0;
        }
    }
}
