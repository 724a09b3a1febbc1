/*
 * Fire variant of the effect-ball attack: it supplies the fire breath sound, a rotated fire effect
 * running the "fireball" animation, and a hit that shows a fire effect on the target before
 * applying damage. ShootThroughAnimation flies the same effect to the wall in front of the player
 * without searching for or hitting any enemy.
 */
using System;
using System.Collections;
using UnityEngine;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using Library_SpriteStudio.Utility;
using WelneLio.Audio;

namespace InGame
{
    public class ProcFireball : ProcEffectball
    {
        protected override IPlayList SeShoot()
        {
            return SoundEffects.EnemyFireBreath;
        }

        protected override GameObject CreateEffectball(Dir dir)
        {
            // Created at the origin; ShootAnimation sets its position every frame of the flight.
            var effectball = SSEffect.GetFireGameObject(Vector3.zero);

            effectball.transform.rotation = Quaternion.Euler(0f, 0f, GetEffectAngle(dir));

            var root = Parts.RootGetChild(effectball);
            root.AnimationPlay(root.IndexGetAnimation("fireball"),
                               0,
                               -1,
                               0f,
                               Script_SpriteStudio_Root.PlayStyle.NO_CHANGE,
                               "",
                               int.MinValue,
                               "",
                               int.MaxValue);

            return effectball;
        }

        public override IEnumerator Hit(Player player, CharacterBase target, Func<CharacterBase, IEnumerator> procDamage,
                                        MainSystem sys)
        {
            // The using block disposes the hit effect only after procDamage has finished, so the
            // effect stays alive through the damage step.
            using (var effect = SSEffect.GetFire(target)) {
                effect.Play(-1, 0f);
                sys.Play(SoundEffects.EffectFire);
                // Damage is applied only once the fire effect reaches frame 20.
                yield return effect.WaitAnimation(20);

                yield return procDamage(target);
            }
        }

        public IEnumerator ShootThroughAnimation(Player player, MainSystem sys)
        {
            player.PlayThrow(player.Dir);
            yield return player.WaitAnimation((int)Player.Ani.Throw);

            // The wall search uses the player's facing, so the flight line and the sprite angle
            // all follow player.Dir.
            var destLoc = sys.FindFrontWall(player.Loc, player.Dir);

            var       line  = GetEndPositions(player.Position, destLoc.ToPosition(), player.Dir);
            var       start = line.Start;
            var       end   = line.End;
            end = Utils.ClampInScreen(start, end);
            // Unlike Shoot, the sound plays only after waiting on the throw animation.
            sys.Play(SoundEffects.EnemyFireBreath);

            yield return sys.Parallel(player.RestoreWalkAnimation((int)Player.Ani.ThrowLast),
                                      ShootAnimation(start, end, player.Dir));
        }
    }
}
