/*
 * Supplies the player-centred self-destruct blast shared by the destruct crystals. The player
 * takes Hp1 blast damage, the player's items get default(BlastDamage), and enemies caught in the
 * blast take damage built from Value1 and Value2.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public abstract class SkillCrystalDestructBase : SkillBlastBase
    {
        protected SkillCrystalDestructBase(Skill skill, SkillOwner skillOwner)
            : base(skill, skillOwner)
        {
        }

        private BlastDamage PlayerBlastDamage
        {
            get { return new BlastDamage(BlastDamageType.Hp1); }
        }

        private BlastDamage EnemyInvolvedBlastDamage
        {
            get { return new BlastDamage(Value1, Value2); }
        }


        /// <summary>
        /// This is not an iterator: it returns BlastInternal's enumerator directly, so the assert
        /// and the damage properties are evaluated as soon as it is called.
        /// </summary>
        protected IEnumerator DestructInternal(CharacterBase sender, MainSystem sys)
        {
            Assert.IsTrue(sender is Player);
            var playerLoc = sender.Loc;
            var playerBlastDamage = PlayerBlastDamage;
            var playerItemBlastDamage = default(BlastDamage);
            var enemyInvolvedBlastDamage = EnemyInvolvedBlastDamage;
            return BlastInternal(sender, playerLoc, playerBlastDamage, playerItemBlastDamage,
                enemyInvolvedBlastDamage, sys);
        }
    }
}
