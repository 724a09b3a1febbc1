/*
 * Strikes every enemy in the sender's room, or next to the sender outside a room, with lightning
 * for random damage between Value1 and Value2. Run builds one coroutine per enemy, each playing
 * its effect and then applying damage. Use plays the thunder sound, runs the coroutines in
 * parallel and then waits until the message queue is empty. A Value3 of zero picks the first
 * lightning effect; any other value picks the second.
 */
namespace InGame
{
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public class SkillDamageInRoom : SkillBase
    {
        /// <summary>
        /// Thunder damage that also breaks through a metal body's defense.
        /// </summary>
        protected override SkillDamageAttribute DamageAttributes { get { return SkillDamageAttribute.Thunder | SkillDamageAttribute.MetalBodyDefenseBreak; } }

        /// <summary>
        /// Reports every target as affected, whatever its state.
        /// </summary>
        public override bool IsEffective(CharacterBase target)
        {
            return true;
        }

        public SkillDamageInRoom(Skill skill, SkillOwner skillOwner)
            : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            var coroutines = Run(sender, sys);
            // With no enemies nothing plays, not even the sound.
            if (coroutines.Length == 0)
            {
                yield break;
            }

            sys.Play(SoundEffects.EffectLightning);
            yield return sys.Parallel(coroutines);
            // Keeps the skill running until every queued damage message has been shown.
            while (sys.Msg.HasNextMessage)
            {
                yield return null;
            }
        }

        private IEnumerator[] Run(CharacterBase sender, MainSystem sys)
        {
            // Outside a room only enemies next to the sender are hit; inside a room, the room's
            // enemies plus those at its outer entrances are hit.
            var room = sys.Floor.FindRoom(sender.Loc);

            var enemies = (room == null)
                ? sys.CollectNeighborEnemies(sender.Loc)
                : sys.CollectEnemyInRoomIncludingOuterEntrance(room);

            // Sorts by Row ascending, then by Col descending within a row. For example, (row 1,
            // col 2), (1, 5), (0, 3) becomes (0, 3), (1, 5), (1, 2).
            Array.Sort(
                enemies,
                (a, b) =>
                {
                    // Y高->同ならX大の順
                    if (a.Row == b.Row)
                    {
                        return -(a.Col.CompareTo(b.Col));
                    }
                    else
                    {
                        return a.Row.CompareTo(b.Row);
                    }
                });

            // Whether each enemy is on screen is captured now, before any effect plays.
            var arr = enemies.Select(e => Tuple.Create(sys.InScreen(e), e)).ToArray();
            var list = new List<IEnumerator>();

            for (var i = 0; i < arr.Length; i++)
            {
                var index = i;

                // Each enemy gets its own damage roll.
                var damage = RandomRangeDamage(this.Value1, this.Value2, sys.Random);
                list.Add(DamageLightning(arr[index].Item1, sender, arr[index].Item2, damage, sys));
            }

            return list.ToArray();
        }

        private IEnumerator DamageLightning(bool isDisplayEffect, CharacterBase sender, Enemy enemy, int damage, MainSystem sys)
        {
            // ライトニング
            using (var effect = this.Value3 == 0 ? SSEffect.GetLightning(enemy.ActualPosition) : SSEffect.GetLightning2(enemy.ActualPosition))
            {
                if (!isDisplayEffect)
                {
                    // 画面外ならエフェクトを表示しない
                    effect.SetAlpha(0);
                }

                effect.Play();
                yield return effect.WaitAnimation();
            }

            // Damage is applied only after the lightning animation has finished and been disposed.
            yield return this.DamageFixed(enemy, damage, sender, sys);
        }
    }
}
