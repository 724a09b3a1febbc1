/*
 * A beam attack for a four-cell enemy. Apply scans forward from the cells in front of the sender
 * until any cell is a wall; the number of steps becomes the beam length, and every enemy on the
 * way is collected along with the target. It then runs three coroutines in parallel: the charge
 * effect, Beam, and DamageTargets. Beam picks a layout for the ball, bar and hit sprites from the
 * sender's facing, and BeamInternal animates them from the sender's animation frame number.
 * DamageTargets deals darkness-reduced damage to every collected target at frame 70, while the
 * beam is held.
 */
using System;
using System.Collections;
using System.Linq;
using WelneLio;
using WelneLio.Randoms;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// プラチナドラゴンのビーム攻撃。
    /// </summary>
    public class SkillBossDragonBeam : SkillBase
    {
        // エフェクトぽじしょんｚを１にするとカメラよりも手前になって表示されない
        private const float EffectPositionZ = 0.000001f;


        public SkillBossDragonBeam(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        { }

        /// <summary>
        /// Multiplies component by component: (2, 3, 1) scaled by (1, 4, 1) gives (2, 12, 1). The
        /// beam layouts use it to stretch only the bar's Y axis to the beam length.
        /// </summary>
        private Vector3 ScaleBy(Vector3 scale, float scaleX, float scaleY, float scaleZ)
        {
            return new Vector3(scale.x * scaleX, scale.y * scaleY, scale.z * scaleZ);
        }

        /// <summary>
        /// Each call creates a new "maoubeam_beam" effect, finds its SpriteStudio root and starts
        /// the named animation on it. Three calls per beam give the separate ball, bar and hit
        /// parts. BeamInternal hides and destroys the returned roots' GameObjects when the beam
        /// ends.
        /// </summary>
        private Script_SpriteStudio_Root GetBeamEffect(string animationName, Vector3 position)
        {
            var beamEffect = SSEffect.GetEffectGameObject("maoubeam_beam", Vector3.zero);
            var root = Library_SpriteStudio.Utility.Parts.RootGetChild(beamEffect);
            var animationNo = root.IndexGetAnimation(animationName);
            root.AnimationPlay(animationNo, 0, -1, 0.0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, "",
                int.MinValue, "", int.MaxValue);
            // Only x and y of the given position are kept. Z is always replaced by
            // EffectPositionZ.
            root.transform.position = new Vector3(position.x, position.y, EffectPositionZ);

            return root;
        }
        
        /// <summary>
        /// The wait up to frame 70 of the sender's animation falls inside the 56–80 hold phase of
        /// BeamInternal, so damage lands while the beam is at full size.
        /// </summary>
        private IEnumerator DamageTargets(CharacterBase sender, CharacterBase[] targets, RandomBase random, MainSystem sys)
        {
            yield return sender.WaitAnimation(70);

            // Each target gets its own random roll, which DarknessReduction then scales by that
            // target's darkness resistance.
            Func<CharacterBase, int> calcDamage = target =>
                SkillBossSkillAttack.DarknessReduction(target, RandomRangeDamage(Value1, Value2, random));

            // Select is lazy, so the damage rolls happen while ToArray enumerates, in the order of
            // targets, with the first target rolled first. Building the array first lets Parallel
            // start all damage routines together.
            var damageRoutines = targets.Select(e => DamageFixed(e, calcDamage(e), sender, sys));
            yield return sys.Parallel(damageRoutines.ToArray());
        }

        /// <summary>
        /// Dispatches on the sender's facing. Up and any direction not listed share the north
        /// layout. BeamNorth and BeamSouth compute their own charge point from the sender's
        /// position, while the other layouts use the chargePosition passed in from Apply.
        /// </summary>
        private IEnumerator Beam(CharacterBase sender, CharacterBase target, int beamLength,
            Vector3 chargePosition, Dir dir, MainSystem sys)
        {
            switch (dir)
            {
                case Dir.Up:
                default:
                    yield return BeamNorth(sender, target, beamLength, sys);
                    break;

                case Dir.Down:
                    yield return BeamSouth(sender, target, beamLength, sys);
                    break;

                case Dir.Right:
                case Dir.Left:
                    yield return BeamHorizontal(sender, target, beamLength, chargePosition, dir, sys);
                    break;

                case Dir.UpRight:
                case Dir.UpLeft:
                    yield return BeamNorthDiagonal(sender, target, beamLength, chargePosition, dir, sys);
                    break;

                case Dir.DownRight:
                case Dir.DownLeft:
                    yield return BeamSouthDiagonal(sender, target, beamLength, chargePosition, dir, sys);
                    break;
            }

            sender.UpdateLoc(sender.Loc);
        }

        /// <summary>
        /// The downward layout places the charge ball 27 dots below the sender and the bar base 14
        /// dots below that. The hit sprite sits beamLength map chips below the charge point, pulled
        /// back by 13 dots. No rotation is applied, so these are the sprites' unrotated
        /// orientation.
        /// </summary>
        private IEnumerator BeamSouth(CharacterBase sender, CharacterBase target, int beamLength, MainSystem sys)
        {
            yield return sender.WaitAnimation(50);
            
            var chargePosition = sender.ActualPosition + new Vector3(0.0f, -Utils.Dot2Size(1 * 3 * 9));
            var basePosition = chargePosition + new Vector3(0.0f, -Utils.Dot2Size(1 * 2 * 7));

            var headPosition = chargePosition;
            headPosition.y -= Config.ActualMapChipSize * beamLength - Utils.Dot2Size(1 * 13);

            Script_SpriteStudio_Root ballRoot = GetBeamEffect("ball", chargePosition);
            Script_SpriteStudio_Root barRoot = GetBeamEffect("bar", basePosition);
            Script_SpriteStudio_Root hitRoot = GetBeamEffect("hit", headPosition);

            // The bar's Y scale grows with the number of cells: a beamLength of 3 gives 2.4 times
            // its original length.
            var length = (beamLength - 1) + 0.4f;
            
            barRoot.transform.localScale = ScaleBy(barRoot.transform.localScale, 1.0f, length, 1.0f);
                
            yield return BeamInternal(sender, ballRoot, barRoot, hitRoot, sys);
        }

        /// <summary>
        /// The upward counterpart of BeamSouth uses the same 27- and 14-dot offsets mirrored
        /// upward. The hit sprite is pulled back 18 dots instead of 13, and the bar scale adds 0.3
        /// instead of 0.4. All three parts are turned 180 degrees so the sprites BeamSouth uses
        /// unrotated point upward.
        /// </summary>
        private IEnumerator BeamNorth(CharacterBase sender, CharacterBase target, int beamLength, MainSystem sys)
        {
            yield return sender.WaitAnimation(50);

            // チャージ中心点
            var chargePosition = sender.ActualPosition + new Vector3(0.0f, Utils.Dot2Size(1 * 3 * 9));
            
            // 起点
            var basePosition = chargePosition + new Vector3(0.0f, Utils.Dot2Size(1 * 2 * 7));

            // 起点から終点
            var headPosition = chargePosition;
            headPosition.y += Config.ActualMapChipSize * beamLength - Utils.Dot2Size(1 * 6 * 3);
            
            Script_SpriteStudio_Root ballRoot = GetBeamEffect("ball", chargePosition);
            Script_SpriteStudio_Root barRoot = GetBeamEffect("bar", basePosition);
            Script_SpriteStudio_Root hitRoot = GetBeamEffect("hit", headPosition);

            // For example, a beamLength of 3 gives a Y scale of 2.3.
            var scaleFactor = (beamLength - 1) + 0.3f;
                
            barRoot.transform.localScale = ScaleBy(barRoot.transform.localScale, 1.0f, scaleFactor, 1.0f);

            ballRoot.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);
            barRoot.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);
            hitRoot.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);

            yield return BeamInternal(sender, ballRoot, barRoot, hitRoot, sys);
        }

        /// <summary>
        /// The horizontal layout uses the charge point from Apply. Reverse is +1 for Right and -1
        /// for Left, and it mirrors both the x offsets and the rotation, giving +90 or -90 degrees.
        /// The bar base is 14 dots past the charge point, and the hit sprite is beamLength map
        /// chips away less 28 dots.
        /// </summary>
        private IEnumerator BeamHorizontal(CharacterBase sender, CharacterBase target, int beamLength,
            Vector3 basePosition, Dir dir, MainSystem sys)
        {
            Assert.IsTrue(dir == Dir.Right || dir == Dir.Left);

            yield return sender.WaitAnimation(50);
            
            var reverse = dir == Dir.Right ? 1 : -1;

            var chargePosition = basePosition;
            var horizontalBasePosition = chargePosition + new Vector3(reverse * Utils.Dot2Size(1 * 2 * 7), 0.0f);

            var headPosition = chargePosition;
            headPosition.x += reverse * Config.ActualMapChipSize * beamLength - reverse * Utils.Dot2Size(1 * 2 * 2 * 7);

            Script_SpriteStudio_Root ballRoot = GetBeamEffect("ball", chargePosition);
            Script_SpriteStudio_Root barRoot = GetBeamEffect("bar", horizontalBasePosition);
            Script_SpriteStudio_Root hitRoot = GetBeamEffect("hit", headPosition);

            // The bar is shorter here than in the vertical layouts: a beamLength of 4 gives a Y
            // scale of 2.9.
            var scaleFactor = (beamLength - 1) - 0.1f;

            barRoot.transform.localScale = ScaleBy(barRoot.transform.localScale, 1.0f, scaleFactor, 1.0f);
            
            var angle = reverse * 90;
            ballRoot.transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);
            barRoot.transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);
            hitRoot.transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);

            yield return BeamInternal(sender, ballRoot, barRoot, hitRoot, sys);
        }

        /// <summary>
        /// The down-diagonal layout starts the bar 14 dots right (or left) and 14 dots down from
        /// the charge point. The hit sprite is beamLength map chips away on both axes, less 2 dots
        /// each. The sprites are rotated by +45 for DownRight or -45 for DownLeft.
        /// </summary>
        private IEnumerator BeamSouthDiagonal(CharacterBase sender, CharacterBase target, int beamLength,
            Vector3 basePosition, Dir dir, MainSystem sys)
        {
            Assert.IsTrue(dir == Dir.DownRight || dir == Dir.DownLeft);

            yield return sender.WaitAnimation(50);
            
            var reverse = dir == Dir.DownRight ? 1 : -1;
            var chargePosition = basePosition;
            var barBasePosition = chargePosition +
                                  new Vector3(reverse * Utils.Dot2Size(1 * 2 * 7), -Utils.Dot2Size(1 * 2 * 7));

            var headPosition = chargePosition;
            headPosition.x += reverse * Config.ActualMapChipSize * beamLength - reverse * Utils.Dot2Size(1 * 2);
            headPosition.y +=                    - Config.ActualMapChipSize * beamLength + Utils.Dot2Size(1 * 2);

            Script_SpriteStudio_Root ballRoot = GetBeamEffect("ball", chargePosition);
            Script_SpriteStudio_Root barRoot = GetBeamEffect("bar", barBasePosition);
            Script_SpriteStudio_Root hitRoot = GetBeamEffect("hit", headPosition);

            // A diagonal step spans √2 times a straight one, so the count of cells is scaled by
            // Mathf.Sqrt(2). A beamLength of 3 gives 2 × 1.414 + 0.8 ≈ 3.63.
            var scaleFactor = (beamLength - 1) * Mathf.Sqrt(2) + 0.8f;

            barRoot.transform.localScale = ScaleBy(barRoot.transform.localScale, 1.0f, scaleFactor, 1.0f);

            var angle = reverse * 45;
            ballRoot.transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);
            barRoot.transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);
            hitRoot.transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);

            yield return BeamInternal(sender, ballRoot, barRoot, hitRoot, sys);
        }

        /// <summary>
        /// The up-diagonal layout matches BeamSouthDiagonal with the y offsets flipped upward. The
        /// rotation is +135 for UpRight or -135 for UpLeft instead of ±45. The bar scale follows
        /// the same √2 formula.
        /// </summary>
        private IEnumerator BeamNorthDiagonal(CharacterBase sender, CharacterBase target, int beamLength,
            Vector3 basePosition, Dir dir, MainSystem sys)
        {
            Assert.IsTrue(dir == Dir.UpRight || dir == Dir.UpLeft);

            yield return sender.WaitAnimation(50);
            
            var reverse = dir == Dir.UpRight ? 1 : -1;
            var chargePosition = basePosition;
            var barBasePosition = chargePosition + new Vector3(reverse * Utils.Dot2Size(1 * 2 * 7), Utils.Dot2Size(1 * 2 * 7));

            var headPosition = chargePosition;
            headPosition.x +=                    reverse * 1.0f * Config.ActualMapChipSize * beamLength - reverse * Utils.Dot2Size(1 * 2);
            headPosition.y +=     1.0f * Config.ActualMapChipSize * beamLength - Utils.Dot2Size(1 * 2);

            Script_SpriteStudio_Root ballRoot = GetBeamEffect("ball", chargePosition);
            Script_SpriteStudio_Root barRoot = GetBeamEffect("bar", barBasePosition);
            Script_SpriteStudio_Root hitRoot = GetBeamEffect("hit", headPosition);

            var scaleFactor = (beamLength - 1) * Mathf.Sqrt(2) + 0.8f;

            barRoot.transform.localScale = ScaleBy(barRoot.transform.localScale, 1.0f, scaleFactor, 1.0f);

            var angle = reverse * 135;
            ballRoot.transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);
            barRoot.transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);
            hitRoot.transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);

            yield return BeamInternal(sender, ballRoot, barRoot, hitRoot, sys);
        }

        /// <summary>
        /// The sprites are driven by the sender's current animation frame rather than by time, so
        /// they stay in step with the boss's motion. Each phase loop also ends when the animation
        /// stops running, which skips any remaining phases. Base scales are captured first,
        /// including the bar's length stretch, so every phase scales relative to the layout's own
        /// sizing.
        /// </summary>
        private IEnumerator BeamInternal(CharacterBase sender, Script_SpriteStudio_Root ball,
            Script_SpriteStudio_Root bar, Script_SpriteStudio_Root hit, MainSystem sys)
        {
            // Stopping the whole sound-effect category cuts the charge sound that Apply started,
            // before the beam sound plays.
            AudioConsumerExtensions.Stop(sys, AudioCategories.SoundEffect);
            AudioConsumerExtensions.Play(sys, SoundEffects.EnemyBeamAttack2);

            var ballScale = ball.transform.localScale;
            var barScale = bar.transform.localScale;
            var hitScale = hit.transform.localScale;

            // 52までチャージ
            while (sender.IsAnimationRunning() && sender.AnimationFrameNoNow <= 52)
            {
                // The charge scale rises from frame 50: frame 50 gives 1.0, 51 gives 1.1 and 52
                // gives 1.2. The bar is only widened on X, so its length stays as laid out.
                var scale = (sender.AnimationFrameNoNow - 50) * 0.1f + 1.0f;
                ball.transform.localScale = new Vector3(scale * ballScale.x, scale * ballScale.y, ballScale.z);
                bar.transform.localScale = new Vector3(scale * barScale.x, barScale.y, barScale.z);
                yield return null;
            }

            // 52~56までチャージ解放
            while (sender.IsAnimationRunning() && sender.AnimationFrameNoNow <= 56)
            {
                var frame = sender.AnimationFrameNoNow;
                // The charge is released over four frames: frame 52 gives 1.2, 54 gives 1.1 and 56
                // gives 1.0.
                var scale = Mathf.Lerp(1.2f, 1.0f, (frame - 52) / 4.0f);
                ball.transform.localScale = new Vector3(scale * ballScale.x, scale * ballScale.y, ballScale.z);
                bar.transform.localScale = new Vector3(scale * barScale.x, barScale.y, barScale.z);
                yield return null;
            }

            // 56~80まで待機
            while (sender.IsAnimationRunning() && sender.AnimationFrameNoNow <= 80)
            {
                yield return null;
            }

            // 80~90まで縮小
            while (sender.IsAnimationRunning() && sender.AnimationFrameNoNow <= 90)
            {
                var frame = sender.AnimationFrameNoNow;
                // Dividing by 11 means frame 90 still gives about 0.18 rather than 0.1. The ball
                // and bar narrow only on X, while the hit sprite shrinks on both axes.
                var scale = Mathf.Lerp(1.0f, 0.1f, (frame - 80) / 11.0f);
                ball.transform.localScale = new Vector3(scale * ballScale.x, ballScale.y, ballScale.z);
                bar.transform.localScale = new Vector3(scale * barScale.x, barScale.y, barScale.z);
                hit.transform.localScale = new Vector3(scale * hitScale.x, scale * hitScale.y, hitScale.z);
                yield return null;
            }

            // 90~93まで消滅
            while (sender.IsAnimationRunning() && sender.AnimationFrameNoNow <= 93)
            {
                yield return null;
            }

            // The parts are hidden here, but the sender's animation still runs on to frame 99
            // before the sender walks and the objects are destroyed.
            ball.gameObject.SetActive(false);
            bar.gameObject.SetActive(false);
            hit.gameObject.SetActive(false);

            while (sender.IsAnimationRunning() && sender.AnimationFrameNoNow <= 99)
            {
                yield return null;
            }
            
            sender.PlayWalk();

            UnityEngine.Object.Destroy(ball.gameObject);
            UnityEngine.Object.Destroy(bar.gameObject);
            UnityEngine.Object.Destroy(hit.gameObject);
        }

        /// <summary>
        /// Gives the charge point's offset from the sender, in dots, for each facing. Up and any
        /// unlisted direction get 27 dots up, and Down gets 27 down, the same values BeamNorth and
        /// BeamSouth compute themselves. Left and Right are 45 dots sideways and 6 down, and
        /// diagonals are 30 sideways and 23 up or down.
        /// </summary>
        private Vector3 GetChargePositionOffset(Dir dir)
        {
            switch (dir)
            {
                case Dir.Up:
                default:            return new Vector3(Utils.Dot2Size(1 * 0), Utils.Dot2Size(1 * 3 * 9));
                case Dir.Down:      return new Vector3(Utils.Dot2Size(1 * 0), Utils.Dot2Size(1 * -3 * 9));
                case Dir.Right:     return new Vector3(Utils.Dot2Size(1 * 15 * 3), Utils.Dot2Size(1 * -2 * 3));
                case Dir.Left:      return new Vector3(Utils.Dot2Size(1 * -15 * 3), Utils.Dot2Size(1 * -2 * 3));
                case Dir.UpRight:   return new Vector3(Utils.Dot2Size(1 * 10 * 3), Utils.Dot2Size(1 * 23));
                case Dir.UpLeft:    return new Vector3(Utils.Dot2Size(1 * -10 * 3), Utils.Dot2Size(1 * 23));
                case Dir.DownRight: return new Vector3(Utils.Dot2Size(1 * 10 * 3), Utils.Dot2Size(1 * -23));
                case Dir.DownLeft:  return new Vector3(Utils.Dot2Size(1 * -10 * 3), Utils.Dot2Size(1 * -23));
            }
        }

        public override IEnumerator Apply(Enemy sender, CharacterBase target, MainSystem sys)
        {
            // The beam scan and layouts assume the sender occupies four cells.
            Assert.IsTrue(sender.IsQuad);
            
            sender.PlaySkill(sender.Dir);
            yield return sender.WaitAnimation(10);

            // The target is always hit, whether or not the forward scan reaches it.
            var targets = new System.Collections.Generic.List<CharacterBase> { target };
            LocatableObjectFinder<Enemy> enemyFinder = sys.CreateEnemyFinder();
            // CalcFrontQuad supplies the starting cells and the direction the scan steps in.
            Tuple<Loc[], Dir> o = Utils.CalcFrontQuad(sender.Loc, target.Loc);
            Dir frontDir = o.Item2;
            Loc[] nextQuad = o.Item1;

            var length = 0;
            // Each pass first checks the current cells for walls, then steps every cell forward
            // and looks for enemies on the new cells. If the starting cells are clear but the row
            // after them contains a wall, the loop runs once and length is 1. If a starting cell
            // is a wall, length is 0 and only the target is hit.
            while (nextQuad.All(e => !sys.IsWallCell(e)))
            {
                for (var i = 0; i < nextQuad.Length; i++)
                {
                    nextQuad[i] = nextQuad[i].Forward(frontDir);
                    
                    // An enemy found in several cells of the quad, or on several steps, is added
                    // only once.
                    var enemy = enemyFinder.Find(nextQuad[i]);
                    if (enemy != null && !targets.Contains(enemy))
                    {
                        targets.Add(enemy);
                    }
                }

                length++;
            }

            // The charge point follows the sender's own facing, which is also the direction passed
            // to Beam.
            var chargePosition = sender.ActualPosition + GetChargePositionOffset(sender.Dir);

            if (sender.Dir == Dir.UpLeft || sender.Dir == Dir.Up || sender.Dir == Dir.UpRight)
            {
                sender.BringToFront();
            }

            AudioConsumerExtensions.Play(sys, SoundEffects.EnemyBeamAttack1);
            // All three routines start together. The charge effect plays, the beam animates, and
            // the damage at frame 70 lands while the beam is held.
            yield return sys.Parallel(SSEffect.MaoubeamCharge(chargePosition, EffectPositionZ),
                Beam(sender, target, length, chargePosition, sender.Dir, sys),
                DamageTargets(sender, targets.ToArray(), sys.Random, sys));
        }

        /// <summary>
        /// Eases the camera's x and y toward pos over the given time with an OutQuad curve, keeping
        /// the camera's current z.
        /// </summary>
        private IEnumerator CameraMove(Camera camera, float time, Vector3 pos)
        {
            Vector3 now = camera.transform.position;
            Vector3 to = new Vector3(pos.x, pos.y, now.z);
            EaseType type = EaseType.OutQuad;
            yield return CAction.Ease(type, time, now, to, p =>
            {
                camera.transform.position = p;
            });
        }
    }
}
