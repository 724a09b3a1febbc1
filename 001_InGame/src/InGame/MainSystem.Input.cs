using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrateVo.DotRike;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// The player's turn: what the player chooses, from the keys, the dungeon page's key pad and the dialogs,
    /// or from the recording while replaying, and the act it becomes.
    /// </summary>
    public partial class MainSystem
    {
        /// <summary>Choices made on the key pad or in a dialog, waiting for the player's turn.</summary>
        readonly Queue<PlayerActRecord> _requestedActs = new Queue<PlayerActRecord>();

        /// <summary>Whether the player has been turned toward a neighbouring enemy in this wait for input.</summary>
        bool _isFacingChecked;

        /// <summary>A throw, recorded once it is over: whether a thrown feed hit is known only then.</summary>
        Act _actRecordedWhenFinished;

        /// <summary>The way a dash goes while it goes on (null when none), and the navigator that steers an auto dash.</summary>
        Dir? _dashDir;
        AIDashNavigator _dashNavigator;

        static readonly Dictionary<KeyCode, Dir> DirectionKeys = new Dictionary<KeyCode, Dir>
        {
            { KeyCode.UpArrow, Dir.North },
            { KeyCode.RightArrow, Dir.East },
            { KeyCode.DownArrow, Dir.South },
            { KeyCode.LeftArrow, Dir.West },
            { KeyCode.Keypad8, Dir.North },
            { KeyCode.Keypad9, Dir.NorthEast },
            { KeyCode.Keypad6, Dir.East },
            { KeyCode.Keypad3, Dir.SouthEast },
            { KeyCode.Keypad2, Dir.South },
            { KeyCode.Keypad1, Dir.SouthWest },
            { KeyCode.Keypad4, Dir.West },
            { KeyCode.Keypad7, Dir.NorthWest },
            { KeyCode.Home, Dir.NorthWest },
            { KeyCode.PageUp, Dir.NorthEast },
            { KeyCode.PageDown, Dir.SouthEast },
            { KeyCode.End, Dir.SouthWest },
        };

        /// <summary>
        /// Asks for the player's next act: the recording's next one while replaying, an automatic one while the
        /// player cannot act, else what the player chooses this frame (nothing when nothing was chosen).
        /// </summary>
        IEnumerator ChoosePlayerActIterator(Action<Act, PlayerActRecord> setAct)
        {
            if (Player.IsStatusSleepFamily() || Player.IsStatus(StatusType.Paralyze))
            {
                var sleeping = new ActPlayerSleeping(Player);
                setAct(sleeping, sleeping.ToPlayerActRecord());
                yield break;
            }

            if (IsReplaying)
            {
                if (!_replayRecords.HasNext())
                {
                    _runEnd = RunEnd.QuitToTitle;
                    yield break;
                }
                var record = _replayRecords.Next();
                if (record.ItemSorted)
                {
                    Player.SortItems();
                }
                // A choice that came to nothing takes the next one, as it did when recorded.
                var replayed = CreateAct(record);
                if (replayed != null)
                {
                    setAct(replayed, record);
                }
                yield break;
            }

            if (!_isFacingChecked)
            {
                _isFacingChecked = true;
                Player.UpdateDir(_adjacentEnemyChecker.Update(Player, _enemies, _floor));
                Player.PlayWalk();
            }

            ReadKeys();
            if (_keyPad != null)
            {
                foreach (var command in _keyPad.TakeCommands())
                {
                    yield return OnKeyPadCommand(command);
                }
            }

            var dashDir = _dashDir.HasValue && _requestedActs.Count == 0 ? NextDashDir() : null;
            if (dashDir.HasValue)
            {
                RequestMove(dashDir.Value);
            }

            while (_requestedActs.Count > 0)
            {
                var request = _requestedActs.Dequeue();
                var act = CreateAct(request);
                if (act != null)
                {
                    setAct(act, request);
                    yield break;
                }
            }
        }

        /// <summary>
        /// The engine's keys and the game pad (when it is on): arrows, the number pad and the pad's stick walk, Z,
        /// Space or the pad's attack button attacks, C or its step button steps in place, X or its item button opens
        /// the items, Escape or its menu button the menu, its shoot button shoots. With Shift (or the pad's turn
        /// button) held a direction only turns the player; with Control (or the pad's dash button) held it dashes,
        /// unless the dungeon settings turn dash off.
        /// </summary>
        void ReadKeys()
        {
            var isPad = GamePadController.IsConnected;
            var isTurnOnly = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) || isPad && GamePadController.ButtonPressed(GamePadController.ButtonType.InGameTurn);
            var isDash = !OptionModel.IsDashModeDisabled && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)
                || isPad && GamePadController.ButtonPressed(GamePadController.ButtonType.InGameDash));
            var dirs = DirectionKeys.Where(pair => Input.GetKeyDown(pair.Key)).Select(pair => pair.Value).ToList();
            // The stick, when no key gave a direction (the stand-in pad's stick is keys too).
            if (dirs.Count == 0 && isPad && GamePadController.TryGetAxis(null, out var stickDir))
            {
                dirs.Add(stickDir);
            }
            foreach (var dir in dirs)
            {
                if (isTurnOnly)
                {
                    Player.UpdateDir(dir);
                    Player.PlayWalk();
                }
                else if (isDash)
                {
                    StartDash(dir);
                }
                else
                {
                    RequestMove(dir);
                }
            }
            if (Input.GetKeyDown(KeyCode.Z) || Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Keypad5)
                || isPad && GamePadController.ButtonPressed(GamePadController.ButtonType.InGameAttack))
            {
                RequestAttack();
            }
            if (Input.GetKeyDown(KeyCode.C) || isPad && GamePadController.ButtonPressed(GamePadController.ButtonType.InGameStep))
            {
                RequestAct(new PlayerActRecord(PlayerActType.Stepping, Player.Dir));
            }
            if (Input.GetKeyDown(KeyCode.X) || isPad && GamePadController.ButtonPressed(GamePadController.ButtonType.InGameItem))
            {
                _keyPad?.Press(KeyPad.Command.Item);
            }
            if (Input.GetKeyDown(KeyCode.Escape) || isPad && GamePadController.ButtonPressed(GamePadController.ButtonType.InGameMenu))
            {
                _keyPad?.Press(KeyPad.Command.Menu);
            }
            if (isPad && GamePadController.ButtonPressed(GamePadController.ButtonType.InGameShoot))
            {
                _keyPad?.Press(KeyPad.Command.Shoot);
            }
        }

        IEnumerator OnKeyPadCommand(KeyPad.Command command)
        {
            switch (command)
            {
                case KeyPad.Command.North: RequestMove(Dir.North); break;
                case KeyPad.Command.NorthEast: RequestMove(Dir.NorthEast); break;
                case KeyPad.Command.East: RequestMove(Dir.East); break;
                case KeyPad.Command.SouthEast: RequestMove(Dir.SouthEast); break;
                case KeyPad.Command.South: RequestMove(Dir.South); break;
                case KeyPad.Command.SouthWest: RequestMove(Dir.SouthWest); break;
                case KeyPad.Command.West: RequestMove(Dir.West); break;
                case KeyPad.Command.NorthWest: RequestMove(Dir.NorthWest); break;
                case KeyPad.Command.Attack: RequestAttack(); break;
                case KeyPad.Command.Step: RequestAct(new PlayerActRecord(PlayerActType.Stepping, Player.Dir)); break;
                case KeyPad.Command.Item:
                    yield return ItemMenuIterator();
                    break;
                case KeyPad.Command.Menu:
                    yield return MenuIterator();
                    break;
                case KeyPad.Command.Shoot: RequestAct(new PlayerActRecord(PlayerActType.ShootArrow, Player.Dir, Player.EquippedArrow?.Id ?? 0)); break;
            }
        }

        void RequestMove(Dir dir)
        {
            RequestAct(new PlayerActRecord(PlayerActType.Move, dir));
        }

        /// <summary>
        /// A dash that way: AIDashNavigator steers it from a room when auto dash is the default, else it goes
        /// straight. Its first step is taken as a walk would be when the dash cannot start.
        /// </summary>
        void StartDash(Dir dir)
        {
            _dashDir = dir;
            _dashNavigator = OptionModel.DefaultIsAutoDash && _floor.FindRoom(Player.Loc) != null
                ? new AIDashNavigator(_pathFinder, Player, () => _floor, _fieldItems, _fieldTraps, _enemies)
                : null;
            RequestMove(NextDashDir() ?? dir);
        }

        /// <summary>
        /// The dash's next step: where the navigator steers, else straight on. Null, which ends the dash, when an
        /// enemy is in sight, when the navigator finds no way, or before a step that would not be a plain walk;
        /// the navigator's last step ends it after that step.
        /// </summary>
        Dir? NextDashDir()
        {
            var navigated = _dashNavigator?.Navigate(_dashDir);
            var dir = _dashNavigator == null ? _dashDir : navigated?.Dir;
            var isStopped = dir == null || _enemies.Any(e => e.Visible) || !_floor.CanAdvance(Player.Loc, dir.Value, false)
                || !CanPlaceCharacter(Player.Loc.Forward(dir.Value), true);
            if (isStopped || navigated?.IsArrival == true)
            {
                _dashDir = null;
            }
            return isStopped ? null : dir;
        }

        void RequestAttack()
        {
            RequestAct(new PlayerActRecord(PlayerActType.Attack, Player.Dir));
        }

        /// <summary>
        /// Queues a choice for the player's next act.
        /// </summary>
        void RequestAct(PlayerActRecord record)
        {
            _requestedActs.Enqueue(record);
        }

        void AddPlayerAct(Act act)
        {
            AddPlayerAct(act, act.ToPlayerActRecord());
        }

        /// <summary>
        /// Adds the player's act of this turn and records the choice it came from, which the replay turns into
        /// the same act again. A step also lets the enemies choose theirs now, so that everyone walks at once,
        /// and fires a trap on the new cell after the walk.
        /// </summary>
        void AddPlayerAct(Act act, PlayerActRecord record)
        {
            _isFacingChecked = false;
            if (act is ActPlayerThrowItemBase)
            {
                _actRecordedWhenFinished = act;
            }
            else
            {
                RecordPlayerAct(record);
            }

            _actUpdater.Add(act);

            if (act is ActPlayerMove move)
            {
                var trap = FindFieldTrap(move.NextLoc);
                if (trap != null)
                {
                    _actUpdater.Add(CreateTrapAct(trap, false));
                }
                var enemyActs = _strategy.Decide(_enemies, _fieldItems, Player, move.NextLoc, _floor, Random);
                _actUpdater.AddRange(enemyActs.ToArray());
            }
        }

        void RecordPlayerAct(PlayerActRecord record)
        {
            if (_replayManager.IsRecording && record.Type != PlayerActType.Discard)
            {
                if (_replayManager.ItemSorted)
                {
                    record.SetItemSorted(true);
                }
                _replayManager.AddPlayerActRecord(record);
            }
        }

        /// <summary>
        /// A trap the player steps on fires by its probability; a levitating player or one whose ability
        /// disables traps only finds it.
        /// </summary>
        Act CreateTrapAct(FieldTrap trap, bool fromFootCommand)
        {
            var isDisabled = Player.IsStatus(StatusType.LevitationSr) || Player.HasAbility(AbilityType.DisableTrap);
            if (!fromFootCommand && (isDisabled || !IsFire(trap.Trap.FireProbability)))
            {
                return new ActPlayerMissFireTrap(Player, trap);
            }
            return new ActPlayerFireTrap(Player, trap, fromFootCommand);
        }

        /// <summary>
        /// The act a choice stands for, on the dungeon as it is now; null when the choice does nothing, such as
        /// walking into a wall.
        /// </summary>
        Act CreateAct(PlayerActRecord record)
        {
            switch (record.Type)
            {
                case PlayerActType.Move:
                    return CreateMoveAct(record.Dir);
                case PlayerActType.Attack:
                case PlayerActType.Swing:
                    Player.UpdateDir(record.Dir);
                    return CreateAttackAct();
                case PlayerActType.Stepping:
                    Player.UpdateDir(record.Dir);
                    return new ActPlayerStepping(Player);
                case PlayerActType.Stay:
                    return new ActPlayerStay(Player);
                case PlayerActType.MoveButShadowbind:
                    return new ActPlayerMoveButShadowbind(Player, record.Dir);
                case PlayerActType.TakeFootItem:
                {
                    var fieldItem = FindFieldItem(Player.Loc);
                    return fieldItem == null ? null : new ActPlayerTakeFootItem(Player, fieldItem);
                }
                case PlayerActType.FireTrapByFootCommand:
                case PlayerActType.FireTrapViaFootCommand:
                {
                    var trap = FindFieldTrap(Player.Loc);
                    return trap == null ? null : CreateTrapAct(trap, true);
                }
                case PlayerActType.UseOwnItem:
                {
                    var item = FindOwnItem(record.Arg1);
                    Player.UpdateDir(record.Dir);
                    return item == null ? null : CreateUseItemAct(item);
                }
                case PlayerActType.PutOwnItem:
                {
                    var item = FindOwnItem(record.Arg1);
                    return item == null || FindFieldItem(Player.Loc) != null ? null : new ActPlayerPutItem(Player, item);
                }
                case PlayerActType.ThrowOwnItem:
                case PlayerActType.ThrowOwnItem2:
                {
                    var item = FindOwnItem(record.Arg1);
                    Player.UpdateDir(record.Dir);
                    return item == null ? null : new ActPlayerThrowItem(Player, item, FindFrontCharacter(Player.Loc, Player.Dir, int.MaxValue), record.Arg2 != 0);
                }
                case PlayerActType.UseFootItem:
                {
                    var fieldItem = FindFieldItem(Player.Loc);
                    Player.UpdateDir(record.Dir);
                    return fieldItem == null ? null : fieldItem.Item.IsWand ? new ActPlayerUseFootWand(Player, fieldItem, FindFrontCharacter(Player.Loc, Player.Dir, int.MaxValue))
                        : (Act)new ActPlayerUseFootItem(Player, fieldItem, null);
                }
                case PlayerActType.ThrowFootItem:
                case PlayerActType.ThrowFootItem2:
                {
                    var fieldItem = FindFieldItem(Player.Loc);
                    Player.UpdateDir(record.Dir);
                    return fieldItem == null ? null : new ActPlayerThrowFootItem(Player, fieldItem, FindFrontCharacter(Player.Loc, Player.Dir, int.MaxValue), record.Arg1 != 0);
                }
                case PlayerActType.SwapFootItem:
                {
                    var fieldItem = FindFieldItem(Player.Loc);
                    return fieldItem == null || FindOwnItem(record.Arg1) == null ? null : new ActPlayerSwapFootItem(Player, record.Arg1, fieldItem);
                }
                case PlayerActType.IdentifyOwnItemByOwnItem:
                {
                    var item = FindOwnItem(record.Arg1);
                    var target = FindOwnItem(record.Arg2);
                    return item == null || target == null ? null : new ActPlayerIdentifyItem(Player, item, target, null);
                }
                case PlayerActType.ApplyOwnItemByOwnItem:
                {
                    var item = FindOwnItem(record.Arg1);
                    var target = FindOwnItem(record.Arg2);
                    return item == null || target == null ? null : new ActPlayerUseItem(Player, item, target);
                }
                case PlayerActType.ShootArrow:
                    Player.UpdateDir(record.Dir);
                    return Player.EquippedArrow == null || Player.EquippedArrow.Id != record.Arg1 ? null : CreateShootAct((ShootArrowCauseType)record.Arg2);
            }
            return null;
        }

        /// <summary>
        /// A step that way: a confused player staggers in a random direction, a bound one stays put, one that
        /// walks into an enemy attacks it, and a wall only turns the player.
        /// </summary>
        Act CreateMoveAct(Dir dir)
        {
            if (Player.IsStatus(StatusType.Confusion))
            {
                dir = Dirs.RandomDir(Random);
            }
            Player.UpdateDir(dir);
            if (Player.IsStatus(StatusType.Shadowbind))
            {
                return new ActPlayerMoveButShadowbind(Player, dir);
            }

            var to = Player.Loc.Forward(dir);
            var enemy = FindEnemy(to);
            if (enemy != null && (enemy.Visible || Player.IsBlindness))
            {
                return CreateAttackAct();
            }
            if (!_floor.CanAdvance(Player.Loc, dir, false) || !CanPlaceCharacter(to, true))
            {
                Player.PlayWalk();
                // A confused stagger into a wall still costs the turn.
                return Player.IsStatus(StatusType.Confusion) ? new ActPlayerStepping(Player) : null;
            }
            return new ActPlayerMove(Player, dir);
        }

        /// <summary>
        /// An attack on what stands in front, or a swing at the air.
        /// </summary>
        Act CreateAttackAct()
        {
            var target = FindEnemy(Player.Loc.Forward(Player.Dir));
            if (target != null && _floor.CanDirectAttack(Player.Loc, Player.Dir))
            {
                return new ActPlayerAttack(Player, target);
            }
            return new ActPlayerSwing(Player);
        }

        /// <summary>
        /// One arrow of the equipped ones, shot at the first enemy ahead, or through every enemy up to the wall.
        /// </summary>
        Act CreateShootAct(ShootArrowCauseType cause)
        {
            var arrowItemId = Player.GetEquipArrowItemId();
            if (Player.HasAbility(AbilityType.ThroughArrow))
            {
                var targets = CollectFrontEnemyThroughToWall(Player.Loc, Player.Dir);
                return new ActPlayerShootThrough(Player, targets, Player.TakeEquipArrowOne(), cause, arrowItemId);
            }
            return new ActPlayerShoot(Player, Player.TakeEquipArrowOne(), cause, arrowItemId, FindFrontEnemy(Player.Loc, Player.Dir, int.MaxValue));
        }

        Act CreateUseItemAct(DungeonItem item)
        {
            if (item.IsWeapon || item.IsShield || item.IsAccessory || item.IsArrow)
            {
                return new ActPlayerEquipItem(Player, item);
            }
            if (item.IsWand)
            {
                return new ActPlayerUseWand(Player, item, FindFrontCharacter(Player.Loc, Player.Dir, int.MaxValue));
            }
            return new ActPlayerUseItem(Player, item, null);
        }

        DungeonItem FindOwnItem(int itemId)
        {
            return Player.Items.Concat(Player.Crystals).FirstOrDefault(e => e.Id == itemId);
        }

        // ---- requests the dungeon page's dialogs make ----

        /// <summary>Uses, or equips, an item of the bag on the player's next turn.</summary>
        public void RequestUseItem(DungeonItem item)
        {
            RequestAct(new PlayerActRecord(PlayerActType.UseOwnItem, Player.Dir, item.Id));
        }
    }
}
