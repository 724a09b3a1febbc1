/*
 * Applies one tick of persistent poison damage to the player, with a popup, a sound and a message.
 * The amount is fixed in the constructor, and the act is not recorded.
 */
using System;
using System.Collections;
using System.Linq;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// 永続毒ダメージの行動.
    /// </summary>
    public class ActPlayerPersistentPoison : ActPlayerBase
    {
        private int _damage;

        public ActPlayerPersistentPoison(Player player, int damage) : base(player)
        {
            // Clamped to between 0 and Hp minus 1, so the poison never kills. Hp 5 with damage 9
            // gives 4; Hp 1 gives 0; negative damage gives 0. With InvEnemyAbss the damage is 0.
            _damage = player.IsStatus(StatusType.InvEnemyAbss)
                ? 0
                : Math.Max(0, Math.Min(player.Hp - 1, damage));
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            // The popup runs as a separate coroutine and is not waited on.
            sys.StartCoroutine(EffectAnim.PopupDamageValue(Player, _damage, false, sys));
            sys.Play(SoundEffects.EffectPersistentPoisonDamage);
            sys.Msg.PersistentPoison(Player, _damage);
            var cc = new DamageCause(CauseType.Poison, 0); 
            Player.DamageHp(_damage, cc, sys.Random);
            yield break;
        }

        public override PlayerActRecord ToPlayerActRecord()
        {
            return PlayerActRecord.Discard;
        }
    }
}
