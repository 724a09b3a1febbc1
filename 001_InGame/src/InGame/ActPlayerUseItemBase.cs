/*
 * Shared item-use flow for baggage and floor items. UseItemInternal logs the use and plays a sound
 * for the category. It then clears that category's sealing, plays the matching animation and adds
 * satiety for potions. An unidentified drink or scroll is revealed next, and then the item's Use
 * runs, with or without a target. Afterward, food can trigger a bonus skill chosen by weight from
 * the player's entries. CreatePlayerUseItemActRecord maps foot or baggage, with or without a
 * target, to four record kinds.
 */
using System;
using System.Collections;
using BrateVo.DotRike;
using UnityEngine;
using BrateVo.DotRike.ResourceModel;

namespace InGame {
    public abstract class ActPlayerUseItemBase : ActPlayerBase {
        protected ActPlayerUseItemBase(Player player)
            : base(player) {
        }

        protected IEnumerator Anim_UseItem(DungeonItem item, bool isForceTurnAroundFront = false) {
            // Forcing the front facing overrides the player's direction for this animation only.
            Dir dir = isForceTurnAroundFront ? Dir.Front : Player.Dir;

            // Categories other than drinks, food, scrolls and crystals get no animation.
            switch (item.Type) {
                case ItemCategoryType.Drinking:     // 薬
                    // Only the Potion_Widen skill asks for the wide drinking variant.
                    bool isWidePotion = (item.SkillId == SkillType.Potion_Widen);
                    yield return Player.ActionDrink(dir, isWidePotion);
                    break;

                case ItemCategoryType.Foods:     // 食料
                    yield return Player.ActionEat(dir);
                    break;

                case ItemCategoryType.Reading:     // 巻物
                    yield return Player.ActionRead(dir);
                    break;

                case ItemCategoryType.Monster:     // 敵襲用クリスタル
                    yield return ActionUseEnemyCrystal(item);
                    break;
            }
        }

        /// <summary>
        /// Face expression is on only for the Up and Down crystal skills. The status icon is hidden
        /// during the crystal animation and shown again after it, and item.Value is passed as the
        /// enemy id.
        /// </summary>
        private IEnumerator ActionUseEnemyCrystal(DungeonItem item) {
            bool faceExpressionEnabled = false;
            switch (item.SkillId) {
                case SkillType.Monster_EnemyCrystal_Up:
                case SkillType.Monster_EnemyCrystal_Down:
                    faceExpressionEnabled = true;
                    break;
            }
            // EnemyCrystal中はステータス表示を無効にする
            Player.DeactivateStatusIcon();
            int enemyId = item.Value;
            yield return Player.EnemyCrystal(enemyId, Player.Dir, Player.ActualPosition, faceExpressionEnabled);
            Player.ActivateStatusIcon();
        }

        protected IEnumerator UseItemInternal(DungeonItem item, bool isForceTurnAroundFront, DungeonItem targetItem, MainSystem sys) {
            sys.Msg.UseItem(item);

            switch (item.Type) {
                case ItemCategoryType.Drinking:
                    sys.Play(SoundEffects.PlayerSwallowing);
                    break;

                case ItemCategoryType.Reading:
                    sys.Play(SoundEffects.PlayerMagic);
                    break;

                case ItemCategoryType.Foods:
                    sys.Play(SoundEffects.PlayerEating);
                    break;

                case ItemCategoryType.Monster:
                    sys.Play(SoundEffects.CrystalInvoke);
                    break;
            }

            Player.ClearSealing(item.Type.ToSealType());

            yield return Anim_UseItem(item, isForceTurnAroundFront);

            // Satiety is keyed on IsPotion, not on the Drinking category used for sounds and the
            // reveal.
            if (item.IsPotion) {
                Player.IncreaseSatiety(sys.DungeonSettingMaster.PlayerSatietyIncreaseValueByPotion);
            }

            switch (item.Type) {
                case ItemCategoryType.Drinking:
                case ItemCategoryType.Reading:
                    if (item.IsUnidentified) {
                        RevealUnidentifiedItem(item, ItemIdentificationState.NotIdentified, null, sys);
                        // The 0.45 second pause happens only when a reveal took place.
                        yield return new WaitForSeconds(0.45f);
                    }
                    break;
            }

            // A target item selects the two-argument Use overload.
            if(targetItem != null) {
                yield return item.Use(Actor, targetItem, sys);
            } else {
                yield return item.Use(Actor, sys);
            }

            // The bonus needs food that doesn't disable absorption and an actor with
            // AbsorbMagicItem. An entry counts only if its skill is effective on the actor and its
            // probability is above zero. Example: effective entries with probabilities 0, 5 and 2
            // yield two skills weighted 5 and 2, and the chosen index picks from that filtered
            // list. With no entries left, nothing happens.
            if (item.Type == ItemCategoryType.Foods && !item.HasAbility(AbilityType.DisabledAbsorbMagicItem)) {
                if (Actor.HasAbility(AbilityType.AbsorbMagicItem)) {
                    var skills = new System.Collections.Generic.List<SkillBase>();
                    var skillWeights = new System.Collections.Generic.List<int>();
                    foreach(var entry in Player.SkillEntries) {
                        // Each skill is built with an Item owner that uses the food's master.
                        var skill = SkillFactory.Create(entry.Skill, new SkillOwner(SkillOwnerType.Item, entry.Skill.Id, null, item.Master));
                        if(skill.IsEffective(Actor) && entry.Probability > 0) {
                            skills.Add(skill);
                            skillWeights.Add(entry.Probability);
                        }
                    }
                    if(skills.Count > 0) {
                        var index = GameUtils.ChooseWithProbability(skillWeights.ToArray(), sys.Random);
                        yield return skills[index].Use(Actor, sys);
                    }
                }
            }
        }

        /// <summary>
        /// Foot items record no item id of their own, baggage items record their id, and a target
        /// adds its id. Example: baggage item 12 used on target 30 gives ApplyOwnItemByOwnItem with
        /// 12 and 30.
        /// </summary>
        protected PlayerActRecord CreatePlayerUseItemActRecord(DungeonItem item, DungeonItem targetItem, bool isFootItem) {
            if (targetItem == null) {
                if (isFootItem) {
                    return new PlayerActRecord(PlayerActType.UseFootItem, Player.Dir);
                } else {
                    return new PlayerActRecord(PlayerActType.UseOwnItem, Player.Dir, item.Id);
                }
            } else {
                if (isFootItem) {
                    return new PlayerActRecord(PlayerActType.ApplyOwnItemByFootItem, Player.Dir, targetItem.Id);
                } else {
                    return new PlayerActRecord(PlayerActType.ApplyOwnItemByOwnItem, Player.Dir, item.Id, targetItem.Id);
                }
            }
        }
    }
}
