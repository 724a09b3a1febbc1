/*
 * Coroutine helpers that stage attack animations for the player and enemies. Each starts an attack
 * animation, waits for a given animation frame, then runs a caller-supplied proc in parallel
 * through MainSystem.Parallel, while other coroutines lunge the attacker toward its forward tile
 * or restore its walk pose. Lunge targets lie partway to that tile, with a z value from
 * GetAttackPositionZ, and RestoreWalk later snaps Position back onto the tile. Effects are created
 * at the player's position, get a z adjustment when the player faces north, and are disposed or
 * destroyed once all parallel work ends.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;
using Object = UnityEngine.Object;

namespace InGame
{
    public static class CharacterUtils
    {
        /// <summary>
        /// Starts the attack animation and waits until frame 7, then runs proc alongside
        /// RestoreWalk; the coroutine ends when both finish.
        /// </summary>
        public static IEnumerator SwingingDownFist(Player player, IEnumerator proc, MainSystem sys)
        {
            player.PlayAttack();
            yield return player.WaitAnimation(7);
            yield return sys.Parallel(proc, RestoreWalk(player));
        }

        /// <summary>
        /// Maps the eight directions clockwise, from S (0) through SE (7), to effect animation
        /// numbers; any other Dir value falls back to 0.
        /// </summary>
        private static int GetEffectAnimationNo(Dir dir)
        {
            switch (dir)
            {
                case Dir.S: return 0;
                case Dir.SW: return 1;
                case Dir.W: return 2;
                case Dir.NW: return 3;
                case Dir.N: return 4;
                case Dir.NE: return 5;
                case Dir.E: return 6;
                case Dir.SE: return 7;
                default: return 0;
            }
        }

        public static IEnumerator SwingingDownFistWithEffect(
            Player player,
            IEnumerator proc,
            System.Func<Vector3, SSEffectObject> createEffect,
            WelneLio.Audio.IPlayList effectSe,
            MainSystem sys)
        {
            // The using block disposes the effect only after the wait, the proc and RestoreWalk
            // have all completed.
            using (var effect = createEffect(player.ActualPosition))
            {
                // For N, NE and NW the effect z becomes GetAttackPositionZ plus the threshold,
                // which cancels the subtraction made there and yields the z of the tile that
                // method chose; other directions keep the z from createEffect.
                switch (player.Dir)
                {
                    case Dir.N:
                    case Dir.NE:
                    case Dir.NW:
                        effect.SetPositionZ(GetAttackPositionZ(player) + SSCharacter.GetThresholdZ());
                        break;
                }

                effect.Play(GetEffectAnimationNo(player.Dir), 0f);

                player.PlayAttack();
                sys.Play(effectSe);

                // Waits until frame 9 here, not frame 7 as in SwingingDownFist.
                yield return player.WaitAnimation(9);
                yield return sys.Parallel(proc, RestoreWalk(player));
            }
        }
        
        /// <summary>
        /// Polls once per frame until the effect animation stops or reaches startProcFrameNo, then
        /// runs proc; a null proc ends at once.
        /// </summary>
        private static IEnumerator CrystalAttackFront3Internal(int startProcFrameNo, Script_SpriteStudio_Root root, IEnumerator proc)
        {
            if (proc == null) yield break;
            while (root.AnimationCheckPlay() &&  root.FrameNoNow < startProcFrameNo)
            {
                yield return null;
            }
            yield return proc;
        }
        public static IEnumerator CrystalAttackFront3(Player player, IEnumerator[] procs, int effectType, MainSystem sys)
        {
            // Exactly three procs are required; they start at effect frames 9, 12 and 15.
            Assert.IsTrue(procs.Length == 3);

            var effectGameObject = SSEffect.GetCrystalWideSlash(player.ActualPosition, effectType);
            var effect = Library_SpriteStudio.Utility.Parts.RootGetChild(effectGameObject);
            float z = effect.transform.position.z;
            // When facing N, NW or NE, the effect z is taken from a neighbouring tile's position;
            // other directions keep the effect's own z.
            switch (player.Dir)
            {
                case Dir.N:
                    z = (player.Loc + new Loc(-1, -1)).ToPosition().z;
                    break;
                case Dir.NW:
                    z = (player.Loc + new Loc(0, -1)).ToPosition().z;
                    break;
                case Dir.NE:
                    z = (player.Loc + new Loc(0, 1)).ToPosition().z;
                    break;
            }
            effect.transform.position = Utils.SubstituteZ(effect.transform.position, z);
            effect.AnimationPlay(GetEffectAnimationNo(player.Dir), 1, -1, 0f);
            
            player.PlayAttack();
            sys.Play(SoundEffects.CrystalAttackFront3);
            yield return sys.Parallel(
                CrystalAttackFront3Internal(9, effect, procs[0]),
                CrystalAttackFront3Internal(12, effect, procs[1]),
                CrystalAttackFront3Internal(15, effect, procs[2]),
                RestoreWalk(player));
            // The effect object is destroyed only after every proc and RestoreWalk have finished.
            Object.Destroy(effectGameObject);
        }
        
        public static IEnumerator RestoreWalk(CharacterBase target)
        {
            yield return target.WaitAttackAnimation();

            // Snapping Position back to the tile undoes the lunge made by MoveDuringDirectAttack
            // or by the enemy attack moves.
            target.Position = target.Loc.ToPosition();
            target.PlayWalk();
        }

        /// <summary>
        /// This is not an iterator, so the destination is computed when the method is called, not
        /// when the returned coroutine first runs; the move lasts 0.1 with OutExpo easing.
        /// </summary>
        public static IEnumerator MoveDuringDirectAttack(Player player)
        {
            var dstPosition = CalcPlayerAttackDstPosition(player);

            return CAction.MoveWithEase(player, 0.1f, dstPosition, EaseType.OutExpo);
        }

        private static Vector3 CalcPlayerAttackDstPosition(Player player)
        {
            var dstLoc = player.Loc.Forward(player.Dir);
            var position = player.Position;
            var dstVector = dstLoc.ToPosition();

            // A straight move covers one third of the distance to the forward tile and a diagonal
            // one covers 1/2.5, which is 40%. For example, a tile 3 units away in x moves x by 1.
            float speed;
            if (!player.Loc.IsDiagonal(dstLoc))
            {
                speed = 3f;
            }
            else
            {
                speed = 2.5f;
            }

            float vx = (dstVector.x - position.x) / speed;
            float vy = (dstVector.y - position.y) / speed;
            return new Vector3(position.x + vx, position.y + vy, GetAttackPositionZ(player));
        }

        public static Vector3 CalcEnemyAttackDstPosition(Enemy attacker, CharacterBase target)
        {
            var dir = attacker.Toward(target);
            var dstLoc = attacker.Loc.Forward(dir);
            var dstPosition = dstLoc.ToPosition();
            // AttackApproachDistanceRate is a percentage, so a rate of 40 passes 0.4 to Lerp,
            // toward the tile in front of the attacker in the target's direction.
            var rate = attacker.AnimParams.AttackApproachDistanceRate / 100f;

            return Utils.Lerp(attacker.Position, dstPosition, rate, GetAttackPositionZ(attacker));
        }

        public static float GetAttackPositionZ(CharacterBase character)
        {
            Loc loc;
            // Quad characters use the Loc offset by (1, 0) as their base tile.
            if (character.IsQuad)
            {
                loc = character.Loc + new Loc(1, 0);
            }
            else
            {
                loc = character.Loc;
            }

            Loc dstLoc = loc.Forward(character.Dir);

            // Uses the z of whichever of the base tile and the forward tile has the smaller Row
            // (the base tile on ties), minus SSCharacter.GetThresholdZ().
            if (loc.Row <= dstLoc.Row)
            {
                float z = loc.ToPosition().z;
                return z - SSCharacter.GetThresholdZ();
            }
            else
            {
                float z = dstLoc.ToPosition().z;
                return z - SSCharacter.GetThresholdZ();
            }
        }

        private static IEnumerator AttackAndWaitToHit(Player player)
        {
            player.PlayAttack();
            yield return player.WaitAnimation(7);
        }

        private static IEnumerator AttackAndWaitToHit(Enemy enemy)
        {
            enemy.PlayAttack();
            yield return enemy.WaitAnimation(enemy.AnimParams.AttackHitStartFrameNo);
        }

        private static IEnumerator SkillAttackAndWaitToHit(Enemy enemy)
        {
            enemy.PlaySkill(enemy.Dir);
            yield return enemy.WaitAnimation(enemy.AnimParams.AttackHitStartFrameNo);
        }

        /// <summary>
        /// Finishes once frame 7 is reached and the lunge is done; the player stays at the lunge
        /// position until something runs RestoreWalk.
        /// </summary>
        public static IEnumerator DirectAttackAnimation(Player player, MainSystem sys)
        {
            yield return sys.Parallel(
                AttackAndWaitToHit(player),
                MoveDuringDirectAttack(player));
        }

        /// <summary>
        /// Enemies wait for their own AttackHitStartFrameNo instead of a fixed frame.
        /// </summary>
        public static IEnumerator DirectAttackAnimation(Enemy senderEnemy, Player targetPlayer, MainSystem sys)
        {
            yield return sys.Parallel(
                AttackAndWaitToHit(senderEnemy),
                CAction.MoveWithEase(senderEnemy, 0.1f, CalcEnemyAttackDstPosition(senderEnemy, targetPlayer), EaseType.OutExpo));
        }

        /// <summary>
        /// Works like the enemy direct attack but plays the skill animation toward the enemy's
        /// current Dir.
        /// </summary>
        public static IEnumerator SkillAttackAnimation(Enemy senderEnemy, Player targetPlayer, MainSystem sys)
        {
            yield return sys.Parallel(
                SkillAttackAndWaitToHit(senderEnemy),
                CAction.MoveWithEase(senderEnemy, 0.1f, CalcEnemyAttackDstPosition(senderEnemy, targetPlayer), EaseType.OutExpo));
        }

        private static IEnumerator MissInternal(Player player, Enemy target, MainSystem sys)
        {
            sys.Msg.Miss(player);
            sys.Play(SoundEffects.PlayerAttackMiss);
            yield return EffectAnim.PopupMiss(target);
        }

        /// <summary>
        /// A miss still swings and lunges: the miss message, sound and popup run as the swing's
        /// proc after frame 7.
        /// </summary>
        public static IEnumerator Miss(Player player, Enemy target, MainSystem sys)
        {
            yield return sys.Parallel(
                SwingingDownFist(player, MissInternal(player, target, sys), sys),
                MoveDuringDirectAttack(player));
        }
    }
}
