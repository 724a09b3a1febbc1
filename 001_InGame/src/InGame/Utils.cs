/*
 * Shared game helpers that keep no state of their own and read Config values on each call. Grid
 * helpers turn row and column deltas into a Dir, test whether a character lies near the player,
 * pick the front cells toward a target, and trim or pad char maps that treat '#' as margin. Size
 * helpers convert sizes and camera offsets through Config.ActualMapChipSize. Random helpers wrap
 * RandomBase, System.Random and UnityEngine.Random for percent and per-myriad rolls, weighted
 * picks with an implicit "nothing" share, and draws without replacement. Coroutine helpers wait,
 * then continue.
 */
using BrateVo.DotRike;
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using WelneLio.Randoms;

namespace InGame
{
    public static class Utils
    {
        /// <summary>
        /// deltaRow -1 selects the Up family and +1 the Down family, deltaCol -1 the Left side and
        /// +1 the Right side; (0,0) has no direction and asserts, as does any value outside -1..1,
        /// after which Dir.Up is returned.
        /// </summary>
        private static Dir ToDirInternal(int deltaRow, int deltaCol)
        {
            if (deltaRow == -1)
            {
                switch (deltaCol)
                {
                    case -1: return Dir.LeftUp;
                    case 0: return Dir.Up;
                    case 1: return Dir.RightUp;
                }
            }
            else if (deltaRow == 0)
            {
                switch (deltaCol)
                {
                    case -1: return Dir.Left;
                    case 0: Assert.IsTrue(false); break;
                    case 1: return Dir.Right;
                }
            }
            else if (deltaRow == 1)
            {
                switch (deltaCol)
                {
                    case -1: return Dir.LeftDown;
                    case 0: return Dir.Down;
                    case 1: return Dir.RightDown;
                }
            }

            Assert.Fail();
            return Dir.Up;
        }
        
        public static Dir ToDir(this Loc delta)
        {
            // Taking signs first collapses any distance to a single step, e.g. a delta of (-3, 5)
            // becomes (-1, 1) and yields RightUp; a zero delta reaches the assertion.
            return ToDirInternal(Math.Sign(delta.Row), Math.Sign(delta.Col));
        }
        
        public static int[] Digits(int n)
        {
            Assert.IsTrue(n >= 0);
            // Zero needs its own case because the loop below never runs for it and would otherwise
            // return an empty array.
            if (n == 0)
            {
                return new int[] {0};
            }

            var list = new List<int>();
            // Digits are collected least significant first and then reversed: 1203 collects 3, 0,
            // 2, 1 and returns {1, 2, 0, 3}.
            for (var m = n; m > 0; m /= 10)
            {
                list.Add(m % 10);
            }
            list.Reverse();
            return list.ToArray();
        }
        
        public static T Clamp<T>(this T val, T low, T high) where T : IComparable<T>
        {
            // low is checked first, so when low exceeds high, a value below low still returns low.
            if (val.CompareTo(low) < 0) return low;
            if (val.CompareTo(high) > 0) return high;
            return val;
        }

        /// <summary>
        /// ゲーム画面の対角距離の半分
        /// </summary>
        /// <returns></returns>
        public static float GameScreenRadius()
        {
            var offsetSize = 4.4f;
            // Dividing by cos(pi/4), about 0.707, multiplies by the square root of 2, so 4.4 map
            // chips become about 6.22 chips.
            return Config.ActualMapChipSize * offsetSize / Mathf.Cos(Mathf.PI / 4.0f);
        }

        public static Vector3 ClampInScreen(Vector3 src, Vector3 dst)
        {
            // A move counts as diagonal only when both x and y differ; the limit is then 4 * 1.5 =
            // 6 chips instead of 4 * 1.1 = 4.4 chips.
            var isDiagonal = !Mathf.Approximately(src.x, dst.x) && !Mathf.Approximately(src.y, dst.y);
            var offsetSize = 4.0f * (isDiagonal ? 1.5f : 1.1f);
            var limit = Config.ActualMapChipSize * offsetSize;
            
            return ClampIn(src, dst, limit);
        }

        public static Vector3 ClampIn(Vector3 src, Vector3 dst, float limit)
        {
            var src2 = new Vector2(src.x, src.y);
            var dst2 = new Vector2(dst.x, dst.y);
            var distance = Vector2.Distance(src2, dst2);
            // Only x and y count toward distance and the z of dst is kept. Example: src (0,0), dst
            // (6,8), limit 5 gives distance 10, direction (0.6, 0.8) and result (3, 4, dst.z).
            if (distance <= limit)
            {
                return dst;
            }

            var delta = dst2 - src2;
            var clamped = delta.normalized * limit;
            var result = src2 + clamped;

            return new Vector3(result.x, result.y, dst.z);
        }

        public static bool InScreen(CharacterBase target, MainSystem sys)
        {
            var loc1 = target.Loc;
            var loc2 = sys.Player.Loc;
            
            // The target must lie within 4 rows and 4 columns of the player, so true covers a 9 by
            // 9 square of cells centred on the player.
            if (Math.Abs(loc1.Row - loc2.Row) > 4)
            {
                return false;
            }
            
            if (Math.Abs(loc1.Col - loc2.Col) > 4)
            {
                return false;
            }

            return true;
        }

        public static T[] CreateArray<T>(int n, T val = default(T))
        {
            // Every slot receives the same val, so for a reference type all slots share one
            // instance.
            var result = new T[n];
            for (var i = 0; i < n; ++i)
            {
                result[i] = val;
            }
            return result;
        }

        public static T[,] CreateArray2D<T>(int rows, int cols, T val = default(T))
        {
            var result = new T[rows, cols];
            for (var i = 0; i < rows; ++i)
            {
                for (var j = 0; j < cols; ++j)
                {
                    result[i, j] = val;
                }
            }
            return result;
        }

        public static float CalcMapChipScaleFactor()
        {
            // With a chip size of 0.4 this gives 100 * 0.4 / 40 = 1.0; GetMapChipScale puts this
            // factor in x and y and keeps z at 1.
            return 100f * Config.ActualMapChipSize / 40f;
        }

        public static float CalcActualSize(float pngSize)
        {
            // A pngSize of 40 maps to exactly one ActualMapChipSize and 20 to half of it; Dot2Size
            // uses the same ratio for integer input.
            return Config.ActualMapChipSize * pngSize / 40f;
        }

        public static Vector3 SubstituteZ(Vector3 position, float z)
        {
            var result = position;
            result.z = z;
            return result;
        }

        public static Vector3 GetSpriteStudioScale()
        {
            var factor = Config.SpriteStudioScale;
            return new Vector3(factor, factor, 1.0f);
        }

        public static Vector3 GetMapChipScale()
        {
            var factor = CalcMapChipScaleFactor();
            return new Vector3(factor, factor, 1.0f);
        }

        public static bool IsFire(int probability, RandomBase random)
        {
            // At or below 0 the roll never fires, and at or above 100 it always fires, without
            // calling Next, so the random sequence is left untouched in those cases.
            if (probability <= 0)
            {
                return false;
            }
            if (probability >= 100)
            {
                return true;
            }
            // The draw covers 1 to 100 when Next's upper bound is exclusive, as RandomRange also
            // assumes, so probability 30 passes on 30 of the 100 values.
            return random.Next(1, 100 + 1) <= probability;
        }
        
        public static bool IsFirePermyriad(int probability, RandomBase random)
        {
            if (probability <= 0)
            {
                return false;
            }
            if (probability >= 10000)
            {
                return true;
            }
            // Same scheme as IsFire with 10000 steps, so 2500 fires on one draw in four.
            return random.Next(1, 10000 + 1) <= probability;
        }

        /// <summary>
        /// weightsの各要素を重みとして、samples回選択したインデックスを返す
        /// </summary>
        /// <param name="samples"></param>
        /// <param name="weights">選択確率</param>
        /// <param name="random"></param>
        /// <returns></returns>
        public static int[] SampleWithProbability(int samples, int[] weights, RandomBase random)
        {
            // ChooseWithProbability is called once per sample with the same weights, so an index
            // can appear more than once in the result.
            return samples.RepeatFunc(() =>
            {
                    return GameUtils.ChooseWithProbability(weights, random);
            }).ToArray();
        }
        
        private static bool ChooseWithInternal(int[] weights, int total, RandomBase random, out int selectedIndex)
        {
            // selectedIndex stays 0 whenever the method returns false, so callers must check the
            // return value before using it.
            selectedIndex = 0;
            var list = new List<int>(weights);
            
            var sum = weights.Sum();
            // A filler weight tops the list up to total and stands for no selection. Example:
            // weights {20, 30} with total 100 become {20, 30, 50}, and picking index 2 returns
            // false. If the weights already reach or exceed total, no filler is added and only
            // their relative sizes matter.
            if (sum < total)
            {
                list.Add(total - sum);
            }

            var chosen = GameUtils.ChooseWithProbability(list.ToArray(), random);
            if (chosen < weights.Length)
            {
                selectedIndex = chosen;
                return true;
            }

            return false;
        }

        /// <summary>
        /// weightsの各要素を確率に、選択された要素を返す。
        /// </summary>
        /// <param name="weights">選択確率</param>
        /// <param name="random"></param>
        /// <param name="selectedIndex"></param>
        /// <returns></returns>
        public static bool ChooseWithPercent(int[] weights, RandomBase random, out int selectedIndex)
        {
            return ChooseWithInternal(weights, 100, random, out selectedIndex);
        }
        
        /// <summary>
        /// weightsの各要素を万分率に、選択された要素を返す。
        /// </summary>
        /// <param name="weights">選択確率</param>
        /// <param name="random"></param>
        /// <param name="selectedIndex"></param>
        /// <returns></returns>
        public static bool ChooseWithPermyriad(int[] weights, RandomBase random, out int selectedIndex)
        {
            return ChooseWithInternal(weights, 10000, random, out selectedIndex);
        }

        /// <summary>
        /// 配列から等確率にn個要素を返す。nが0なら空配列が返る
        /// </summary>
        /// <param name="array"></param>
        /// <param name="n"></param>
        /// <param name="random"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T[] ChooseN<T>(T[] array, int n, RandomBase random)
        {
            Assert.IsTrue(n <= array.Length);
            var result = new T[n];
            // The pool is a copy, so the caller's array is left unchanged.
            var pool = array.ToArray();
            for (var i = 0; i < n; ++i)
            {
                // Partial Fisher-Yates: position i takes a random element from index i onwards,
                // and the slot it came from receives pool[i], so no input position is picked
                // twice; equal values in the input can still both appear.
                var j = random.Next(i, pool.Length);
                result[i] = pool[j];
                pool[j] = pool[i];
            }

            return result;
        }
        
        /// <summary>
        /// ２つ一組に配列を解釈。前要素を要素として、次要素を確率として１つ要素を返す。いずれか定まらない場合null
        /// </summary>
        /// <param name="candidates">２つセットの対の集合</param>
        /// <param name="random"></param>
        /// <returns></returns>
        public static int? ChooseWithCandidates(int[] candidates, RandomBase random)
        {
            if (candidates == null || candidates.Length == 0)
            {
                return null;
            }
            var itemIds = new List<int>();
            var chances = new List<int>();
            // Entries are read as (id, percent) pairs and a trailing unpaired value is ignored.
            // Example: {5, 30, 7, 20} gives ids {5, 7} and chances {30, 20}, leaving 50 percent
            // for null.
            for(var i = 0; i < candidates.Length; i += 2) 
            {
                if (i + 1 >= candidates.Length)
                {
                    break;
                }
                itemIds.Add(candidates[i]);
                chances.Add(candidates[i + 1]);
            }
            // A single-element array has no complete pair and ends here with null.
            if (itemIds.Count == 0)
            {
                return null;
            }

            int selectedIndex;
            if (ChooseWithPercent(chances.ToArray(), random, out selectedIndex))
            {
                if (0 <= selectedIndex && selectedIndex < itemIds.Count)
                {
                    return itemIds[selectedIndex];
                }
            }

            return null;
        }

        public static int RandomRange(int minInclusive, int maxInclusive, RandomBase random)
        {
            // If maxInclusive is below minInclusive, high is raised to low and the result is
            // always low, e.g. RandomRange(5, 3, r) returns 5.
            var low = minInclusive;
            var high = Math.Max(low, maxInclusive);
            return random.Next(low, high + 1);
        }

        public static int RandomRange(int minInclusive, int maxInclusive, System.Random random)
        {
            // System.Random.Next excludes its upper bound, hence the + 1.
            var low = minInclusive;
            var high = Math.Max(low, maxInclusive);
            return random.Next(low, high + 1);
        }

        public static int TemporaryRandomRange(int minInclusive, int maxInclusive)
        {
            var low = minInclusive;
            var high = Math.Max(low, maxInclusive);
            // UnityEngine.Random.Range with int arguments excludes the maximum, hence high + 1;
            // this draws from Unity's global generator, not a passed-in one.
            return UnityEngine.Random.Range(low, high + 1);
        }
        
        public static int TemporaryRandom(int maxExclusive)
        {
            // A maxExclusive of 0 or less makes the inclusive maximum negative, which
            // TemporaryRandomRange raises to 0, so the call returns 0.
            return TemporaryRandomRange(0, maxExclusive - 1);
        }

        public static float Sq(float x) { return x * x; }

        public static float Dot2Size(int dots)
        {
            return Config.ActualMapChipSize * dots / 40f;
        }

        public static float GetCameraOffsetY()
        {
            // The debug offset is scaled by the chip-size ratio and negated, then the ad-banner
            // offset is subtracted; e.g. an offset of 20 with chip size 0.4 gives -0.2 minus the
            // banner value.
            return -DebugConfig.CameraOffsetY * (Config.ActualMapChipSize / 40f) - Config.CameraOffsetYForAdBanner;
        }

        public static Vector3 GetCameraOffset()
        {
            return new Vector3(0.0f, GetCameraOffsetY(), 0.0f);
        }
        
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t, float z)
        {
            // x and y are interpolated between a and b, while z is taken from the argument as
            // given.
            return new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), z);
        }
        
        public static float Distance2D(Vector3 a, Vector3 b)
        {
            // z is ignored, so objects at different depths can be at distance 0.
            return Vector2.Distance(new Vector2(a.x, a.y), new Vector2(b.x, b.y));
        }

        public static Tuple<Loc[], Dir> CalcFrontQuad(Loc srcQuadLoc, Loc dstLoc)
        {
            var srcQuad = srcQuadLoc.Quad();
            
            // dstLoc に最も近いマス
            var nearestLoc = dstLoc.NearestLoc(srcQuad);
            
            // nearestLoc から dstLoc へ向く方向
            var toward = nearestLoc.Toward(dstLoc);

            // 対角の場合
            if (toward.IsDiagonal())
            {
                // A diagonal approach is served by nearestLoc alone, so callers receive one or two
                // cells.
                return Tuple.Create(new[] {nearestLoc}, toward);
            }

            // 左右チェック。両方成立したら・・・　でも、とればいいか
            var front = new[] {nearestLoc.Forward(toward.Right()), nearestLoc.Forward(toward.Left())}
                .First(l => Array.IndexOf(srcQuad, l) != -1);

            return Tuple.Create(new[] {nearestLoc, front}, toward);
        }

        /// <summary>
        /// SpriteStudio Assetを生成
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static GameObject CreateSpriteStudioGameObject(Transform parent, string path)
        {
            return CreateSpriteStudioGameObject(parent, path, Vector3.zero);
        }

        /// <summary>
        /// SpriteStudio Assetを生成
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="path"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public static GameObject CreateSpriteStudioGameObject(Transform parent, string path, Vector3 position)
        {
            var asset = AssetBundleAssetLoader.Load<GameObject>(path);
            if (asset == null)
            {
                Assert.Fail("prefab not found: path:{0}", path);
            }

            var obj = UnityEngine.Object.Instantiate(asset);

            // SetParent keeps the world placement, then local scale and world position are
            // overwritten, so the object ends at position in world space with the SpriteStudio
            // scale relative to the parent.
            obj.transform.SetParent(parent);
            obj.transform.localScale = GetSpriteStudioScale();
            obj.transform.position = position;
            return obj;
        }

        public static void DisplayRandomState(RandomBase random, string caption = "")
        {
            var state = new byte[random.StateLength];
            random.SaveState(state, 0);
        }
        
        public static Tuple<char[,], Loc> TrimMargin(this char[,] map) // 開始位置
        {
            var row = map.GetLength(0);
            var col = map.GetLength(1);

            var rowMin = int.MaxValue;
            var rowMax = 0;
            var colMin = int.MaxValue;
            var colMax = 0;
            
            // Collects the bounding box of every cell that is not '#'. Example: in a 5 by 5 map
            // whose only such cells are (1,2) and (3,3), rows 1..3 and columns 2..3 give a 3 by 2
            // result and offset Loc(1, 2).
            for (var i = 0; i < row; ++i)
            {
                for (var j = 0; j < col; ++j)
                {
                    if (map[i, j] != '#')
                    {
                        rowMin = Math.Min(rowMin, i);
                        rowMax = Math.Max(rowMax, i);
                        colMin = Math.Min(colMin, j);
                        colMax = Math.Max(colMax, j);
                    }
                }
            }

            var rowNew = rowMax - rowMin + 1;
            var colNew = colMax - colMin + 1;
            var result = new char[rowNew, colNew];
            for (var i = 0; i < rowNew; ++i)
            {
                for (var j = 0; j < colNew; ++j)
                {
                    result[i, j] = map[i + rowMin, j + colMin];
                }
            }
            // The returned Loc is the top-left of the kept region in the input's coordinates, so
            // adding it to a cell of the result gives that cell's original position.
            return Tuple.Create(result, new Loc(rowMin, colMin));
        }
                
        public static char[,] WithMargin(this char[,] map, int marginRow, int marginCol)
        {
            var row = map.GetLength(0);
            var col = map.GetLength(1);
            // The new array is filled with '#' and the map is copied into its centre; a 3 by 4 map
            // with margins 2 and 1 becomes 7 by 6.
            var result = CreateArray2D(row + marginRow * 2, col + marginCol * 2, '#');

            for (var i = 0; i < row; ++i)
            {
                for (var j = 0; j < col; ++j)
                {
                    result[i + marginRow, j + marginCol] = map[i, j];
                }
            }

            return result;
        }
        
        public static T[] ExceptWith<T>(T[] xs, IEnumerable<T> other) where T : IEquatable<T>
        {
            // Going through a HashSet drops duplicates from xs, and the order of the result is not
            // guaranteed to follow xs.
            var hashSet = new HashSet<T>(xs);
            hashSet.ExceptWith(other);
            return hashSet.ToArray();
        }
        
        public static T[] ExceptWith<T>(this T[] xs, IEnumerable<T> other1, IEnumerable<T> other2) where T : IEquatable<T>
        {
            var hashSet = new HashSet<T>(xs);
            hashSet.ExceptWith(other1);
            hashSet.ExceptWith(other2);
            return hashSet.ToArray();
        }

        public static IEnumerator DelayThen(float secondsDelay, Func<IEnumerator> cont)
        {
            yield return new WaitForSeconds(secondsDelay);
            // cont is invoked only after the wait, so any setup it does happens late; yielding its
            // enumerator makes Unity run it as a nested coroutine.
            yield return cont();
        }
        
        public static IEnumerator DelayThen(float secondsDelay, System.Action action)
        {
            yield return new WaitForSeconds(secondsDelay);
            action();
        }

        /// <summary>
        /// ターゲットがプレイヤーの場合、必要に応じてアクターの方へ向かせる。
        /// </summary>
        /// <param name="target"></param>
        /// <param name="actor"></param>
        /// <param name="sys"></param>
        public static void TurnAroundTargetIfNeeded(CharacterBase target, CharacterBase actor, MainSystem sys)
        {
            Assert.IsNotNull(target);
            Assert.IsNotNull(actor);
            
            // Nothing happens when actor and target are the same, or when the target is not a
            // Player.
            if (actor == target)
            {
                return;
            }

            if (target is Player p)
            {
                if (target.IsStatus(StatusType.BoatMount))
                {
                    // 乗ってる時は回さない
                    return;
                }

                var existsEnemy = sys.ExistsEnemy(target.Front());
                if (existsEnemy)
                {
                    // 前方に敵がいる場合は回さない
                    return;
                }

                target.TurnAround(actor);
            }
        }

        public static bool IsMetalBody(this CharacterBase character)
        {
            // Only an Enemy with either metal flag counts; any character that is not an Enemy
            // returns false.
            return character is Enemy e && (e.IsMetalKingSlime || e.IsMetalSlime);
        }

        /// <summary>
        /// マスタデータ用のちからの書き換え挙動から変換
        /// </summary>
        /// <param name="masterValue"></param>
        /// <returns></returns>
        public static BlastDamageType ConvertBlastDamageType(int masterValue)
        {
            // Only 0 selects Hp1; 1 and every other value, including unknown ones, fall back to
            // HpHalf.
            switch (masterValue)
            {
                case 0: return BlastDamageType.Hp1;
                case 1: return BlastDamageType.HpHalf;
                default: return BlastDamageType.HpHalf;
            }
        }
    }
}
