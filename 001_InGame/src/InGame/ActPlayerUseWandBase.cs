/*
 * Implements the shared player wand-use sequence that subclasses run through UseWandInternal,
 * using a wand item and a FindFrontResult fixed at construction. The sequence announces the item,
 * clears the matching sealing and plays the swing. An empty wand (Value 0) then only restores the
 * walk pose. Otherwise it spends one charge, flies a star effect from the player to the target
 * while restoring the pose in parallel, and may bounce the star back to the player when the target
 * reflects. It then shows the hit effect, reveals an unidentified wand and applies WandItem.Hit.
 * Sub-star afterimages are separate coroutines started on the MainSystem, so they can outlive the
 * main star.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
    /// <summary>
    /// Subclasses construct this with an already resolved FindFrontResult and drive the whole
    /// action through UseWandInternal, passing the callback that must fire once the swing has
    /// visually ended.
    /// </summary>
    public abstract class ActPlayerUseWandBase : ActPlayerUseItemBase
    {
        /// <summary>
        /// Asserted to be a wand in the constructor. UseWandInternal spends one charge from it and
        /// later calls its Hit.
        /// </summary>
        protected DungeonItem WandItem { get; private set; }

        /// <summary>
        /// Holds the target, which may be null, and the destination tile. Only UseWandInternal
        /// reads it, after the swing.
        /// </summary>
        private FindFrontResult _findResult;

        protected ActPlayerUseWandBase(Player player, DungeonItem wandItem, FindFrontResult findResult) : base(player)
        {
            Assert.IsTrue(wandItem.IsWand);
            _findResult = findResult;
            WandItem = wandItem;
        }

        /// <summary>
        /// Reflection happens when the target has the ReflectWand ability or is in the
        /// MagicReflecting status; a null target (no one in front) never reflects.
        /// </summary>
        private bool IsReflectMagic(CharacterBase target)
        {
            if (target == null)
                return false;
            return target.HasAbility(AbilityType.ReflectWand) || target.IsStatus(StatusType.MagicReflecting);
        }

        /// <summary>
        /// Snaps the player to the attack position with no interpolation, starts the wand motion in
        /// the current facing, and yields the player's WaitAnimation(5) coroutine.
        /// </summary>
        private IEnumerator Anim_Swing(Vector3 actorDest)
        {
            // ステップ移動せず直接位置指定（とりあえず問答無用で上書きで初期化）
            Player.Position = actorDest;

            //杖を振る
            Player.PlayWand(Player.Dir);
            yield return Player.WaitAnimation(5);
        }

        /// <summary>
        /// Polls once per frame until the player's animation stops, then returns the player to the
        /// pre-swing position, including its original z, and plays the walk. The callback runs only
        /// after that, so the caller's follow-up always sees the restored pose.
        /// </summary>
        private IEnumerator Anim_RestoreWalk(Vector3 actorSource, Action onSwingingAnimationFinished)
        {
            //アニメーションを待つ
            while (Player.IsAnimationRunning())
            {
                yield return null;
            }

            Player.Position = actorSource;
            Player.PlayWalk();

            // 杖を振るアニメーションが終了したことを通知する
            onSwingingAnimationFinished();
        }

        /// <summary>
        /// Moves one afterimage in x and y from src toward dst over duration, keeping its own z.
        /// The afterimage stops early once it crosses the main star's end point magicDst. It is
        /// destroyed in every case, whether the time ran out or it was cut off.
        /// </summary>
        private IEnumerator PlayMovingSubStar(GameObject subStar, Vector3 src, Vector3 dst, float duration, Loc delta, Vector3 magicDst)
        {
            var drow = delta.Row;
            var dcol = delta.Col;
            var subStarPositionZ = subStar.transform.position.z;
            for (var elapsed = 0f; elapsed < duration;)
            {
                elapsed += Time.deltaTime;
                // On the last frame p can exceed 1, but Mathf.Lerp clamps it, so the afterimage
                // never overshoots dst.
                var p = elapsed / duration;
                var x = Mathf.Lerp(src.x, dst.x, p);
                var y = Mathf.Lerp(src.y, dst.y, p);
                subStar.transform.position = new Vector3(x, y, subStarPositionZ);
                // A positive Row means moving down the screen (y decreasing, matching the
                // -delta.Row used when mid is built), so the crossing test for downward travel is
                // y <= magicDst.y. Diagonal travel is tested on y alone.
                if (drow != 0 && dcol != 0)
                {
                    if ((drow > 0 && y <= magicDst.y) || (drow < 0 && y >= magicDst.y))
                        break;
                }
                else if (drow != 0)
                {
                    if ((drow > 0 && y <= magicDst.y) || (drow < 0 && y >= magicDst.y))
                        break;
                }
                else if (dcol != 0 && ((dcol > 0 && x >= magicDst.x) || (dcol < 0 && x <= magicDst.x)))
                    break;
                yield return null;
            }

            UnityEngine.Object.Destroy(subStar);
        }

        private IEnumerator PlayMovingStarWithSub(Dir forwardDir, Vector3 src, Vector3 dst, float starPositionZ,
            MainSystem sys)
        {

            // The prefab is loaded once per flight. Every star created below, main or afterimage,
            // is an instance of it under SpriteStudioView with the SpriteStudio scale and an
            // explicit z.
            var starPrefab = AssetBundleAssetLoader.Load<GameObject>("SpriteStudio/effect_specials/Prefab/effect_shootingmagic");
            Assert.IsNotNull(starPrefab);
            Func<float, GameObject> createStar = (positionZ) => {
                var star = UnityEngine.Object.Instantiate(starPrefab);
                star.transform.SetParent(Global.SpriteStudioView);
                star.transform.localScale = Utils.GetSpriteStudioScale();
                var p = star.transform.position;
                star.transform.position = Utils.SubstituteZ(p, positionZ);
                return star;
            };

            var mainStar = createStar(starPositionZ);
            var mainStarRoot = Library_SpriteStudio.Utility.Parts.RootGetChild(mainStar);
            // The afterimage animation index is looked up once on the main star's root and reused
            // for every afterimage instance.
            var subStarAnimationNo = mainStarRoot.IndexGetAnimation("kirakira_2");

            // 飛んでいる弾の残像生成の計算
            var distance = (float)System.Math.Sqrt(Utils.Sq(src.x - dst.x) + Utils.Sq(src.y - dst.y));
            // Flight time scales with distance. For a distance of two map chips, animationFrames
            // is 80 and duration is 0.0167 * 80 / 2.8, about 0.477 s.
            var animationFrames = 40f * distance / Config.ActualMapChipSize;

            var duration = 0.0167f * animationFrames / 2.8f;
            var delta = forwardDir.Delta();
            // Afterimages move at a third of the main star's speed. Each one aims subSpeed *
            // subDuration ahead of where the main star was at its spawn.
            var subSpeed = distance / duration / 3;                     //割る3が最もしっくりくる

            // 残像出現.終了までの時間
            var subDuration = 0.501f;
            
            // Spawning is driven by accumulated frame time. Subtracting span instead of zeroing it
            // keeps the remainder, so the spawn rate stays steady under uneven frame times, with
            // at most one afterimage per frame.
            var span = 0.1002f;
            var accSpan = 0f;
            var elapsed = 0f;
            // Afterimages sit 0.01 higher in z than the main star.
            var subStarPositionZ = starPositionZ + 0.01f;
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;

                accSpan += Time.deltaTime;
                if (accSpan >= span)
                {
                    accSpan -= span;

                    var subStar = createStar(subStarPositionZ);
                    Library_SpriteStudio.Utility.Parts.RootGetChild(subStar).AnimationPlay(subStarAnimationNo);
                    var subStarBase = mainStar.transform.position;
                    var mid = new Vector3(
                        subStarBase.x + delta.Col * subSpeed * subDuration,
                        subStarBase.y + -delta.Row * subSpeed * subDuration,
                        subStar.transform.position.z);
                    // The random offset shifts both the start and the aim point of the afterimage
                    // perpendicular to travel. Vertical flight shifts x, horizontal flight shifts
                    // y, and diagonals use 45° or 135°. For example, Row and Col both positive
                    // travel along (+x, −y), and the 45° vector (+, +) is perpendicular to that.
                    var offset = Utils.Dot2Size(Utils.TemporaryRandom(11) - 5);
                    if (delta.Row != 0 && delta.Col != 0)
                    {
                        // A zero offset needs no shift, so the trigonometry is skipped.
                        if (offset != 0)
                        {
                            var angle = (delta.Row * delta.Col > 0 ? 45 : 135) * Mathf.Deg2Rad;
                            var x = offset * Mathf.Cos(angle);
                            var y = offset * Mathf.Sin(angle);
                            subStarBase += new Vector3(x, y);
                            mid += new Vector3(x, y);
                        }
                    }
                    else if (delta.Row != 0)
                    {
                        subStarBase.x += offset;
                        mid.x += offset;
                    }
                    else if (delta.Col != 0)
                    {
                        subStarBase.y += offset;
                        mid.y += offset;
                    }

                    // Each afterimage runs as its own coroutine on sys, so afterimages still in
                    // flight keep moving after the main loop ends and the main star is destroyed.
                    sys.StartCoroutine(PlayMovingSubStar(subStar, subStarBase, mid, subDuration, delta, dst));
                }
                
                mainStar.transform.position = Utils.Lerp(src, dst, elapsed / duration, starPositionZ);
                yield return null;
            }

            // The main star is removed as soon as elapsed reaches duration. This loop never waits
            // for the afterimages.
            UnityEngine.Object.Destroy (mainStar);
        }

        /// <summary>
        /// 向きに応じた星エフェクトの位置補正を返す
        /// </summary>
        private Vector3 GetWandStarEffectOffset(Dir dir)
        {
            // Dir values not listed in the switch keep a zero offset.
            int xOffset = 0;
            int yOffset = 0;
            switch (dir)
            {
            case Dir.Down: xOffset = -8; yOffset = -28; break;
            case Dir.Right: xOffset = 30; yOffset = -10; break;
            case Dir.Left: xOffset = -32; yOffset = -6; break;
            case Dir.DownRight: xOffset = 16; yOffset = -26; break;
            case Dir.DownLeft: xOffset = -27; yOffset = -19; break;
            case Dir.Up: xOffset = 7; yOffset = 17; break;
            case Dir.UpRight: xOffset = 24; yOffset = 7; break;
            case Dir.UpLeft: xOffset = -16; yOffset = 13; break;
            }
            // The two-argument Vector3 constructor leaves z at 0, so the offset shifts only x and
            // y.
            return new Vector3(xOffset, yOffset);
        }

        /// <summary>
        /// 杖アニメーションのエフェクトの向きを含まない当たり判定の位置を返す
        /// </summary>
        /// <param name="target">当たるターゲット</param>
        /// <param name="targetLoc">攻撃先の座標</param>
        private Vector3 GetEffectHitPosition(CharacterBase target, Loc targetLoc)
        {
            // With no target, or a quad-sized one, the hit point is the tile position plus the
            // standard stand offset. Otherwise it is the target's actual rendered position.
            if (target == null || target.IsQuad)
                return targetLoc.ToPosition() + Config.GetCharacterStandPositionOffset();
            else
                return target.ActualPosition;
        }

        protected IEnumerator UseWandInternal(Action onSwingingAnimationFinished, MainSystem sys)
        {
            // 杖を振る前のActorの位置
            var actorSrc = Actor.Position;
            // Only z changes. It becomes the attack z so the swinging player draws in attack
            // order, and Anim_RestoreWalk later puts actorSrc back.
            var actorDest = Utils.SubstituteZ(actorSrc, CharacterUtils.GetAttackPositionZ(Actor));

            sys.Msg.UseItem(WandItem);
            sys.Play(SoundEffects.PlayerWaveWand);

            // Sealing is cleared before the charge check, so even an empty wand clears it.
            Player.ClearSealing(WandItem.Type.ToSealType());

            // 杖を振り終えるまで待つ
            yield return Anim_Swing(actorDest);

            // 虚しく杖を振った
            if (WandItem.Value == 0)
            {
                // うごうご処理を待つ直前まで再生する
                // onSwingingAnimationFinishedを呼び出した直後に、
                // うごうご処理のWaitがある
                yield return Anim_RestoreWalk(actorSrc, onSwingingAnimationFinished);
            }
            else
            {
                sys.Play(SoundEffects.PlayerWand);

                // 鑑定処理で名前を更新する必要がある
                var itemOldTrueName = WandItem.TrueNameWithColor;

                // The charge is spent only after the old true name has been captured, because the
                // identification reveal further down needs the name from before this change.
                WandItem.DecreaseValue(1);
                // 座標と対象の敵を決定する。
                var target = _findResult.Target;
                // The target is null when nobody was found in front. The destination tile is still
                // used for the star's end point and for the tile-based Hit.
                var targetLoc = _findResult.DestinationLoc;

                // 杖ビームのエフェクトを当てる
                var effectWandOffset = GetWandStarEffectOffset(Player.Dir);
                var starSrc = Player.ActualPosition + effectWandOffset;

                var hitPosition = GetEffectHitPosition(target, targetLoc);
                // Both ends of the star are shifted by the same facing-dependent offset. The
                // branches below then pull the destination back toward the real hit point along
                // the travel axis.
                var starDst = hitPosition + effectWandOffset;

                var delta = Player.Dir.Delta();
                // Diagonal case: d is the larger offset component. For DownRight the offset is
                // (16, −26), dx = 1, dy = −1 and d = 26, so starDst becomes hit + (16 − 26, −26 +
                // 26) = hit + (−10, 0).
                if (delta.Row != 0 && delta.Col != 0)
                {
                    // 斜めの場合
                    var dx = delta.Col;
                    var dy = -delta.Row;
                    var d = System.Math.Max(System.Math.Abs(starDst.x - hitPosition.x), System.Math.Abs(starDst.y - hitPosition.y));
                    starDst.x = starDst.x - d * dx;
                    starDst.y = starDst.y - d * dy;
                }
                else if (delta.Row != 0) 
                {
                    // 縦の場合
                    starDst.y = hitPosition.y;
                }
                else if (delta.Col != 0)
                {
                    // 横の場合
                    starDst.x = hitPosition.x;
                }

                starDst = Utils.ClampInScreen(starSrc, starDst);

                // The flight direction comes from the tile positions, not from Player.Dir. It
                // drives the afterimage direction, the reflection direction and the z choice
                // below.
                var forwardDir = Player.Loc.Toward(targetLoc);
                var isReflectMagic = IsReflectMagic(target);

                // z はデフォルトは0
                float mainStarPositionZ = 0;
                // This z also carries over to the reflected star further down.
                if (isReflectMagic && (forwardDir == Dir.DownRight || forwardDir == Dir.Down || forwardDir == Dir.DownLeft))
                {
                    // 相手の z にわり込ませるため +0.01
                    mainStarPositionZ = (target.PositionZ + 0.01f);
                }

                // メインの星
                yield return sys.Parallel(Anim_RestoreWalk(actorSrc, onSwingingAnimationFinished),
                    PlayMovingStarWithSub(forwardDir, starSrc, starDst, mainStarPositionZ, sys));

                // プレイヤーがターゲットしていなかった場合とかは、target == null でやってくる
                if (target == null)
                {
                    // With no character hit, the wand applies its effect to the destination tile
                    // instead.
                    yield return WandItem.Hit(Player, targetLoc, sys);
                }
                else
                {
                    var hittingTarget = target;

                    if (isReflectMagic)
                    {
                        // A reflected bolt takes effect on the player, and the hit effect below is
                        // drawn at the player.
                        hittingTarget = Player;

                        // 反射の音を鳴らして
                        sys.Play(SoundEffects.EnemyMagicReflection);

                        // 座標周り
                        var srcReflection = GetEffectHitPosition(target, targetLoc);
                        var dstReflection = Player.ActualPosition;
                        // The reflected star starts at the target's hit point and ends at the
                        // player.
                        srcReflection = Utils.ClampInScreen(dstReflection, srcReflection);

                        var reflectionDir = forwardDir.Opposite();
                        // The target's reflection animation and a second star flight in the
                        // opposite direction run together. The star is started 0.3 s later, and
                        // the sequence waits for both.
                        yield return sys.Parallel(target.ActionReflectionSkill(reflectionDir),
                            Utils.DelayThen(0.3f, () => PlayMovingStarWithSub(reflectionDir, srcReflection, dstReflection, mainStarPositionZ, sys)));
                    }

                    // 杖が弾き返される杖やすり替えの杖では当たり判定エフェクトを表示しない
                    if (WandItem.ShouldDisplayWandHitEffect)
                    {
                        sys.Play(SoundEffects.PlayerMagicalAttack);

                        // スプライトスタジオのエフェクト
                        yield return SSEffect.HitMagic(hittingTarget.ActualPosition);
                    }

                    // Identification happens after the hit effect but before Hit, using the name
                    // captured before the charge was spent.
                    if (WandItem.IsUnidentified)
                    {
                        RevealUnidentifiedItem(
                            WandItem,
                            ItemIdentificationState.UserUnidentified,
                            itemOldTrueName,
                            sys);
                    }

                    // A reflected bolt calls Hit with the player as the target.
                    yield return WandItem.Hit(Player, hittingTarget, sys);
                }
            }
        }
    }
}
