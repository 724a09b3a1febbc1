/*
 * Runs the throw shared by baggage and floor items. The player plays the throw animation, then a
 * temporary field item flies from just ahead of the player to FindFrontResult.FallLoc. With no
 * target, the item drops to the floor. A feed item that reaches a target is judged by
 * CanApplyFeedItem, or during a replay by the constructor's flag, and IsHitFeed keeps that outcome
 * for subclass records. Any other item first rolls the hit probability, then applies damage or an
 * effect by category. A missed roll drops the item at the fall location.
 */
using System;
using System.Collections;
using UnityEngine;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;

namespace InGame {
    public abstract class ActPlayerThrowItemBase : ActPlayerBase {
        /// <summary>
        /// Used instead of CanApplyFeedItem while sys.IsReplaying, so a replay takes the feed
        /// result it is given rather than checking again.
        /// </summary>
        private bool _isHitFeedInReplay;

        protected DungeonItem Item { get; private set; }
        protected FindFrontResult FindFrontResult { get; private set; }
        /// <summary>
        /// Stays false unless a feed item succeeds. It is set only inside ThrowItemInternal, so
        /// read it after that coroutine has run.
        /// </summary>
        protected bool IsHitFeed { get; private set; }

        protected ActPlayerThrowItemBase(Player player, DungeonItem item, FindFrontResult findResult, bool isHitFeedInReplay)
            : base(player) {
            // Gold cannot take this throw path; the assert rejects it at construction.
            Assert.IsTrue(item.Type != ItemCategoryType.Gold);
            Item = item;
            FindFrontResult = findResult;
            _isHitFeedInReplay = isHitFeedInReplay;
        }

        protected IEnumerator Anim_Throw() {
            Player.PlayThrow(Player.Dir);
            yield return Player.WaitAnimation(7);
        }

        /// <summary>
        /// Runs alongside the flying item, and switches the player back to walking after waiting 16
        /// on WaitAnimation.
        /// </summary>
        protected IEnumerator Anim_RestorWalk() {
            yield return Player.WaitAnimation(16);
            Player.PlayWalk();
        }

        /// <summary>
        /// Starts the flight a third of a map chip from the origin in the facing direction, with
        /// the row delta negated for world y. Example: with a chip size of 48 and a delta of Col 1,
        /// Row -1, the offset is (16, 16, 0).
        /// </summary>
        private Vector3 CalcThrowItemInitialPosition(Vector3 origin, Dir dir) {
            // キャラクターの向きに応じた位置をオフセットする
            var delta = dir.Delta();
            float sz = Config.ActualMapChipSize / 3f;
            return origin + new Vector3(delta.Col * sz, -delta.Row * sz, 0);
        }

        /// <summary>
        /// Moves the item each frame by elapsed/duration along src to dst, passing the current z to
        /// Utils.Lerp. If duration is zero, the loop never runs and Position is not set here.
        /// </summary>
        private IEnumerator Anim_ThrowItem(FieldItemContentModel fieldItem, Vector3 src, Vector3 dst, float duration) {
            float elapsed = 0;
            var pos = src;
            while (elapsed < duration) {
                elapsed += Time.deltaTime;
                float t = elapsed / duration;
                pos = Utils.Lerp(src, dst, t, pos.z);
                fieldItem.Position = pos;
                yield return null;
            }
        }

        /// <summary>
        /// Fails when the dungeon disallows capture, when the target is already tamed, or when it
        /// refuses capture. The Tame feed also fails on Dazzling or Famine, the final Tame feed
        /// fails only on Famine, and any other feed skill passes.
        /// </summary>
        private bool CanApplyFeedItem(CharacterBase target, DungeonItem feedItem, MainSystem sys) {
            Assert.IsTrue(feedItem.IsFeed);

            if (!sys.CanCaptureEnemyDungeon || sys.IsTamedEnemy(target)) {
                return false;
            }

            if (target.HasAbility(AbilityType.RefuseCapture)) {
                return false;
            }

            switch (feedItem.SkillId) {
                case SkillType.BadgeFeed_Tame:     // 手なずける餌付け
                    if (target.IsStatusAny(StatusType.Dazzling, StatusType.Famine)) {
                        return false;
                    }
                    break;

                case SkillType.BadgeFeed_Tame_Final:     // 手なずける餌付け最終回
                    if (target.IsStatus(StatusType.Famine)) {
                        return false;
                    }
                    break;
            }

            return true;
        }

        protected IEnumerator ThrowItemInternal(MainSystem sys) {
            var targetLoc = FindFrontResult.FallLoc;

            // 投げ
            sys.Play(SoundEffects.PlayerThrow);
            Player.RemoveEquipmentIf(Item);
            sys.Msg.ThrowItem(Item);
            yield return Anim_Throw();

            // 投げたアイテムを目の前の床から作成
            var fitem = FieldItemFactory.CreateWithDiscovered(Item, Loc.Zero, Player.IsBlindness, isChecked: false);
            fitem.BringToFront();
            sys.AddFieldItem(fitem);

            // アニメーション
            Vector3 src = CalcThrowItemInitialPosition(Player.ActualPosition, Player.Dir);

            // プレイヤーが移動中の場合はオフセットする
            Vector3 diff = Player.ActualPosition - Player.Loc.ToPosition();
            Vector3 dst = Utils.ClampInScreen(src, targetLoc.ToPosition() + diff);
            // Flight time is distance divided by a speed that differs for diagonal facing.
            // Example: 96 units at speed 480 take 0.2 seconds.
            float duration = Vector3.Distance(src, dst) / Config.GetItemThrowSpeed(Player.Dir.IsDiagonal());
            yield return sys.Parallel(
                Anim_ThrowItem(fitem, src, dst, duration),
                Anim_RestorWalk());
            fitem.ResetZOrder();

            // 敵にヒットしているか
            CharacterBase target = FindFrontResult.Target;
            // Nothing was hit, so the item lands at the fall location. Only this drop marks it
            // checked.
            if (target == null) {
                fitem.IsChecked = true;
                sys.DropItemToFloor(targetLoc, fitem);
            } else {
                // 餌ならヒット効果を適用する
                if (Item.IsFeed) {
                    // In a replay the given flag decides, instead of checking capture rules that
                    // depend on current tameness and status.
                    if (sys.IsReplaying ? _isHitFeedInReplay : CanApplyFeedItem(target, Item, sys)) {
                        IsHitFeed = true;
                        sys.RemoveFieldItem(fitem);
                        yield return fitem.Item.Hit(Player, target, sys);
                    } else {
                        IsHitFeed = false;

                        sys.DropItemToFloor(targetLoc, fitem);

                        // A target that refuses capture shows a resist popup. Any other failure
                        // plays the miss sound and popup.
                        if (target.HasAbility(AbilityType.RefuseCapture)) {
                            yield return Proc.EffectPopupResist(target, sys);
                        } else {
                            sys.Play(SoundEffects.EnemyAttackMiss);
                            yield return EffectAnim.PopupMiss(target);
                        }
                    }
                } else {
                    // アイテム命中判定
                    if (sys.IsFire(sys.DungeonSettingMaster.PlayerItemHitProbability)) {
                        sys.RemoveFieldItem(fitem);

                        switch (Item.Type) {
                            case ItemCategoryType.WeaponRanged:     // 射撃武器
                            case ItemCategoryType.WeaponMelee:     // 格闘武器
                                {
                                    // A weapon with a skill lets the item's Hit handle the damage,
                                    // and yield break ends the throw there.
                                    if (Item.HasAnySkill) {
                                        // スキル情報つき
                                        yield return fitem.Item.Hit(Player, target, sys);
                                        yield break;
                                    }

                                    // スキル情報なし
                                    sys.PlaySeDamage(target);
                                    int damageValue = DamageCalculator.CalcEnemyEquipItemHitDamage(Player, Item, target, sys.Random);
                                    // Math.Min caps a metal body's damage at one: 7 becomes 1,
                                    // while 0 stays 0.
                                    if (Utils.IsMetalBody(target)) {
                                        damageValue = Math.Min(1, damageValue);
                                    }

                                    sys.Msg.Damage(target, damageValue);
                                    yield return Proc.DamageByItemThrowing(Player, target, damageValue, Item.MasterId, sys);
                                    break;
                                }

                            case ItemCategoryType.Foods:     // 食料
                            case ItemCategoryType.Reading:     // 巻物
                            case ItemCategoryType.Decoration:     // 装飾品
                                {
                                    sys.PlaySeDamage(target);
                                    var damageValue = 1;
                                    sys.Msg.Damage(target, damageValue);
                                    yield return Proc.DamageByItemThrowing(Player, target, damageValue, Item.MasterId, sys);
                                    break;
                                }

                            // Any other category: drinks and wands play their own hit effect first
                            // and the rest play none. Then sealing for that type is cleared, an
                            // unidentified item is revealed, and Hit applies the effect.
                            default: {
                                    switch (Item.Type) {
                                        case ItemCategoryType.Drinking:     // 薬
                                            sys.Play(SoundEffects.EffectHitPotion);
                                            yield return SSEffect.HitPotion(target.ActualPosition);
                                            break;

                                        case ItemCategoryType.Wand:     // 杖
                                            sys.Play(SoundEffects.EnemyStatusSkillAttackHit);
                                            yield return SSEffect.HitMagic(target.ActualPosition);
                                            break;
                                    }

                                    Player.ClearSealing(Item.Type.ToSealType());

                                    if (fitem.Item.IsUnidentified) {
                                        RevealUnidentifiedItem(fitem.Item, ItemIdentificationState.NotIdentified, null, sys);
                                    }

                                    // コールバックによるダメージ処理やメッセージログ登録などを行う
                                    yield return fitem.Item.Hit(Player, target, sys);
                                    break;
                                }
                        }
                    } else {
                        sys.DropItemToFloor(targetLoc, fitem);
                        sys.Play(SoundEffects.PlayerThrowItemMiss);
                        yield return EffectAnim.PopupMiss(target);
                    }
                }
            }
        }
    }
}
