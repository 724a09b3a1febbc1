/*
 * Shows a tutorial tips dialog for a field tip and waits for it to close. It then removes the tip
 * from the field and sets the walking duration to the Walking mode. It is excluded from
 * interruption save data and not recorded.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Pages.Dungeon;
using TaskNavigation.Navigatables;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// チュートリアルチップス表示行動.
    ///
    /// プレイヤーの行動.
    /// </summary>
    public class ActPlayerShowTips : ActPlayerBase
    {
        private FieldTips _fieldTips;

        /// <summary>
        /// Always false, so interruption data is not saved for this act.
        /// </summary>
        public override bool ShouldSaveInterruptionData
        {
            get { return false; }
        }
        
        public ActPlayerShowTips(Player player, FieldTips fieldTips) : base(player)
        {
            _fieldTips = fieldTips;
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            if (_fieldTips.TipsMaster.Id == 4003) // 攻撃ボタン コマンド表示チュートリアル
            {
                // Starts before the dialog, so the navigation is already active while the tip
                // shows.
                sys.KeyPad.StartNavigationAttackButton();
            }
            
            var dialog = new DungeonTipsDialogModel(_fieldTips.TipsMaster);
            yield return sys.GetDialogGroup().ShowAsync(dialog);
            // The tip is removed only after the dialog task completes.
            sys.RemoveFieldTips(_fieldTips);            

            // チップス表示後は歩行モード
            Config.WalkingDuration = Config.GetWalkingDuration(WalkingMode.Walking);
        }

        public override PlayerActRecord ToPlayerActRecord()
        {
            return PlayerActRecord.Discard;
        }
    }
}
