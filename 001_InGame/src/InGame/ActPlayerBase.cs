/*
 * Shared base for player acts. StartRun wraps each act's Run: it notes the level, runs Run and
 * RunAdditional, and if the level rose it waits, shows the level-up message and sound, and plays
 * the level-up action and a help entry. It then checks for captured enemies and marks the run
 * finished. OnFinished tells MainSystem the player act ended, and two helpers pick up field items
 * and reveal unidentified items.
 */
using System.Collections;
using System.Collections.Generic;

using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// プレイヤーのActのベース
    /// </summary>
    public abstract class ActPlayerBase : Act
    {
        protected Player Player { get; private set; }

        public override bool ShouldSaveInterruptionData { get { return true; } }

        protected ActPlayerBase(Player player) : base(player)
        {
            Assert.IsNotNull(player);
            Player = player;
        }

        protected override IEnumerator StartRun(MainSystem sys)
        {
            // Comparing the level before and after means any gain during Run or RunAdditional,
            // whether one level or several, triggers a single level-up sequence that shows the new
            // level.
            int oldLevel = Player.LevelValue;
            yield return Run(sys);
            yield return RunAdditional(sys);

            int level = Player.LevelValue;
            if (oldLevel < level)
            {
                // 進行中のバフ演出が終わるまで少し待つ
                yield return new WaitForSeconds(0.5f);

                sys.Message(string.Format(TermDefinition.DungeonPage.LevelUpMessageFormat, Player.Name, level));
                sys.Play(SoundEffects.PlayerLevelUp);

                yield return Player.ActionLevelUp(); // Level up
                yield return sys.PlayHelpIf(5018, null);
            }
            yield return sys.OnCaptureEnemyIfExists(false);
            // _runFinished is set only after every step above, including the capture check.
            _runFinished = true;
        }

        public override void OnFinished(MainSystem sys)
        {
            base.OnFinished(sys);
            // The base finish handling runs before MainSystem is told that the player act ended.
            sys.OnPlayerActFinished();
        }

        /// <summary>
        /// フィールド上のアイテムを取得する
        /// </summary>
        protected void TakeFieldItem(FieldItemContentModel fieldItem, MainSystem sys)
        {
            var item = fieldItem.Item;
            bool ok = sys.AddPlayerItem(item);
            // The field item is removed only when it was added to the bag; otherwise it stays on
            // the floor and a bag-full message names it.
            if (ok)
            {
                sys.Msg.PickUpItem(item);

                sys.Play(item.IsGold ? SoundEffects.PlayerPickUpGold : SoundEffects.PlayerPickUpItem);
                sys.RemoveFieldItem(fieldItem);
            }
            else
            {
                sys.Message(string.Format(TermDefinition.DungeonPage.BaggageIsFull, MessageManager.MessageItemName(item)));
            }
        }

        /// <summary>
        /// 未識別アイテムを獲得したとき、場合によっては直接判明、間接判明する
        /// 魔除けの腕輪など所持してるだけで識別されるべきものに対しては、識別メッセージを表示しない。
        /// </summary>
        protected bool RevealUnidentifiedItem(DungeonItem item, ItemIdentificationState itemIdentificationState, string itemOldTrueName, MainSystem sys)
        {
            Assert.IsTrue(item.IsUnidentified);

            // The accessory check and the display name are read before identification changes the
            // item, so the message shows the name the item had before.
            var isAlertyKnownAccessory = item.IsAccessory && item.IdentificationState == ItemIdentificationState.IndiectlyKnown;
            var itemDisplayNameWithColor = item.DisplayNameWithColor;

            if (itemIdentificationState == ItemIdentificationState.DirectlyTaken)
            {
                Player.IdentifyItemDirectly(item);
            }
            else if (itemIdentificationState == ItemIdentificationState.IndiectlyKnown)
            {
                Player.IdentifyItemIndirectly(item);
            }

            // Returns true only when a message was shown; an accessory that was already indirectly
            // known is identified silently and returns false.
            if (isAlertyKnownAccessory == false)
            {
                // With a null old true name the message describes the item itself; otherwise it
                // uses the given old name.
                if (itemOldTrueName == null)
                {
                    sys.Msg.IdentifyItem(itemDisplayNameWithColor, item);
                }
                else
                {
                    sys.Msg.IdentifyItem(itemDisplayNameWithColor, itemOldTrueName);
                }

                return true;
            }

            return false;
        }
    }
}
