/*
 * Formats dungeon event messages and posts each one both to the dungeon message view for display
 * and to a bounded history queue. Each event method fills a TermDefinition format string and wraps
 * numbers, item names, trap names and status names in rich-text color through the static Message*
 * helpers. The text then goes to Message, which splits it into lines. The history limit is read
 * from the dungeon setting master at construction, and HasNextMessage simply asks the view.
 */
using System;
using System.Collections.Generic;
using BrateVo.DotRike;
using BrateVo.DotRike.Pages.Dungeon;

namespace InGame
{
    public class MessageManager
    {
        /// <summary>
        /// Maximum number of entries kept in _messages, read once in the constructor.
        /// </summary>
        int _messageHistoryCount;

        /// <summary>
        /// History of posted messages, oldest first, each stored as its split lines.
        /// </summary>
        Queue<string[]> _messages = new Queue<string[]>();

        DungeonMessageView _view;

        public Queue<string[]> Messages
        {
            get { return _messages; }
        }

        public bool HasNextMessage
        {
            get { return _view.HasNextMessage; }
        }

        public MessageManager(MainSystem sys, DungeonMessageView view)
        {
            _view = view;
            _messageHistoryCount = sys.DungeonSettingMaster.MessageHistoryCount;
        }

        public void Message(string message)
        {
            // The text is split once, so the view and the history receive the same line array.
            var lines = message.SplitLines();
            _view.Enqueue(lines);

            //キューには履歴件数以内にとどめておく
            while (_messages.Count > 0 && _messages.Count >= _messageHistoryCount)
            {
                // The Count > 0 guard ends the loop once the queue is empty. With a limit of zero
                // or one, only the latest message is kept. With a limit of 3 and three stored, one
                // is dropped so that three remain after the enqueue.
                _messages.Dequeue();
            }

            _messages.Enqueue(lines);
        }

        public static string MessageItemName(DungeonItem item)
        {
            return item.DisplayNameWithColor;
        }

        public static string MessageDamage(int value)
        {
            return value.ToString().ToRichText(ColorConstants.DamageColor);
        }

        /// <summary>
        /// Attack color is used for damage dealt by the player and for damage dealt to enemies.
        /// Damage color (MessageDamage) is used for damage the player takes.
        /// </summary>
        static string MessageAttack(int value)
        {
            return value.ToString().ToRichText(ColorConstants.AttackColor);
        }

        public static string MessageHeal(int value)
        {
            return value.ToString().ToRichText(ColorConstants.HealColor);
        }

        static string MessageExp(int value)
        {
            return value.ToString().ToRichText(ColorConstants.ExpColor);
        }

        public static string MessageTrap(FieldTrap trap)
        {
            return trap.Name.ToRichText(ColorConstants.TrapColor);
        }

        public static string MessageStatus(StatusType status)
        {
            return status.GetDisplayName().ToRichText(ColorConstants.StatusColor);
        }

        public static string MessagePositive(int value)
        {
            return value.ToString().ToRichText(ColorConstants.PositiveColor);
        }

        public static string MessageSystem(string message)
        {
            return message.ToRichText(ColorConstants.SystemMessageColor);
        }

        public void UseItem(DungeonItem item)
        {
            var msg = string.Empty;
            // Potion shares the default branch, so any category not listed here uses the potion
            // format. Gold and Mona both use the gold format.
            switch (item.Type)
            {
                case ItemCategoryType.Food:
                    msg = TermDefinition.DungeonPage.UseFoodFormat;
                    break;
                case ItemCategoryType.Potion:
                default:
                    msg = TermDefinition.DungeonPage.UsePotionFormat;
                    break;
                case ItemCategoryType.Magic:
                    msg = TermDefinition.DungeonPage.UseMagicFormat;
                    break;
                case ItemCategoryType.Wand:
                    msg = TermDefinition.DungeonPage.UseWandFormat;
                    break;
                case ItemCategoryType.Gold:
                    msg = TermDefinition.DungeonPage.UseGoldFormat;
                    break;
                case ItemCategoryType.Mona:
                    msg = TermDefinition.DungeonPage.UseGoldFormat;
                    break;
            }

            Message(string.Format(msg, MessageItemName(item)));
        }

        public void ThrowItem(DungeonItem item)
        {
            Message(string.Format(TermDefinition.DungeonPage.PlayerThrowItemFormat, MessageItemName(item)));
        }

        public void PickUpItem(DungeonItem item)
        {
            if (item.IsGold)
            {
                // Gold pickups show the item's Value as a number instead of its colored name.
                Message(string.Format(TermDefinition.DungeonPage.PickUpGoldFormat, item.Value));
            }
            else
            {
                Message(string.Format(TermDefinition.DungeonPage.PickUpItemFormat, MessageItemName(item)));
            }
        }

        public void EquipItem(DungeonItem item, EquipResult equipResult)
        {
            // Equip results other than the four listed post no message.
            switch (equipResult)
            {
                case EquipResult.Equipped:
                    Message(string.Format(TermDefinition.DungeonPage.EquipFormat, MessageItemName(item)));
                    break;
                case EquipResult.Removed:
                    Message(string.Format(TermDefinition.DungeonPage.UnequipFormat, MessageItemName(item)));
                    break;
                case EquipResult.EquippedCursed:
                    Message(string.Format(TermDefinition.DungeonPage.EquipCursedFormat, MessageItemName(item)));
                    break;
                case EquipResult.CannotRemoveForCursed:
                    // An item that cannot be removed because it is cursed gets the general
                    // cursed-equipment message, which does not name the item.
                    CursedEquipmentItemAction();
                    break;
            }
        }

        public void IdentifyItem(string alias, DungeonItem item)
        {
            Message(string.Format(TermDefinition.DungeonPage.IdentifyMessageFormat, alias,
                MessageItemName(item)));
        }

        /// <summary>
        /// This overload takes a name string that has already been resolved, so no item color is
        /// applied to it.
        /// </summary>
        public void IdentifyItem(string alias, string oldTrueName)
        {
            Message(string.Format(TermDefinition.DungeonPage.IdentifyMessageFormat, alias, oldTrueName));
        }

        public void EatFood(int satiety)
        {
            // Only a satiety of exactly 100 gets the filled message; any other value gets
            // SatietyUp.
            if (satiety == 100)
            {
                Message(TermDefinition.DungeonPage.SatietyFilled);
            }
            else
            {
                Message(TermDefinition.DungeonPage.SatietyUp);
            }
        }

        public void DieEnemy(CharacterBase enemy, int exp)
        {
            // Enemies that yield no experience use a format that has no exp argument.
            if (exp > 0)
            {
                Message(string.Format(TermDefinition.DungeonPage.DefeatMonsterMessageFormat, enemy.Name,
                    MessageExp(exp)));
            }
            else
            {
                Message(string.Format(TermDefinition.DungeonPage.DefeatMonsterNoExpMessageFormat, enemy.Name));
            }
        }

        /// <summary>
        /// Picks the format by attacker and target type. Player attacks and enemy-on-enemy attacks
        /// use the deal-damage format with attack color. Enemy attacks on the player use the
        /// take-damage format with damage color, or the no-damage format when the player has the
        /// NoDamage status. Any other combination reaches Assert.Fail.
        /// </summary>
        public void Damage(CharacterBase from, CharacterBase to, int damage, bool isCritical = false)
        {
            if (isCritical)
            {
                // The critical branch is checked before the attacker-type branches, so a critical
                // hit is always asserted to come from the player and never reaches the enemy
                // formats.
                Assert.IsTrue(from is Player);
                Message(string.Format(TermDefinition.DungeonPage.DealCriticalDamegeToMessageFormat, from.Name, to.Name,
                    MessageAttack(damage)));
            }
            else if (from is Player)
            {
                Message(string.Format(TermDefinition.DungeonPage.DealDamegeToMessageFormat, from.Name, to.Name,
                    MessageAttack(damage)));
            }
            else if (from is Enemy)
            {
                if (to is Player)
                {
                    if (to.IsStatus(StatusType.NoDamage))
                    {
                        Message(string.Format(TermDefinition.DungeonPage.NoDamageFromMessageFormat, to.Name));
                    }
                    else
                    {
                        Message(string.Format(TermDefinition.DungeonPage.TakeDamegeFromMessageFormat, from.Name,
                            MessageDamage(damage)));
                    }
                }
                else if (to is Enemy)
                {
                    Message(string.Format(TermDefinition.DungeonPage.DealDamegeToMessageFormat, from.Name, to.Name,
                        MessageAttack(damage)));
                }
                else
                {
                    Assert.Fail();
                }
            }
            else
            {
                Assert.Fail();
            }
        }

        /// <summary>
        /// Damage without an attacker. Only a player with the NoDamage status gets the no-damage
        /// message; every other target shows the damage number in damage color.
        /// </summary>
        public void Damage(CharacterBase target, int damage)
        {
            if (target is Player && target.IsStatus(StatusType.NoDamage))
            {
                Message(string.Format(TermDefinition.DungeonPage.NoDamageFromMessageFormat, target.Name));
            }
            else
            {
                Message(string.Format(TermDefinition.DungeonPage.TakeDamegeMessageFormat, target.Name,
                    MessageDamage(damage)));
            }
        }

        public void PersistentPoison(CharacterBase target, int damage)
        {
            // The color depends on who is hit: attack color when an enemy is poisoned and damage
            // color otherwise, the same split as the three-argument Damage.
            var damageString = target is Enemy ? MessageAttack(damage) : MessageDamage(damage);

            // Only the player gets the NoDamage check and a player-specific poison format.
            if (target is Player)
            {
                if (target.IsStatus(StatusType.NoDamage))
                {
                    Message(string.Format(TermDefinition.DungeonPage.NoPoisonDamageFromMessageFormat, target.Name));
                }
                else
                {
                    Message(string.Format(TermDefinition.DungeonPage.PersistentPoisonMessageFormatForPlayer, target.Name,
                        damageString));
                }
            }
            else
            {
                Message(string.Format(TermDefinition.DungeonPage.PersistentPoisonMessageFormat, target.Name,
                    damageString));
            }
        }

        public void RecoverStatus(StatusType statusType)
        {
            Message(string.Format(TermDefinition.DungeonPage.RecoverStatusMessageFormat, MessageStatus(statusType)));
        }

        public void SwapHp(CharacterBase from, CharacterBase to)
        {
            var fromName = from.Name;
            var toName = to.Name;
            Message(string.Format(TermDefinition.DungeonPage.SwapHpMessageFormat, fromName, toName));
        }

        public void Cure(CharacterBase target, int value)
        {
            var targetName = target.Name;
            var valueString = MessageHeal(value);

            Message(string.Format(TermDefinition.DungeonPage.SkillHpUpFormat, targetName, valueString));
        }

        public void HalveHp(CharacterBase target)
        {
            var targetName = target.Name;
            Message(string.Format(TermDefinition.DungeonPage.HalveHpMessageFormat, targetName));
        }

        public void Miss(CharacterBase target)
        {
            var targetName = target.Name;
            Message(string.Format(TermDefinition.DungeonPage.MissAttackFormat, targetName));
        }

        public void Steal(CharacterBase target, DungeonItem item)
        {
            Message(string.Format(TermDefinition.DungeonPage.SkillStealItemFormat, target.Name,
                MessageItemName(item)));
        }

        /// <summary>
        /// EquipItem also calls this for the CannotRemoveForCursed result.
        /// </summary>
        public void CursedEquipmentItemAction()
        {
            Message(TermDefinition.DungeonPage.CanNotRemoveEquipmentBecauseCursed);
        }

        /// <summary>
        /// The item name is taken as plain text, so unlike other item messages it gets no rich-text
        /// color.
        /// </summary>
        public void RemoveCurse(string itemName)
        {
            Message(string.Format(TermDefinition.DungeonPage.RemoveCurseMessageFormat, itemName));
        }
    }
}
