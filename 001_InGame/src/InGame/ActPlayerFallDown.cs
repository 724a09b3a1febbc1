/*
 * Shows the fall-through message, waits one second and flags the act as requesting the next floor.
 * It is not recorded.
 */
using System.Collections;
using BrateVo.DotRike;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// 転落時の演出.
    /// </summary>
    public class ActPlayerFallDown : ActPlayerBase
    {
        private ActionLimitInfo _actionLimitInfo;

        /// <summary>
        /// Always true, so the caller treats this act as a floor change.
        /// </summary>
        public override bool IsMoveNextFloorRequested
        {
            get { return true; }
        }

        public ActPlayerFallDown(Player player, ActionLimitInfo actionLimitInfo) : base(player)
        {
            // Only limit info that already asks for the next floor is accepted.
            Assert.IsTrue(actionLimitInfo.IsMoveNextFloor);
            _actionLimitInfo = actionLimitInfo;
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            sys.Message(_actionLimitInfo.Message);
            yield return new WaitForSeconds(1f);
        }

        public override PlayerActRecord ToPlayerActRecord()
        {
            return PlayerActRecord.Discard;
        }
    }
}
