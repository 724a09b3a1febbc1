using System.Collections;
using System.Linq;
using WelneLio;
using BrateVo.DotRike;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// 遠征帰還演出.
    /// </summary>
    public class ActPlayerExpedition : ActPlayerBase
    {
        /// <summary>
        /// Built in the constructor at a fixed tile, opened in the middle of the sequence and
        /// disposed at the end of RunInternal.
        /// </summary>
        private SSTreasureBox _treasureBox;
        private Item _item;
        /// <summary>
        /// When set, this drama plays before the result dialog, and the dialog is told that a drama
        /// was shown.
        /// </summary>
        private int? _dramaId;
        private ExpeditionCharacter _character;
        /// <summary>
        /// Fixed tile for the box, not relative to where the player stands.
        /// </summary>
        private readonly Loc _treasureLoc = new Loc(9, 10);

        public ActPlayerExpedition(
            Player player, 
            ExpeditionCharacter expeditionCharacter, 
            Item item,
            int? dramaId)
            : base(player)
        {
            _character = expeditionCharacter;
            // Created at construction, so the box exists before Run starts; the only Dispose call
            // is the last step of RunInternal.
            _treasureBox = SSTreasureBox.Create(0, _treasureLoc.ToPosition());
            _item = item;
            _dramaId = dramaId;
        }

        /// <summary>
        /// Player-type expeditions reuse the Player object. Any other type builds an NPC whose
        /// index is the enum value minus one; for example, an enum value of 3 gives NPC index 2.
        /// </summary>
        private CharacterBase GetCharacter(MainSystem sys)
        {
            if (_character.CharacterType == ExpeditionCharacterType.Player)
            {
                return Player;
            }
            
            var em = sys.Masters.Enemys.First(); // 何でもよし character作成時に使わないため.
            return NpcFactory.Create((int) _character.CharacterType - 1, "", Loc.Zero, em, sys.Masters.DungeonSettingMaster);
        }
        
        protected override IEnumerator Run(MainSystem sys)
        {
            yield return RunInternal(sys);
        }

        /// <summary>
        /// Slides the target from half a map chip up and right of the position down to it, fading
        /// alpha in. Duration is the straight-line distance (chip size × √2 / 2) divided by 290.
        /// Mathf.Lerp clamps the ratio, so alpha stops at 1 even when the last frame overshoots.
        /// </summary>
        private IEnumerator Appearance(CharacterBase target, Vector3 position)
        {
            target.PlayWalk(Dir.Up);
            var src = position + new Vector3(Config.ActualMapChipSize / 2f, Config.ActualMapChipSize / 2f);
            var dst = position;
            // The original z is kept so the slide changes only x and y.
            var z = position.z;
            var elapsed = 0f;
            var duration = Mathf.Sqrt(Utils.Sq(src.x - dst.x) + Utils.Sq(src.y - dst.y)) / 290;
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                var ratio = elapsed / duration;
                target.Position = Utils.Lerp(src, dst, ratio, z);
                target.SetAlpha(Mathf.Lerp(0, 1, ratio));
                yield return null;
            }
        }

        /// <summary>
        /// Duration is the longer axis distance divided by 290, so a diagonal step takes as long as
        /// its longer axis. The hidden Player is what actually moves; the target copies its
        /// position and the camera is synced every frame.
        /// </summary>
        private IEnumerator Move(CharacterBase target, Loc fm, Loc to)
        {
            target.PlayWalk(fm.Toward(to));
            var src = fm.ToPosition();
            var dst = to.ToPosition();
            // Uses the player's z for the whole walk because the Player object carries the
            // position.
            var z = Player.PositionZ;
            var elapsed = 0f;
            var duration = Mathf.Max(Mathf.Abs(dst.x - src.x), (Mathf.Abs(dst.y - src.y)))/290;
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                var ratio = elapsed / duration;
                Player.Position = Utils.Lerp(src, dst, ratio, z);
                target.Position = Player.Position;
                Player.SyncCameraPosition();
                yield return null;
            }
        }

        private IEnumerator RunInternal(MainSystem sys)
        {
            Player.Visible = false;
            yield return new WaitForSeconds(0.3f);
            
            var target = GetCharacter(sys);
            target.Position = Player.Position;
            target.Visible = true;
            
            sys.Play(SoundEffects.SystemFloorTransition);
            yield return Appearance(target, target.Position);
            yield return new WaitForSeconds(0.5f);

            // 10歩歩いて...
            var fm = Player.Loc;
            // Ten tiles in the negative x direction from the starting tile.
            var to = Player.Loc + new Loc(-10, 0);
            yield return Move(target, fm, to);
            yield return new WaitForSeconds(0.5f);
	        
            //宝箱のせて...
            sys.Play(SoundEffects.EffectOpenTreasureBox);
            _treasureBox.OneShotOpen();
            yield return new WaitForSeconds(1.2f);
	        
            //歩いてダンジョン入口側に方向転換
            if (target is Player)
            {
                target.PlayJoy0();
            }
            else
            {
                target.PlayWalk(Dir.Down);
            }
            
            sys.Play(SoundEffects.ExpeditionResultNormal);

            // Field items are cleared while the box opens and the result sound plays.
            sys.ClearFieldItems();
            yield return new WaitForSeconds(1f);
            
            if (_dramaId.HasValue)
            {
                yield return sys.PlayDrama(DramaCategory.Expedition, _dramaId.Value);                
            }
            
            // Waits for the result dialog coroutine. The flag tells the dialog whether a drama was
            // just played.
            yield return TaskHelper.StartCoroutine<ItemActionType>(c => sys.ShowExpeditionResultDialogIterator(_item, _dramaId.HasValue), null);
	        
            yield return new WaitForSeconds(0.3f);

            // 1歩歩いて...
            fm = to;
            // The four steps below add up to (-3, 0), ending 13 tiles left of the start tile.
            to = fm + new Loc(0, 1);
            yield return Move(target, fm, to);
            // 2歩歩いて...
            fm = to;
            to = fm + new Loc(-2, 0);
            yield return Move(target, fm, to);
            // 1歩歩いて...
            fm = to;
            to = fm + new Loc(0, -1);
            yield return Move(target, fm, to);
            // 1歩歩いて...
            fm = to;
            to = fm + new Loc(-1, 0);
            yield return Move(target, fm, to);
            
            // 消えて...
            sys.Play(SoundEffects.EffectWarp);
            // Waits for the warp animation before the finishing sound.
            yield return CAction.Warp(target);
            
            //音を再生して終わり.
            sys.Play(SoundEffects.ExpeditionFinish);
            yield return new WaitForSeconds(1);
            
            // Only an NPC built in GetCharacter is disposed; the Player object is kept.
            if(target is Npc)
                target.Dispose();
            _treasureBox.Dispose();
        }

        public override PlayerActRecord ToPlayerActRecord()
        {
            return PlayerActRecord.Discard;
        }
	    
    }
}
