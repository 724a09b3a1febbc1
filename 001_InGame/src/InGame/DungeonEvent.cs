/*
 * Stages dungeon camera and cutscene sequences as Unity coroutines that run as the returned
 * IEnumerator is iterated. The camera helpers slide Camera.main to a target while keeping its z,
 * either with an OutQuad ease (FocusCamera) or with CAction.Lerp (MoveCamera). Their character
 * overloads add the shared vertical offset from Utils.GetCameraOffsetY. EncounterBoss pans around
 * a fixed rectangle of the floor, focuses on the boss or bosses, optionally plays a drama, and
 * pans back. StartWitchEvent walks the player along a breadth-first shortest path from
 * CalcShortestPath to a spot near the stairs, then plays the witch's appear, help and exit
 * sequence before restoring camera and UI.
 */
using System.Collections;
using System.Linq;
using System.Threading;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public static class DungeonEvent
    {
        // 視点を特定キャラの位置へズーム移動する
        public static IEnumerator FocusCamera(InGame.CharacterBase target, float time)
        {
            // Only y is offset, so the camera centres slightly off the character's position by the
            // shared camera offset.
            Vector3 offset = new Vector3(0, Utils.GetCameraOffsetY());

            yield return FocusCamera(target.ActualPosition + offset, time);
        }

        // 視点を指定座標へズーム移動する
        public static IEnumerator FocusCamera(Vector3 target, float time)
        {
            var fromCameraPos = Camera.main.transform.position;
            // The camera's current z is kept so only x and y change; any z in target is ignored.
            var toCameraPos = new Vector3(target.x, target.y, fromCameraPos.z);
            var easeType = EaseType.OutQuad;
            
            // Yielding the nested CAction iterator in a Unity coroutine suspends this one until
            // the ease has finished, and every intermediate position is written straight to
            // Camera.main.
            yield return CAction.Ease(easeType, time, fromCameraPos, toCameraPos, pos => { Camera.main.transform.position = pos; });
        }

        // 視点を指定座標へズーム移動する
        private static IEnumerator MoveCamera(Vector3 target, float time)
        {
            var fromCameraPos = Camera.main.transform.position;
            var toCameraPos = new Vector3(target.x, target.y, fromCameraPos.z);

            // Uses CAction.Lerp instead of the OutQuad ease in FocusCamera; EncounterBoss uses it
            // for the path pan.
            yield return CAction.Lerp(time, fromCameraPos, toCameraPos, pos => { Camera.main.transform.position = pos; });
        }

        // 視点をゆっくり移動する
        public static IEnumerator MoveCamera(InGame.CharacterBase target, float duration)
        {
            Vector3 offset = new Vector3(0, Utils.GetCameraOffsetY());

            yield return MoveCamera(target.ActualPosition + offset, duration);
        }

        // ボス戦開始時の演出を行う
        public static IEnumerator EncounterBoss(InGame.Enemy bossEnemy, System.Func<int, IEnumerator> playEncounterBossDrama, MainSystem sys)
        {
            // Precondition: the enemy passed in must be a boss, since the single-boss focus and
            // the drama id both come from it.
            Assert.IsTrue(bossEnemy.IsBoss);

            var player = sys.Player;
            var floor = sys.Floor;
            // Captured before any pan so the closing FocusCamera can return the camera exactly
            // here.
            var originalCameraPosition = Camera.main.transform.position;
            // The tour is a rectangle inset by margin on the second Loc coordinate and rowMargin
            // on the first; Math.Max keeps the far row from dropping below rowMargin on short
            // floors.
            const int margin = 6;
            const int rowMargin = 14;
            int rows = floor.Rows;
            int cols = floor.Cols;

            // Pan time scales with distance at 1 s per 500 units, so every leg moves at the same
            // speed: a 1000-unit move takes 2 s. z is dropped from the measurement.
            System.Func<Loc, Loc, float> calcDuration = (fm, to) =>
            {
                Vector3 src = fm.ToPosition();
                Vector3 dst = to.ToPosition();
                return Vector2.Distance(new Vector2(src.x, src.y), new Vector2(dst.x, dst.y)) / 500.0f;
            };

            // 移動するパスを決定する
            var points = new Loc[]
            {
                new Loc(rowMargin,            margin),                       // 始点
                new Loc(rowMargin,            cols - margin - 1),            // 左下
                new Loc(System.Math.Max(rowMargin, rows - rowMargin - 2), cols - margin - 1),  // 左上
                new Loc(System.Math.Max(rowMargin, rows - rowMargin - 2), margin),               // 右上
                new Loc(rowMargin,            margin)                        // 始点に戻る
            };

            // 移動開始前に0.7秒待つ
            yield return new WaitForSeconds(0.7f);

            // パスの始点へパンして移動する
            yield return MoveCamera(points[0].ToPosition(), calcDuration.Invoke(player.Loc, points[0]));
            yield return new WaitForSeconds(0.4f);

            // パスに沿って移動する
            var fm = points[0];
            // Legs start at 1 because the camera already sits at points[0]; fm tracks the previous
            // point so each duration is measured from where the camera is.
            for (var i = 1; i < points.Length; ++i)
            {
                // Example: with rows = 20, rows - rowMargin - 2 = 4 is clamped to 14, so points[1]
                // equals points[2] and points[3] equals points[4]; those zero-length legs are
                // skipped together with their 0.3 s pause.
                if (points[i - 1] == points[i])
                {
                    // 移動しない場合はスキップする
                    continue;
                }

                var duration = calcDuration.Invoke(fm, points[i]);
                yield return MoveCamera(points[i].ToPosition(), duration);
                yield return new WaitForSeconds(0.3f);
                fm = points[i];
            }

            // In a boss rush dungeon the focus and drama are skipped and the camera goes straight
            // back.
            if (!sys.IsBossRushDungeon)
            {
                if (sys.CountEnemies(e => e.IsBoss) > 1)
                {
                    // 複数ボスの場合はプレイヤーとボスの中央にフォーカスする
                    var loc = player.ActualPosition;
                    var bossEnemies = sys.GetEnemies().Where(e => e.IsBoss).ToArray();
                    foreach (var boss in bossEnemies)
                    {
                        loc.x += boss.ActualPosition.x;
                        loc.y += boss.ActualPosition.y;
                    }
                    // Averages the player with every boss: player x 0 and bosses at x 300 and 600
                    // give (0 + 300 + 600) / 3 = 300. The player's z stays, but FocusCamera
                    // ignores it.
                    loc.x /= bossEnemies.Length + 1;
                    loc.y /= bossEnemies.Length + 1;
                    yield return FocusCamera(loc, 1.1f);
                }
                else
                {
                    // ボスにフォーカスする
                    yield return FocusCamera(bossEnemy, 1.1f);
                }

                // 感知演出（会話ではなくドラマとして再生）
                if (bossEnemy.BossEncounterDramaId != null)
                {
                    // The sequence waits for the drama coroutine to finish before panning back.
                    yield return playEncounterBossDrama(bossEnemy.BossEncounterDramaId.Value);
                }
            }

            // 元の位置へパンして戻す
            yield return new WaitForSeconds(0.3f);
            // Uses the vector overload, so no extra y offset is added to the saved camera
            // position.
            yield return FocusCamera(originalCameraPosition, 0.8f);
            yield return new WaitForSeconds(0.1f);
            // UI is shown again only after the camera has returned.
            sys.ShowUi();
        }

        // 指定した座標までの最短経路を求める
        private static Loc[] CalcShortestPath(Loc src, Loc dst, Floor floor)
        {
            // A location is out of range when either coordinate leaves [0, Rows) or [0, Cols).
            System.Func<Loc, bool> isOutOfRange = loc => !(0 <= loc.Row && loc.Row < floor.Rows) || !(0 <= loc.Col && loc.Col < floor.Cols);

            // 距離行列を求める
            var distances = new int[floor.Rows, floor.Cols];
            // Breadth-first search runs from dst outward; distances holds step counts with dst as
            // 1, so 0 means unvisited.
            var q = new System.Collections.Generic.Queue<PathNode>();
            q.Enqueue(new PathNode(1, dst));
            while (q.Count > 0)
            {
                var node = q.Dequeue();
                var loc = node.Loc;

                // 訪れた事がなければ
                if (distances[loc.Row, loc.Col] <= 0)
                {
                    // A cell can be queued several times before it is dequeued; the unvisited
                    // check keeps only the first dequeue, which in BFS order carries the smallest
                    // step.
                    distances[loc.Row, loc.Col] = node.Step;

                    // プレイヤーに到達すれば探索は完了
                    if (loc == src)
                    {
                        // Stopping here leaves farther cells at 0, which is enough because the
                        // walk back only needs steps smaller than src's.
                        break;
                    }

                    // 距離行列に距離を記録する（訪問済みで距離が短い周囲の場所は記録しない）
                    // 隣接する場所を推移的に探索する（訪問済みなら探索しない、自分から見て壁越しならその地点には移動できない）
                    foreach (var next in loc.Neighbors())
                    {
                        // An edge exists only if floor.CanAdvance allows moving from loc toward
                        // the neighbour, so a wall between them blocks it.
                        if (!isOutOfRange(next) && distances[next.Row, next.Col] <= 0 && floor.CanAdvance(loc, loc.Toward(next), false))
                        {
                            q.Enqueue(new PathNode(node.Step + 1, next));
                        }
                    }
                }
            }

            // (src => dst) 各ステップの点を求める
            var step = distances[src.Row, src.Col];
            // If src was never reached its distance is 0, the loop below does not run and the path
            // is just src.
            var points = new System.Collections.Generic.List<Loc> { src };
            // Example on open floor with dst (5,5) and src (5,8): dst 1, (5,6) 2, (5,7) 3, src 4;
            // the walk picks steps 3, 2, 1 and returns src, (5,7), (5,6), dst.
            while (step > 1)
            {
                var p = points.Last();

                // Takes the first Forwards8 candidate that is in range, reachable and has exactly
                // step - 1, so each added cell is one step closer to dst.
                foreach (var next in p.Forwards8(p.Toward(dst)))
                {
                    // 壁が無く、next_stepが見つかつたら同一方向優先で次へ行く（dirの候補２つの片方にステップが記録されてるため、ステップを判定すれば１方向に定まる）
                    if (!isOutOfRange(next) && floor.CanAdvance(p, p.Toward(next), false) && distances[next.Row, next.Col] == step - 1)
                    {
                        points.Add(next);
                        --step;
                        break;
                    }
                }
            }

            // The path starts at src and, when dst was reached, ends at dst.
            return points.ToArray();
        }

        // 魔女イベント開始
        // isDevil:悪魔を倒したかどうか
        // sys.IsDeepDungeon() はタスク終了前に判定されてしまうので引数にしている
        public static IEnumerator StartWitchEvent(bool isDevil, MainSystem sys)
        {
            var player = sys.Player;
            // The walk target is offset by Loc(3, 0) from the stairs location.
            var pos = sys.Floor.StairsLoc + new Loc(3, 0);

            // パネル非表示
            sys.HideUi();

            // 魔女の家の前まで歩く
            {
                var path = CalcShortestPath(player.Loc, pos, sys.Floor);
                // Relies on the path starting at the player's cell, which is why the loop begins
                // at index 1.
                Assert.IsTrue(player.Loc == path[0]);

                for (var i = 1; i < path.Length; i++)
                {
                    var dst = path[i];
                    // A default token means this walk cannot be cancelled.
                    yield return CAction.MoveCharacterWithSyncCamera(player, player.Loc, dst, default(CancellationToken));
                }
                player.PlayWalk(Dir.BottomLeft, false);
            }

            var originalCameraPosition = Camera.main.transform.position;
            // Centres one cell toward the witch's spawn at Loc(-2, 0), between her and the player,
            // with the usual vertical offset.
            var cameraTargetPosition = (player.Loc + new Loc(-1, 0)).ToPosition() + new Vector3(0, Utils.GetCameraOffsetY());
            yield return new WaitForSeconds(0.5f);
            yield return FocusCamera(cameraTargetPosition, 1);

            // Built directly as an SSCharacter of NPC type with image 3 and disposed once her exit
            // animation ends.
            var witch = SSCharacter.Create(CharacterType.Npc, 3, Global.SpriteStudioView);
            witch.HideShadow();
            witch.UpdatePosition((player.Loc + new Loc(-2, 0)).ToPosition());
            sys.Play(SoundEffects.EnemyGravityAttack);
            witch.Play("appear_0", 1);
            // Tracks the shadow so ShowShadow and HideShadow each fire once: it is shown from
            // appear frame 40 and hidden from exit frame 260.
            bool shadowVisible = false;
            while (witch.IsAnimarionRunning)
            {
                if (!shadowVisible && witch.FrameNoNow >= 40)
                {
                    witch.ShowShadow();
                    shadowVisible = true;
                }

                yield return null;
            }

            witch.Play("walk_0", 0);
            yield return new WaitForSeconds(1.2f);

            // Help choice: 8000 after the devil; otherwise 8001 while NeedsPlayHelp reports it is
            // needed, else 8002.
            if (isDevil)
            {
                yield return sys.PlayHelpIf(8000);
            }
            else if (sys.NeedsPlayHelp(8001))
            {
                yield return sys.PlayHelpIf(8001);
            }
            else
            {
                yield return sys.PlayHelpIf(8002);
            }

            {
                witch.Play("exit_0", 1);
                // The sound fires once, at the first checked exit frame at or after 150, so a
                // skipped frame still triggers it.
                bool exitSeFired = false;
                while (witch.IsAnimarionRunning)
                {
                    int frame = witch.FrameNoNow;
                    if (shadowVisible && frame >= 260)
                    {
                        shadowVisible = false;
                        witch.HideShadow();
                    }
                    if (!exitSeFired && frame >= 150)
                    {
                        exitSeFired = true;
                        sys.Play(SoundEffects.EnemyGravityAttack);
                    }
                    yield return null;
                }
                witch.Dispose();
            }

            // The camera returns to the position saved before the focus, then the minimap is
            // refreshed.
            yield return FocusCamera(originalCameraPosition, 1);
            sys.UpdateMinimap();
            // パネル表示
            sys.ShowUi();
        }

        // 経路情報
        private struct PathNode
        {
            /// <summary>
            /// BFS distance, with the search's start cell counted as 1.
            /// </summary>
            public int Step  { get; private set; }
            public Loc Loc   { get; private set; }
            public PathNode(int step, Loc loc) : this() { Step = step; Loc = loc; }
        }
    }
}
