/*
 * Looks up the action-limit entry whose ActionCount equals the current turn count. It returns null
 * on the last floor or when no entry matches.
 */
using System.Linq;
using BrateVo.DotRike;

namespace InGame
{
    /// <summary>
    /// 時間経過イベント
    /// </summary>
    public class SquallEventManager
    {
        int _floorCount;
        ActionLimitInfo[] _actionLimitInfos;

        public SquallEventManager(int floorCount, System.Collections.Generic.IEnumerable<ActionLimitInfo> actionLimitInfos)
        {
            _floorCount = floorCount;
            _actionLimitInfos = actionLimitInfos.EmptyIfNull().ToArray();
        }

        public ActionLimitInfo FindActionLimitInfo(int turnCount, int floorNumber)
        {
            if (floorNumber == _floorCount)//最終階ではメッセージを表示しない
            {
                return null;
            }

            for (int i = 0; i < _actionLimitInfos.Length; i++)
            {
                // The match is exact equality, so an entry applies only on that one turn. If
                // several entries share an ActionCount, the first in input order is returned.
                if (_actionLimitInfos[i].ActionCount == turnCount)
                {
                    return _actionLimitInfos[i];
                }
            }

            return null;
        }
    }
}
