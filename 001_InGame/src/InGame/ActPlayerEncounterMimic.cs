/*
 * Handles the player running into a mimic item. Run removes the item from the field and picks a
 * cell for the mimic, showing a failure message if there is none. Otherwise it creates the enemy
 * from the item's mimic enemy id, adds it facing the player, and plays a sound and a smoke effect.
 * The act is recorded with the item id and the facing the player had when the act was built.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
    /// <summary>
    /// プレイヤーがミミックに拾われる行動。
    /// 見つかるとアイテムは消失するが、同時に近くにミミックが召喚される。
    /// 召喚予定地点が見つからなければ不発となる。
    /// </summary>
    public class ActPlayerEncounterMimic : ActPlayerBase
    {
        private FieldItemContentModel _fieldItemMimic;
        private Dir _playerDir;

        public ActPlayerEncounterMimic(Player player, FieldItemContentModel fieldItemMimic) : base(player)
        {
            Assert.IsTrue(fieldItemMimic.Item.IsMimic);
            _fieldItemMimic = fieldItemMimic;
            // The facing is captured at construction so the record keeps it even if the player
            // turns during Run.
            _playerDir = player.Dir;
        }

        Nullable<Loc> FindMimicPlaceLoc(MainSystem sys)
        {
            // If the player stands on the item, neighbouring cells are tried in a random order and
            // the first placeable one is used. Otherwise only the item's own cell is tried.
            if (_fieldItemMimic.Loc == Player.Loc)
            {
                // 踏んでいる場合は8方向から探す。見つからなかったら不発。
                foreach (var loc in Player.Loc.Neighbors().InplaceShuffle(sys.Random))
                {
                    if (sys.CanPlaceCharacter(loc, true))
                    {
                        return loc;
                    }
                }
            }
            else if (sys.CanPlaceCharacter(_fieldItemMimic.Loc, true))
            {
                // 踏んでいないなら、アイテムのいた場所に出現させる。
                return _fieldItemMimic.Loc;
            }
            return null;
        }

        IEnumerator EncounterMimicInternal(int mimicEnemyId, Loc mimicLoc, MainSystem sys)
        {
            // The mimic is created only if the master exists and its skill id is 4400; otherwise
            // the routine ends without a message, after the item was already removed.
            EnemyMaster ms = sys.Masters.GetEnemy(mimicEnemyId);
            if (ms == null)
            {
                yield break;
            }
            if ((int)ms.SkillId != 4400) // ModelSystem.cs の EncounterMimic を参照
            {
                yield break;
            }

            Enemy mimic = EnemyFactory.Create(ms, mimicLoc, sys.DungeonSettingMaster);
            sys.Message(string.Format(TermDefinition.DungeonPage.ActPlayerEncounterMimic_PlacementSuccessFormat, mimic.Name));
            // The new enemy's turn-start handling runs before it is added to the system.
            mimic.OnTurnStart();
            sys.AddEnemy(mimic);
            // 向き変更
            mimic.TurnAround(Player);
            mimic.PlayWalk();
            sys.Play(SoundEffects.EnemyMimic);
            yield return SSEffect.Smoke(mimic.ActualPosition);
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            // アイテム消失
            sys.RemoveFieldItem(_fieldItemMimic);

            // ミミック配置場所選定
            Nullable<Loc> mimicLoc = FindMimicPlaceLoc(sys);
            if (!mimicLoc.HasValue)
            {
                // 配置できなかった
                sys.Message(TermDefinition.DungeonPage.ActPlayerEncounterMimic_PlacementFailed);
                yield break;
            }

            // ミミック召喚
            int mimicEnemyId = _fieldItemMimic.Item.GetMimicEnemyId();
            yield return EncounterMimicInternal(mimicEnemyId, mimicLoc.Value, sys);
        }

        public override PlayerActRecord ToPlayerActRecord()
        {
            return new PlayerActRecord(PlayerActType.EncounterMimic, _playerDir, _fieldItemMimic.Item.Id, 0);
        }
    }
}
