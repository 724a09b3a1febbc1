/*
 * Plays help content looked up by id in the help master. A help entry can have an optional drama,
 * played through the drama manager, and an optional tips dialog, shown through the dialog group.
 * Each part is marked read after it finishes. Normally a part plays only when the master repeats
 * or the part is unread, while forced play skips those checks. ExistsHelp applies similar checks
 * without playing anything. PlaySuppressibleTipsAsync shows only the tips and records them as read
 * only on a true result.
 */
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using BrateVo.DotRike.Game.Children;
using TaskNavigation.Navigatables.Dialogs;
using GeneratedCommon.Tasks;
using BrateVo.DotRike.Pages.Dungeon;
using WelneLio;

namespace BrateVo.DotRike
{
    /// <summary>
    /// ヘルプ機能用クラス
    /// </summary>
    public class HelpManager
    {
        private readonly DramaManager _dramaManager;
        private readonly DialogGroup _dialogGroup;
        /// <summary>
        /// Invoked on every lookup, so each call uses whatever repository the getter returns at
        /// that moment.
        /// </summary>
        private readonly Func<MasterRepository> _getMaster;
        private readonly ReadDramaModel _readDramaModel;
        private readonly ReadTipsModel _readTipsModel;

        /// <param name="dramaManager">ドラマ再生クラス</param>
        /// <param name="dialogGroup">ヘルプ再生用のヒントダイアログ</param>
        /// <param name="getMaster">マスタ取得用.</param>
        /// <param name="readDramaModel">ドラマの既読管理</param>
        /// <param name="readTipsModel">ヒントの既読管理</param>
        public HelpManager(DramaManager dramaManager, DialogGroup dialogGroup, Func<MasterRepository> getMaster, ReadDramaModel readDramaModel, ReadTipsModel readTipsModel)
        {
            _dramaManager = dramaManager;
            _dialogGroup = dialogGroup;
            _getMaster = getMaster;
            _readDramaModel = readDramaModel;
            _readTipsModel = readTipsModel;
        }

        /// <summary>
        /// ヘルプ再生iterator
        /// </summary>
        private IEnumerator PlayHelpIterator(int helpId, int? characterMasterId, bool isForced)
        {
            var master = _getMaster().GetHelp(helpId);
            // An unknown help id completes the task without playing anything.
            if (master == null)
            {
                yield break;
            }

            var drama = master.DramaMasterId;
            if (drama != null)
            {
                // Drama read state is tracked per character, and a null character id is recorded
                // and checked as 0.
                if (isForced || master.IsRepeat || _readDramaModel.IsUnread(DramaCategory.Help, drama.Value, characterMasterId ?? 0))
                {
                    // The drama runs to the end before it is marked read and before any tips
                    // appear. CancellationToken.None means it cannot be cancelled from here.
                    yield return _dramaManager.Play(DramaCategory.Help, drama.Value, characterMasterId, CancellationToken.None);
                    _readDramaModel.SetDramaAsRead(DramaCategory.Help, drama.Value, characterMasterId ?? 0);
                }
            }

            var tips = master.TipsMaster;
            if (tips != null)
            {
                if (isForced || master.IsRepeat || _readTipsModel.IsUnread(TipsCategory.DefaultHint, tips.Id))
                {
                    // The tips are marked read only after the dialog task finishes.
                    yield return _dialogGroup.ShowAsync(new DungeonTipsDialogModel(tips));
                    _readTipsModel.SetTipsAsRead(TipsCategory.DefaultHint, tips.Id);
                }
            }
        }

        public Task PlayHelpAsync(int helpId, int? characterMasterId = null)
            => TaskHelper.StartCoroutine(this.PlayHelpIterator(helpId, characterMasterId, false));

        public Task ForcePlayHelpAsync(int helpId, int? characterMasterId = null)
            => TaskHelper.StartCoroutine(this.PlayHelpIterator(helpId, characterMasterId, true));

        /// <summary>
        /// ヒントのみを再生する
        /// </summary>
        /// <returns>キャンセル</returns>
        public Task<bool> PlaySuppressibleTipsAsync(int helpId, bool isCancellable)
        {
            var master = _getMaster().GetHelp(helpId);
            if (master == null)
            {
                return Task.FromResult(true);
            }

            var tips = master.TipsMaster;
            if (tips != null && _readTipsModel.IsUnread(TipsCategory.DefaultHint, tips.Id))
            {
                return _dialogGroup.ShowAsync<bool?>(new DungeonTipsDialogModel(tips, true, isCancellable))
                    .OnSuccess(r =>
                    {
                        if (r != null && r.Value)
                        {
                            _readTipsModel.SetTipsAsRead(TipsCategory.DefaultHint, tips.Id);
                        }

                        return r != null;
                    });
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// ヘルプのIDが存在するかを判断するメソッド
        /// </summary>
        public bool ExistsHelp(int helpId)
        {
            // Returns true as soon as the drama or the tips would qualify under the
            // repeat-or-unread rule; the drama check here uses IsUnread without a character id.
            var master = _getMaster().GetHelp(helpId);
            if (master == null)
            {
                return false;
            }

            var drama = master.DramaMasterId;
            if (drama != null)
            {
                if (master.IsRepeat || _readDramaModel.IsUnread(DramaCategory.Help, drama.Value))
                {
                    return true;
                }
            }

            var tips = master.TipsMaster;
            if (tips != null)
            {
                if (master.IsRepeat || _readTipsModel.IsUnread(TipsCategory.DefaultHint, tips.Id))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
