/*
 * Plays an enemy's body attack: the enemy lunges toward its target over the first frames of its
 * attack animation, then the damage coroutine and the return to its start run in parallel. The
 * return reuses the same attack animation, starting from frame 11.
 */
using System.Collections;
using UnityEngine;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
    public static class ProcEnemyBodyAttack
    {
        private static IEnumerator BodyAttackBackAnimation(CharacterBase actor, Vector3 src, Vector3 dst, MainSystem sys)
        {
            yield return actor.WaitAnimation(11);

            while (actor.IsAnimationRunning()) {
                // Frames 10 to 29 map to 0..1 from the lunge point back to the start, e.g. frame
                // 20 gives about 0.53; once the animation ends the position snaps to src.
                float diff = (actor.AnimationFrameNoNow - 10) / 19f;
                actor.Position = Utils.Lerp(dst, src, diff, dst.z);
                yield return null;
            }

            actor.Position = src;
            actor.PlayWalk();
        }

        public static IEnumerator Run(Enemy sender, CharacterBase target, IEnumerator proc, MainSystem sys)
        {
            sys.Play(SoundEffects.EnemyBodyAttack);

            sender.PlayAttack();
            var srcPosition = sender.Position;

            var dstPosition = CharacterUtils.CalcEnemyAttackDstPosition(sender, target);
            // Quad enemies push 1.3 times as far as the computed point, e.g. a 100-unit gap
            // becomes 130, keeping the original z.
            if (sender.IsQuad) {
                Vector2 srcPosition2 = new Vector2(srcPosition.x, srcPosition.y);
                var     dir          = new Vector2(dstPosition.x, dstPosition.y) - srcPosition2;
                var     extendDir    = dir.normalized * (dir.magnitude * 1.3f);
                var     extended     = srcPosition2 + extendDir;

                dstPosition = new Vector3(extended.x, extended.y, dstPosition.z);
            }

            int frame = 0;

            // The lunge covers frames 0 to 6, so frame 3 puts the enemy halfway; the loop also
            // stops if the animation ends first.
            while (sender.IsAnimationRunning() && (frame = sender.AnimationFrameNoNow) <= 6) {
                float diff = frame / 6f;
                sender.Position = Utils.Lerp(srcPosition, dstPosition, diff, dstPosition.z);
                yield return null;
            }

            yield return sys.Parallel(proc, BodyAttackBackAnimation(sender, srcPosition, dstPosition, sys));
        }
    }
}
