/*
 * Finds the guardian event scheduled for the current turn. Events are sorted by OccurrenceTurn
 * once at construction, and each Update walks them in that order while also remembering the latest
 * event already reached.
 */
using System.Collections.Generic;
using System.Linq;
using BrateVo.DotRike;

namespace InGame
{
    /// <summary>
    /// ガーディアンイベント発生処理
    /// </summary>
    public class GuardianEventManager
    {
        private GuardianEvent _lastOccuredEvent;
        private readonly GuardianEvent[] _guardianEvents;
        
        public int? GuardianEnemyMasterId => _lastOccuredEvent?.GuardianEnemyMasterId;
        
        public GuardianEventManager(IEnumerable<GuardianEvent> guardianEvents)
        {
            this._lastOccuredEvent = null;
            // Because of this sort, Update can stop at the first event whose turn is later than
            // the current one.
            this._guardianEvents = guardianEvents.EmptyIfNull()
                .OrderBy(e => e.OccurrenceTurn)
                .ToArray();
        }
        
        /// <summary>
        /// ガーディアンイベントが発生しているかのチェックを行う
        /// </summary>
        public GuardianEvent Update(int turn)
        {
            // With events at turns 3 and 7, Update(5) returns null but GuardianEnemyMasterId still
            // comes from the turn-3 event. Update(7) returns the turn-7 event, and Update(1)
            // leaves both null.
            _lastOccuredEvent = null;
            var events = _guardianEvents;
            for (int i = 0; i < events.Length; i++)
            {
                var occurrenceTurn = events[i].OccurrenceTurn;
                if (occurrenceTurn > turn) break;

                _lastOccuredEvent = events[i];

                // 条件を満たすイベントが見つかったら終了
                if (occurrenceTurn == turn)
                {
                    // When several events share a turn, only the first in sorted order is
                    // returned.
                    return _lastOccuredEvent;
                }
            }

            // 条件を満たすイベントが無ければなし
            return null;
        }
    }
}
