using System;
using System.Linq;
using BrateVo.DotRike;

namespace InGame
{
    /// <summary>
    /// Playerのレベルごとの経験値情報を保持するクラス
    /// </summary>
    public class PlayerExpTable
    {
        int[] _playerExpTable;
        int[] _playerAttackBaseValueTable;

        public int PlayerMaxLevel { get; }

        public PlayerExpTable(
            System.Collections.Generic.IEnumerable<PlayerExpMaster> playerExpMasters, Logger logger)
        {
            //プレイヤーのレベルテーブルを経験値テーブルから作っている
            var masters = playerExpMasters.EmptyIfNull().ToArray();
            var levelMax = Math.Max(1, Math.Min(255, masters.Max(e => e.Level)));

            _playerExpTable = new int[levelMax + 1];
            _playerAttackBaseValueTable = new int[levelMax + 1];

            PlayerMaxLevel = levelMax;

            //経験値テーブルからプレイヤーのレベルテーブルを作る
            foreach (var master in masters)
            {
                var level = master.Level;

                if (level < 1)
                {
                    continue;
                }
                _playerExpTable[level] = master.Exp;
                _playerAttackBaseValueTable[level] = master.AttackBaseValue;
            }

            for (int i = 2; i <= levelMax; i++)
            {
                if (_playerExpTable[i] <= 0)
                    continue;

                if (_playerExpTable[i] <= _playerExpTable[i - 1])
                {
#if DEBUG
                    System.Diagnostics.Debugger.Break();
#endif
                }
            }
        }

        /// <summary>
        /// 指定したレベルに必要な経験値を返す
        /// </summary>
        public int GetExpRequipedToLevel(int level)
        {
            Assert.IsTrue(level <= PlayerMaxLevel);
            return _playerExpTable[level];
        }

        public int GetAttackBaseValue(int level)
        {
            Assert.IsTrue(level <= PlayerMaxLevel);
            return _playerAttackBaseValueTable[level];
        }

        /// <summary>
        /// 指定した経験値から、レベルと次のレベルまでの進捗率を計算する
        /// </summary>
        public Tuple<int, float, int> CalcExpInfo(int exp)
        {
            for (int i = 2; i <= PlayerMaxLevel; i++)
            {
                if (exp < _playerExpTable[i])
                {
                    var level = i - 1;
                    var minExp = _playerExpTable[level];
                    var maxExp = _playerExpTable[level + 1];
                    var per = minExp == maxExp ? 0f : (1f * exp - minExp) / (maxExp - minExp);
                    var attackBaseValue = _playerAttackBaseValueTable[level];
                    return Tuple.Create(level, per, attackBaseValue);
                }
            }

            return Tuple.Create(PlayerMaxLevel, 0f, _playerAttackBaseValueTable[PlayerMaxLevel]);
        }
    }
}
