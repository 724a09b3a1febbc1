/*
 * Implements four skill effects as coroutines that MainSystem runs. SkillTrip spreads out from the
 * tile in front of the sender to find free tiles. It takes one item from the sender per tile
 * found, places the items on those tiles at once, and animates them flying out while the trip
 * animation finishes. The two upgrade skills share UpgradeInternal, which raises the strength of
 * the player's equipped shield or weapon and removes a curse on success. SkillWarp warps either
 * the user or a hit target unless a WarpGuard roll resists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrateVo.DotRike;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;


namespace InGame
{
    public class SkillTrip : SkillBase
    {
        public SkillTrip(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        /// <summary>
        /// Breadth-first spread that starts one tile ahead of baseLoc and branches each step
        /// straight ahead and one turn to either side of front, up to maxStep steps; only the
        /// visited tiles where an item can be placed are returned, in HashSet order rather than by
        /// distance. With maxStep 0 the first entry already exceeds the limit and the result is
        /// empty; with maxStep 2 the front tile plus up to three tiles beyond it are candidates.
        /// </summary>
        private Loc[] CollectScatterLocs(Loc baseLoc, Dir front, int maxStep, MainSystem sys)
        {

            Dir[] dirs =
            {
                front, front.Anticlockwise(1), front.Clockwise(1),
            };

            var used = new HashSet<Loc>();
            var next = new Queue<Tuple<int, Loc>>();

            //first step
            next.Enqueue(Tuple.Create(1, baseLoc.Forward(front)));

            while (next.Count > 0)
            {
                var n = next.Dequeue();
                var step = n.Item1;
                var loc = n.Item2;

                // Entries are queued in step order, so the first one past maxStep means every
                // remaining one is too; this break is also what stops the queue from growing
                // forever.
                if (step > maxStep)
                    break;

                // A tile already reached by an earlier path is neither returned twice nor expanded
                // again.
                if (!used.Add(loc))
                    continue;

                for (int i = 0; i < dirs.Length; ++i)
                {
                    next.Enqueue(Tuple.Create(step + 1, loc.Forward(dirs[i])));
                }
            }

            return used.Where(e => sys.CanPlaceItem(e)).ToArray();
        }

        /// <summary>
        /// Moves one spawned item from fm to to, using a straight 0.25 s sine ease when the x
        /// coordinates match and the arced Bezier otherwise; the item is drawn in front only for
        /// the flight.
        /// </summary>
        private IEnumerator Scatter(FieldItemContentModel fieldItem, Vector3 fm, Vector3 to, Dir dir)
        {
            fieldItem.BringToFront();

            var sa = fm.x == to.x; // same axis
            if (sa)
            {
                yield return CAction.Ease(EaseType.InSine, 0.25f, fm, to, p => fieldItem.Position = p);
            }
            else
            {
                yield return Bezier(fieldItem, fm, to, dir);
            }

            fieldItem.ResetZOrder();
        }

        /// <summary>
        /// Each item is registered on the field at its destination tile before any animation runs,
        /// and the returned flights are not yet started; the caller runs them together.
        /// </summary>
        private IEnumerator[] ScatterItemsInternal(CharacterBase target, Tuple<DungeonItem, Loc>[] items, MainSystem sys)
        {
            var ss = new List<IEnumerator>();
            for (int i = 0; i < items.Length; ++i)
            {
                var fi = FieldItemFactory.CreateWithDiscovered(items[i].Item1, target.Loc, target.IsBlindness, false);
                fi.Loc = items[i].Item2;
                sys.AddFieldItem(fi);

                var fm = target.Loc.ToPosition();
                var to = items[i].Item2.ToPosition();

                ss.Add(Scatter(fi, fm, to, target.Dir));
            }

            return ss.ToArray();
        }

        /// <summary>
        /// Runs beside the item flights so that the character is back in its walk animation before
        /// ScatterItems finishes.
        /// </summary>
        private IEnumerator WaitTrip(CharacterBase target)
        {
            while (target.IsAnimationRunning())
            {
                yield return null;
            }

            target.PlayWalk();
        }

        /// <summary>
        /// With nothing to drop, only the plain trip action plays; otherwise the trip animation
        /// plays first and the items are spawned partway through it.
        /// </summary>
        private IEnumerator ScatterItems(CharacterBase target, Tuple<DungeonItem, Loc>[] items, MainSystem sys)
        {
            sys.Play(SoundEffects.PlayerTrip);

            if (items.Length == 0)
            {
                yield return target.ActionTrip();
                yield break;
            }

            target.PlayTrip();

            yield return target.WaitAnimation(11);



            // 掉落物品
            var ss = ScatterItemsInternal(target, items, sys);

            // All flights and the return to walking run in parallel, so this waits for the slowest
            // of them.
            yield return sys.Parallel(ss.Concat(new[] { WaitTrip(target) }).ToArray());
        }

        /// <summary>
        /// A TripCanceling ability can cancel the trip completely. Value1 is used as the step limit
        /// of the spread, and the number of free tiles found decides how many items sender.Trip is
        /// asked for, each paired with a tile.
        /// </summary>
        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            if (sender.GetAbilitySumValue(AbilityType.TripCanceling) is var a && a != null && Utils.IsFire(a.Value, sys.Random))
            {
                yield return sys.MessageWithWait(string.Format(TermDefinition.DungeonPage.NotTripFormat, sender.Name));
                yield break;
            }

            var itemNum = Value1; //掉落数
            var locs = CollectScatterLocs(sender.Loc, sender.Dir, itemNum, sys);
            var ts = sender.Trip(locs.Length, sys.Random).ZipEx(locs, (item, loc) => Tuple.Create(item, loc)).ToArray();
            yield return ScatterItems(sender, ts, sys);
        }


        /// <summary>
        /// Quadratic Bezier through the control point from CalcBezierMidPoint, evaluated as nested
        /// Lerps over 0.25 s of frame time, with z held at src.z. The exact dst, including its z,
        /// is set afterwards because the last sampled t usually falls short of 1.
        /// </summary>
        public static IEnumerator Bezier(FieldItemContentModel fieldItem, Vector3 src, Vector3 dst, Dir dir)
        {
            const float DURATION = 0.25f;

            var src2 = new Vector2(src.x, src.y);
            var dst2 = new Vector2(dst.x, dst.y);

            var mid = CalcBezierMidPoint(src2, dst2, dir);

            var elapsed = 0.0f;
            while (elapsed <= DURATION)
            {
                var t = elapsed / DURATION;
                var a = Vector2.Lerp(Vector2.Lerp(src2, mid, t), Vector2.Lerp(mid, dst2, t), t);
                fieldItem.Position = new Vector3(a.x, a.y, src.z);
                elapsed += Time.deltaTime;
                yield return null;
            }

            fieldItem.Position = dst;
        }

        /// <summary>
        /// Places the control point a third of the way from src to dst, pushed sideways by 0.7 map
        /// chips. For example, src (0,0) and dst (3,0) with dir not Left give root (3,0), vt2
        /// (1,0), and root rotated by +90° to (0,3), normalized to (0,1), so the control point is
        /// (1, 0.7·chip) and the item arcs upward.
        /// </summary>
        public static Vector2 CalcBezierMidPoint(Vector2 src, Vector2 dst, Dir dir)
        {
            var root = dst - src;
            var vt2 = root / 3f;

            // The turn is +90° when moving right and −90° when moving left, and facing Dir.Left
            // flips it, which changes the side the arc bulges to.
            var theta = src.x < dst.x ? 90f : -90f;
            if (dir == Dir.Left)
                theta *= -1;

            var vt1 = Rotate(root, theta).normalized;

            var h = Config.ActualMapChipSize * 0.7f;

            return new Vector2(src.x, src.y) + vt2 + h * vt1;
        }

        /// <summary>
        /// Counter-clockwise rotation by degree degrees using the 2D rotation matrix.
        /// </summary>
        public static Vector2 Rotate(Vector2 v, float degree)
        {
            var radian = degree * Mathf.Deg2Rad;
            var sinTheta = Mathf.Sin(radian);
            var cosTheta = Mathf.Cos(radian);

            var x = v.x * cosTheta - v.y * sinTheta;
            var y = v.x * sinTheta + v.y * cosTheta;

            return new Vector2(x, y);
        }
    }

    public abstract class SkillUpgradeEquippedItemBase : SkillBase
    {
        protected SkillUpgradeEquippedItemBase(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        /// <summary>
        /// A null item, an item that cannot be upgraded, or a failed UpgradeStrength all end in the
        /// nothing-happened message. On success, a sys.IsFire(Value2) roll picks Value3 over Value1
        /// as the increase.
        /// </summary>
        protected IEnumerator UpgradeInternal(DungeonItem equipmentItem, MainSystem sys)
        {
            bool upgraded = false;
            if (equipmentItem != null)
            {
                var itemName = MessageManager.MessageItemName(equipmentItem); // Casting 終了後は装備アイテム自体が nullになってしまうので。

                if (equipmentItem.CanUpgradeStrength())
                {
                    var normal = Value1;
                    var threshold = Value2;
                    var high = Value3;

                    var delta = sys.IsFire(threshold) ? high : normal;
                    upgraded = equipmentItem.UpgradeStrength(delta);
                    if (upgraded)
                    {
                        sys.Play(SoundEffects.EffectGoodness2);
                        // The message uses the name captured before the upgrade and the name after
                        // it, so it shows both old and new states.
                        sys.Message(string.Format(TermDefinition.DungeonPage.SkillUpgradeEquippedItemBaseFormat, itemName, MessageManager
                           .MessageItemName(equipmentItem)));
                        if (equipmentItem.IsCursed)
                        {
                            equipmentItem.RemoveCurse();
                            sys.Msg.RemoveCurse(MessageManager.MessageItemName(equipmentItem));
                        }

                        // Only the success path pauses; the failure message is shown without a
                        // wait.
                        yield return new WaitForSeconds(0.7f);
                    }
                }
            }


            if (!upgraded)
            {
                sys.Message(TermDefinition.DungeonPage.NothingHappened);
            }
        }
    }


    //改造の盾
    public class SkillUpgradeEquippedShield : SkillUpgradeEquippedItemBase
    {
        public SkillUpgradeEquippedShield(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        /// <summary>
        /// Senders that are not the player get no effect and no message at all.
        /// </summary>
        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            if (!(sender is Player player))
                yield break;

            yield return UpgradeInternal(player.EquippedShield, sys);
        }
    }

    //改造の杖
    public class SkillUpgradeEquippedWeapon : SkillUpgradeEquippedItemBase
    {
        public SkillUpgradeEquippedWeapon(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        /// <summary>
        /// Senders that are not the player get no effect and no message at all.
        /// </summary>
        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            if (!(sender is Player player))
                yield break;

            yield return UpgradeInternal(player.EquippedWeapon, sys);
        }
    }

    /// <summary>
    ///忽ノ巻物
    /// </summary>
    public class SkillWarp : SkillBase
    {
        public SkillWarp(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        /// <summary>
        /// Use warps the caster, while Hit warps the character the skill hit; both go through Run.
        /// </summary>
        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            return Run(sender, sys);
        }

        public override IEnumerator Hit(CharacterBase sender, CharacterBase target, MainSystem sys)
        {
            return Run(target, sys);
        }

        IEnumerator Run(CharacterBase target, MainSystem sys)
        {
            // A successful WarpGuard roll shows the resist popup and skips the warp.
            if (target.Guard(AbilityType.WarpGuard, sys.Random))
            {
                yield return EffectPopupResist(target, sys, true);
                yield break;
            }

            yield return sys.Warp(target);
        }
    }
}
