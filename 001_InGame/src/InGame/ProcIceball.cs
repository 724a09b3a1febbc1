/*
 * Ice variant of the effect-ball attack: it supplies the iceball throw sound, a rotated iceball
 * object for the flight, and a hit that plays an ice effect on the target before damage.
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
    public class ProcIceball : ProcEffectball
    {
        protected override IPlayList SeShoot()
        {
            return SoundEffects.EffectIceballThrow;
        }

        protected override GameObject CreateEffectball(Dir dir)
        {
            var effectball = SSEffect.GetIceballGameObject(Vector3.zero);

            effectball.transform.rotation = Quaternion.Euler(0f, 0f, GetEffectAngle(dir));

            return effectball;
        }

        public override IEnumerator Hit(Player player, CharacterBase target, Func<CharacterBase, IEnumerator> procDamage,
                                        InGame.MainSystem sys)
        {
            // The ice effect is disposed only after procDamage completes; damage waits for frame
            // 30 of the effect, and the hit sound starts before the effect plays.
            using (var effect = SSEffect.GetIce(target)) {
                sys.Play(SoundEffects.EffectIceballHit);

                effect.Play(-1, 0f);
                yield return effect.WaitAnimation(30);

                yield return procDamage(target);
            }
        }
    }
}
