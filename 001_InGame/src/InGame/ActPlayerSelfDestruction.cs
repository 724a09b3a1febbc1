/*
 * Performs the player's self-destruct when the InvHp3 status is on its last turn. The constructor
 * reads the blast damage master value from that status. Run removes the status and uses a
 * PlayerBlast self-destruction skill built from that value. The act is not recorded.
 */
using System.Collections;
using BrateVo.DotRike;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// プレイヤーの自爆を実行する行動.
    /// </summary>
    public class ActPlayerSelfDestruction : ActPlayerBase
    {        
        private int _playerBlastDamageTypeMasterValue;
        
        public ActPlayerSelfDestruction(Player player) : base(player)
        {
            var status = player.TryGetStatusOne(StatusType.InvHp3);
            Assert.IsNotNull(status);
            Assert.IsTrue(status.RemainingTurns == 1);
            // Read while the status still exists; Run removes the status before using the skill,
            // so this stored value is what the skill receives.
            _playerBlastDamageTypeMasterValue = status.SafeGetValue(1, 0);
        }
        
        protected override IEnumerator Run(MainSystem sys)
        {
            // The status is removed before the blast runs.
            Player.RemoveStatus(StatusType.InvHp3);            
            var skillOwner = new SkillOwner(SkillOwnerType.PlayerSelfDestruction, SkillType.PlayerBlast, null, null, null);
            var skill = new SkillSelfDestruction(new Skill(SkillType.PlayerBlast, new[] { _playerBlastDamageTypeMasterValue }), skillOwner);
            yield return skill.Use(Player, sys);
        }
        
        public override PlayerActRecord ToPlayerActRecord()
        {
            return PlayerActRecord.Discard;
        }
    }
}
