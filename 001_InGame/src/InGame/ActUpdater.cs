/*
 * Drives turn execution by holding queued Acts in separate groups and advancing them from Update,
 * which is called repeatedly and returns early with Running or a specific result. Each call works
 * through the highest-priority group, the move group, the trap group, the enemy-stay group and
 * then the remaining acts. When everything has finished, it records whether an interruption save
 * is due, discards the acts and asks the Strategy for the next batch. If the Strategy returns
 * nothing and a turn has elapsed, it queues the poison, squall and guardian events, each at most
 * once until Clear resets the event flags. WaitForRunningAct advances only an act that is already
 * running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrateVo.DotRike;

namespace InGame
{
    /// <summary>
    /// Callers add acts through Add or AddRange, poll Update, and call Clear when the whole state
    /// must be reset.
    /// </summary>
    public class ActUpdater
    {
        /// <summary>
        /// プレイヤーの視界を更新すべきか
        /// </summary>
        public bool IsUpdatePlayerVisibility { get; set; }

        /// <summary>
        /// 一時保存するか
        /// </summary>
        public bool ShouldSaveInterruptionData { get; private set; }

        /// <summary>
        /// Actがないか
        /// </summary>
        public bool IsEmpty()
        {
            // The enemy-stay group is not counted here, so pending stay acts alone still report
            // empty.
            return _acts.Count + _moveActs.Count + _trapActs.Count + _highPriorityActs.Count == 0;
        }

        //敵が行動中は、プレイヤーの歩行を止める必要があるかどうか
        //歩行している最中に、敵キャラクターの前後関係を変えてまずいことになるため、
        public bool IsStopPlayerStepping()
        {
            // Only the remaining-acts group is scanned. Enemy acts sitting in the move or trap
            // groups do not stop player stepping.
            for (var i = 0; i < _acts.Count; i++)
            {
                if (_acts[i] is ActEnemyBase)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// スコール状態の変更イベントを判定すべきか
        /// </summary>
        bool ShouldCheckSquallEvent(MainSystem sys)
        {
            //チュートリアル・パズルフロアは実行しない
            if (sys.IsTutorialDungeon || sys.IsPuzzleDungeon)
                return false;
            //最下層は実行しない
            if (sys.IsBottomFloor)
                return false;
            //デュエルモード中は実行しない
            if (sys.IsBossRushDungeon && sys.IsFixedFloor)
                return false;
            return true;
        }

        /// <summary>
        /// 番人イベントの判定を行うべきか
        /// </summary>
        /// <returns></returns>
        bool ShouldCheckGuardianEvent(MainSystem sys)
        {
            //チュートリアル・パズルフロアは実行しない
            if (sys.IsTutorialDungeon || sys.IsPuzzleDungeon)
                return false;

            //ポップアップイベント取得中は、実行しない。
            return !sys.IsSuppressPopupEnemy;
        }

        /// <summary>
        /// Returns true only the first time a flag is set since the last Clear. For example, the
        /// Squall check in Update succeeds once and is refused on every later call until Clear.
        /// </summary>
        private bool AddEventFlag(SystemEventFlags flag)
        {
            if ((_systemEventFlags & flag) == 0)
            {
                _systemEventFlags |= flag;
                return true;
            }
            return false;
        }

        /// <summary>
        /// An act counts only once it has finished and asks for an interruption save.
        /// </summary>
        bool CheckSaveInternal(List<Act> acts)
        {
            for (int i = 0; i < acts.Count; i++)
            {
                // 終了してたらチェック

                if (acts[i].IsFinished && acts[i].ShouldSaveInterruptionData)
                {
                    return true;
                }
            }

            return false;
        }

        void CheckSave()
        {
            // The flag is sticky: once set, only Clear resets it. The high-priority and enemy-stay
            // groups are never checked.
            if (ShouldSaveInterruptionData) return;

            if (CheckSaveInternal(_moveActs) || CheckSaveInternal(_trapActs) || CheckSaveInternal(_acts))
            {
                ShouldSaveInterruptionData = true;
            }

        }

        /// <summary>
        /// Leaves the high-priority acts, the save flag and the event flags untouched. Update uses
        /// this between turns, while Clear also resets those.
        /// </summary>
        private void ClearActs()
        {
            _acts.Clear();
            _moveActs.Clear();
            _trapActs.Clear();
            _enemyStayActs.Clear();
        }

        public void Clear()
        {
            ClearActs();
            _highPriorityActs.Clear();
            ShouldSaveInterruptionData = false;
            _systemEventFlags = SystemEventFlags.None;
        }

        /// <summary>
        /// 移動Actか
        /// </summary>
        bool IsMoveAct(Act act)
        {
            // These three types go to the move group, where all of them are stepped together in
            // the same Update call.
            return act is ActPlayerMove || act is ActEnemyMove || act is ActEnemyDoubleMove;
        }

        public void Add(Act act, ActPriority actPriority = ActPriority.Normal)
        {
            // Priority is checked before type, so a Highest move or trap act lands in the
            // high-priority group. An act matching several type checks takes the first one that
            // matches.
            if (actPriority == ActPriority.Highest) {
                _highPriorityActs.Add(act);
            } else if (IsMoveAct(act)) {
                _moveActs.Add(act);
            } else if (act is ActPlayerTrapBase) {
                _trapActs.Add(act);
            } else if (act is ActEnemyStay) {
                _enemyStayActs.Add(act);
            } else {
                _acts.Add(act);
            }
        }

        /// <summary>
        /// Always adds with Normal priority, so batches from the Strategy never enter the
        /// high-priority group.
        /// </summary>
        public void AddRange(IList<Act> acts)
        {
            for (int i = 0; i < acts.Count; i++)
            {
                Add(acts[i], ActPriority.Normal);
            }
        }

        public ActUpdateResultType Update(Player player, List<Enemy> enemies, IList<FieldItemContentModel> fieldItems,
            Floor floor, Strategy strategy, SquallEventManager squallEventManager, GuardianEventManager guardianEventManager, MainSystem sys)
        {
            // At most one high-priority act is stepped per call. That is the first unfinished one
            // that has started, or whose actor is not useless.
            for (int i = 0; i < _highPriorityActs.Count; i++)
            {
                var act = _highPriorityActs[i];
                if (!act.IsFinished && (act.IsStarted || !act.Actor.IsUseless)) {
                    act.UpdateAct(sys);
                    break;
                }
            }
            // Update blocks while any high-priority act is running, or is still pending with a
            // valid, usable actor. High-priority acts that are finished, invalid or have a useless
            // actor let Update continue.
            if (_highPriorityActs.Any(e => e.IsRunning || !e.IsStarted && !e.IsInvalid() && !e.Actor.IsUseless)) return ActUpdateResultType.Running;

            // プレイヤーが死んでいたら、死亡を報告
            if (player.Hp <= 0) return ActUpdateResultType.PlayerDied;

            // 移動グループ
            bool isAllFinished = true;
            // This is set whenever a usable ActPlayerMove is in the group, even if that act
            // finished on an earlier call.
            bool isJustFinishedPlayerMoveAct = false;
            for (int i = 0; i < _moveActs.Count; i++)
            {
                var act = _moveActs[i];
                // Acts whose actor is useless are skipped and never hold up the group.
                if (act.Actor.IsUseless)
                    continue;

                // Every unfinished move act is stepped in this same call. Update only proceeds
                // once all of them report finished.
                if (!act.IsFinished)
                {
                    act.UpdateAct(sys);
                    isAllFinished &= act.IsFinished;
                }

                if (act is ActPlayerMove)
                    isJustFinishedPlayerMoveAct = true;
            }

            if (!isAllFinished)
                return ActUpdateResultType.Running;

            // プレイヤー移動 と プレイヤー会話 があったら
            if (isJustFinishedPlayerMoveAct)
            {
                if (sys.ExistsPlayHelp)
                    return ActUpdateResultType.JustFinishedPlayerMoveActAndPlayDramaRequested;
            }

            // トラップグループ
            for (int i = 0; i < _trapActs.Count; i++)
            {
                // Only the first unfinished trap act is stepped, and the call always returns right
                // after it. Trap acts therefore run strictly one after another, with one result
                // reported per act.
                var act = _trapActs[i];
                if (!act.IsFinished)
                {
                    act.UpdateAct(sys);

                    if (act.IsFinished && act.IsMoveNextFloorRequested)
                        return ActUpdateResultType.MoveNextFloorRequested;
                    else if (act.IsFinished)
                        return ActUpdateResultType.JustFinishedAct;
                    else
                        return ActUpdateResultType.Running;
                }
            }

            // 敵待機グループは
            // 移動グループに組み込みたいのですが
            // プレイヤーよりも敵の座標が遅く更新されるので
            // プレイヤーの視界に入る前に敵の座標がかわる現象が報告されてくるので
            // しょうがなく単独グループにしました。

            // ・敵出現テレポートの結果が被ることは無い（必ず単独で行われる）
            // ・敵出現テレポートの後に、Target座標移動が行われることは無い (予め nextTurnEnemyLocs に記録)
            // ・敵出現テレポートの後に、enemy.Locが直接上書きされることは無い

            // ゆえに、終わらせ切りというのが正しそうでした。

            if (_enemyStayActs.Count > 0)
            {
                // Each stay act must complete within its single UpdateAct call. The asserts
                // enforce that, and the list is emptied so these acts never run twice.
                for (int i = 0; i < _enemyStayActs.Count; i++)
                {
                    Assert.IsFalse(_enemyStayActs[i].IsStarted); // ActEnemyStayの更新は一回のみのはず
                    _enemyStayActs[i].UpdateAct(sys);
                    Assert.IsTrue(_enemyStayActs[i].IsFinished);
                }
                _enemyStayActs.Clear();
            }

            // 攻撃・待機・矢・スキル：とくに、同時に行うという扱い。
            isAllFinished = true;
            for (int i = 0; i < _acts.Count; i++)
            {
                var act = _acts[i];

                // 始まる前でも、アタッカーが死んでいたら終了を強行する
                if (!act.IsStarted && (act.Actor.IsUseless || act.IsInvalid()))
                {
                    act.Terminate();
                    continue;
                }

                // Actorが死んでる物は一任
                if (act.Actor.IsUseless && !act.IsKeepEvenIfActorDead)
                    continue;

                // 終わってなくて
                if (!act.IsFinished)
                {
                    isAllFinished = false;
                    // Update returns right after stepping the first unfinished act, so later acts
                    // in this group wait for following calls.
                    act.UpdateAct(sys);

                    // 終わったら
                    if (act.IsFinished)
                    {
                        // When the act finishes, the result reported depends on the act type.
                        // Expedition and opening acts have their own results. Other player acts
                        // may request the next floor or an escape, and everything else reports
                        // JustFinishedAct.
                        if (act is ActPlayerExpedition)
                            // 探索のアイテムのときは、大特別報告
                            return ActUpdateResultType.ExpeditionItemGot;
                        else if (act is ActPlayerOpening)
                            return ((ActPlayerOpening)act).ResultType;
                        else if (act is ActPlayerBase)
                        {
                            if (act.IsMoveNextFloorRequested) return ActUpdateResultType.MoveNextFloorRequested;
                            if (act.IsEscape)
                            {
                                // An EscapeType not handled here falls through to JustFinishedAct.
                                switch (act.EscapeType)
                                {
                                    case SkillEscapeDungeonType.All:
                                    return ActUpdateResultType.EscapeDungeonWithAllItemsRequested;

                                    case SkillEscapeDungeonType.Equipment:
                                    return ActUpdateResultType.EscapeDungeonWithOnlyEquipmentsRequested;

                                    case SkillEscapeDungeonType.WeaponAndShield:
                                    return ActUpdateResultType.EscapeDungeonWithOnlyWeaponAndShieldRequested;
                                }
                            }
                        }

                        return ActUpdateResultType.JustFinishedAct;
                    }
                    
                    else
                        return ActUpdateResultType.Running;
                }
            }

            // This is reached with isAllFinished still true only when no group had an unfinished
            // act left.
            if (isAllFinished)
            {
                // 何かのセーブポイントにする
                CheckSave();

                // 改め、次のターンに行うものを定義する
                ClearActs();

                // The previous turn's acts were cleared just above, so the Strategy's output
                // becomes the whole new batch.
                var createdActs = strategy.Decide(enemies, fieldItems, player, player.Loc, floor, sys.Random);

                // 作られたものがあるならば、その挙動を開始する。
                if (createdActs.Count > 0)
                {
                    if (createdActs.Any(e => e is ActEnemyMove))
                    {
                        // This is only ever set to true here. Resetting it is left to callers
                        // through the public setter.
                        IsUpdatePlayerVisibility = true;
                    }
                    AddRange(createdActs);

                    isAllFinished = false;
                }

                // System events are considered only when the Strategy produced no acts and the
                // system reports that a turn has elapsed.
                if (isAllFinished && sys.IsElapseTurn())
                {
                    // The poison flag is consumed even when no one takes damage. Player poison is
                    // queued first, then poison for each enemy that has a damage value.
                    if (AddEventFlag(SystemEventFlags.PersistentPoison))
                    {
                        var poisonDamage = player.CalcPoisonDamage();
                        if (poisonDamage != null)
                        {
                            Add(new ActPlayerPersistentPoison(player, poisonDamage.Value));
                            isAllFinished = false;
                        }

                        for (int i = 0; i < enemies.Count; i++)
                        {
                            var enemyPoisonDamage = enemies[i].CalcPoisonDamage();
                            if (enemyPoisonDamage != null)
                            {
                                Add(new ActEnemyPersistentPoison(enemies[i], enemyPoisonDamage.Value));
                                isAllFinished = false;
                            }
                        }
                    }

                    // AddEventFlag runs before ShouldCheckSquallEvent, so the Squall flag is
                    // consumed even on floors where the check is skipped.
                    if (AddEventFlag(SystemEventFlags.Squall) && ShouldCheckSquallEvent(sys))
                    {
                        var info = squallEventManager.FindActionLimitInfo(sys.FloorTurnCount, sys.FloorNumber);
                        if (info != null)
                        {
                            // A limit that moves to the next floor queues a fall-down act.
                            // Otherwise only its message is shown.
                            if (info.IsMoveNextFloor)
                            {
                                Add(new ActPlayerFallDown(player, info));
                            }
                            else
                            {
                                Add(new ActPlayerSystemMessage(player, info.Message));
                            }
                            isAllFinished = false;
                        }
                    }

                    // As with squall, the Guardian flag is set before the floor check runs.
                    if (AddEventFlag(SystemEventFlags.Guardian) && ShouldCheckGuardianEvent(sys))
                    {
                        var evt = guardianEventManager.Update(sys.FloorTurnCount);
                        // Events without a message add no act and leave isAllFinished unchanged.
                        if (evt != null && evt.Message != null)
                        {
                            Add(new ActPlayerSystemMessage(player, evt.Message));
                            isAllFinished = false;
                        }
                    }
                }
            }

            // Any act queued in this call keeps the updater Running, so the new acts start on the
            // next call.
            if (!isAllFinished)
                return ActUpdateResultType.Running;

            return ActUpdateResultType.Finished;
        }

        /// <summary>
        /// 実行中の行動があれば更新する
        /// </summary>
        public bool WaitForRunningAct(MainSystem sys)
        {
            // 優先的な実行のあるActの更新処理
            for (int i = 0; i < _highPriorityActs.Count; i++)
            {
                // The groups are scanned in Update's order, and only the first running act is
                // stepped. Enemy-stay acts are not scanned, and no new act is started here.
                if (_highPriorityActs[i].IsRunning)
                {
                    _highPriorityActs[i].UpdateAct(sys);
                    return true;
                }
            }

            for (int i = 0; i < _moveActs.Count; i++)
            {
                if (_moveActs[i].IsRunning)
                {
                    _moveActs[i].UpdateAct(sys);
                    return true;
                }
            }

            for (int i = 0; i < _trapActs.Count; i++)
            {
                if (_trapActs[i].IsRunning)
                {
                    _trapActs[i].UpdateAct(sys);
                    return true;
                }
            }

            for (int i = 0; i < _acts.Count; i++)
            {
                if (_acts[i].IsRunning)
                {
                    _acts[i].UpdateAct(sys);
                    return true;
                }
            }

            return false;
        }

        // 移動グループ、トラップグループ、その他グループ

        /// <summary>
        /// 移動グループ
        /// </summary>
        List<Act> _moveActs = new List<Act>();

        /// <summary>
        /// トラップグループ 
        /// </summary>
        List<Act> _trapActs = new List<Act>();

        /// <summary>
        /// 待機グループ（敵の出現アクションのみのグループ）
        /// </summary>
        List<Act> _enemyStayActs = new List<Act>();

        /// <summary>
        /// その他グループ
        /// </summary>
        List<Act> _acts = new List<Act>();

        /// <summary>
        /// 優先的な実行のあるAct
        /// </summary>
        List<Act> _highPriorityActs = new List<Act>();
        
        /// <summary>
        /// Records which per-turn events have already been queued. ClearActs leaves it alone, and
        /// only Clear resets it to None.
        /// </summary>
        private SystemEventFlags _systemEventFlags;
    }
}
