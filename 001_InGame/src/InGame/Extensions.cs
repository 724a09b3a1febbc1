using System;
using System.Collections.Generic;
using System.Linq;
using WelneLio.Randoms;

namespace InGame {
	/// <summary>
	/// 独自で作成したメソッドの拡張用Class
	/// </summary>
	public static class Extensions {
		/// <summary>
		/// 対象indexに要素が無い場合にエラーにならないようにdefaultValueを使う
		/// （Arrayのサイズが違うものからも値が取得できる）
		/// </summary>
		/// <typeparam name="T">class</typeparam>
		/// <param name="ary">この拡張メソッドを呼び出すインスタンス</param>
		/// <param name="index">取得するindex</param>
		/// <param name="defaultValue">indexが範囲外の場合に返す値</param>
		/// <returns>指定したindexの値、又はdefaultValue</returns>
		public static T SafeGet<T>(this T[] ary, int index, T defaultValue = default(T)) {
			if (ary == null) {
				return defaultValue;
			}
			// A null array or any out-of-range index, negative ones included, returns defaultValue
			// instead of throwing.
			return (0 <= index && index < ary.Length) ? ary[index] : defaultValue;
		}

		/// <summary>
		/// 2次元配列の全要素を指定の値に変更する
		/// </summary>
		/// <typeparam name="T">Arrayの型</typeparam>
		/// <param name="ary">Array</param>
		/// <param name="value">xとyの全要素に収める値</param>
		public static void Fill<T>(this T[,] ary, T value) {
			int xs = ary.GetLength(0);
			int ys = ary.GetLength(1);
			for(int i = 0; i < xs; ++i) {
				for(int j = 0; j < ys; ++j) {
					ary[i, j] = value;
				}
			}
		}

		/// <summary>
		/// 配列からシャッフルせず1つランダムに選ぶ
		/// </summary>
		/// <typeparam name="T">コレクションの型</typeparam>
		/// <param name="ary">配列</param>
		/// <param name="random">ランダムシード</param>
		/// <returns></returns>
		public static T Choose<T>(this T[] ary, RandomBase random) {
			Assert.IsTrue(ary.Length > 0);
			// An empty array makes random.Next(0) be called, and the assert only logs in ASSERT
			// builds.
			return ary[random.Next(ary.Length)];
		}

		/// <summary>
		/// コレクションからランダムで1つ選択する。
		/// </summary>
		/// <typeparam name="T">コレクションの型</typeparam>
		/// <param name="list">IList</param>
		/// <param name="random">ランダムシード</param>
		public static T Choose<T>(this IList<T> list, RandomBase random) {
			Assert.IsTrue(list.Count > 0);
			return list[random.Next(list.Count)];
		}

		/// <summary>
		/// 1次元配列のcloneを返す
		/// </summary>
		/// <typeparam name="T">配列の型</typeparam>
		/// <param name="ary">cloneする1次元配列</param>
		/// <returns>cloneした配列</returns>
		public static T[] Copy<T>(this T[] ary) {
			// Clone is shallow, so with reference types the copy shares the same element objects.
			return (T[])ary.Clone();
		}
		/// <summary>
		/// 2次元配列のcloneを返す
		/// </summary>
		/// <typeparam name="T">配列の型</typeparam>
		/// <param name="ary2D">cloneする2次元配列</param>
		/// <returns>cloneした2次元配列</returns>
		public static T[,] Copy<T>(this T[,] ary2D) {
			return (T[,])ary2D.Clone();
		}
		/// <summary>
		/// 行と列を指定して、配列の指定した場所から指定した行数・列数を切り取って別の配列を返す
		/// </summary>
		/// <typeparam name="T">配列の型</typeparam>
		/// <param name="ary">切り取る前の2次元配列</param>
		/// <param name="r">配列を切り取る位置の行数</param>
		/// <param name="c">配列を切り取る位置の列数</param>
		/// <param name="rows">切り取る行数</param>
		/// <param name="cols">切り取る列数</param>
		/// <returns>指定した行数・列数で切り取った2次元配列</returns>
		public static T[,] PartialCopy<T>(this T[,] ary, int r, int c, int rows, int cols) {
			// The first dimension is indexed by row (y) and the second by column (x), even though
			// the variable names suggest the opposite.
			var texCols = ary.GetLength(0);
			var texRows = ary.GetLength(1);
			var ret = new T[rows, cols];
			for(var i = 0; i < rows; ++i) {
				for(var j = 0; j < cols; ++j) {
					var y = r + i;
					var x = c + j;
					// Cells outside the source keep default(T); for example, copying 3 by 3 from
					// (-1, -1) fills only the lower-right 2 by 2.
					if(0 <= y && y < texCols && 0 <= x && x < texRows) {
						ret[i, j] = ary[y, x];
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// 改行コードで区切った配列を返す（string.Splitで間に空文字列が入るのを回避する）
		/// </summary>
		/// <param name="s">複数行ある文字列</param>
		/// <returns>改行コードで区切った配列</returns>
		/// <remarks>改行コードで区切るとその間が空文字でSplit扱いで区切るのを回避する</remarks>
		public static string[] SplitLines(this string s) {
			// Splitting on "\r\n" before "\n" keeps CRLF text from producing an empty entry
			// between \r and \n, but blank lines still give empty strings.
			return s.Split(_newlines, StringSplitOptions.None);
		}

		/// <summary>
		/// 関数の値を指定回数IEnumerableにして返すイテレーター
		/// Enumerable.Repeatと異なり、毎回関数fnを呼び出す
		/// </summary>
		/// <typeparam name="T">任意の型</typeparam>
		/// <param name="n">呼び出し回数</param>
		/// <param name="fn">関数fn</param>
		public static IEnumerable<T> RepeatFunc<T>(this int n, Func<T> fn) {
			for (int i = 0; i < n; ++i) {
				// Being lazy, fn runs again on each enumeration, not once per call.
				yield return fn();
			}
		}

		/// <summary>
		/// リストから最後の値を取得して削除する
		/// </summary>
		/// <typeparam name="T">リスト</typeparam>
		/// <param name="list">List</param>
		/// <returns>最後の値</returns>
		public static T Pop<T>(this List<T> list) {
			Assert.IsTrue(list.Count > 0);
			var ret = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
			return ret;
		}

		/// <summary>
		/// キーが存在しない値を取得しようとしても、デフォルト値を返す
		/// キーを指定して値を取得する時、対象キーが存在しない時のTryGetValueメソッド
		/// </summary>
		/// <typeparam name="TKey">Key</typeparam>
		/// <typeparam name="TValue">Value</typeparam>
		/// <param name="dict">IDictionary</param>
		/// <param name="key">Key</param>
		/// <param name="defaultValue">対象Keyが存在しない場合に返すValue</param>
		/// <returns>対象KeyのValue</returns>
		public static TValue GetOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue defaultValue = default(TValue)) {
			TValue ret;
			if (dict.TryGetValue(key, out ret)) {
				return ret;
			}
			else {
				return defaultValue;
			}
		}

		/// <summary>
		/// selectorの値が重複する要素を除いたIEnumerableを返す
		/// </summary>
		/// <typeparam name="T">要素の型</typeparam>
		/// <typeparam name="U">重複判定に使う値の型</typeparam>
		/// <param name="xs">IEnumerable</param>
		/// <param name="selector">重複判定に使う値を選択する関数</param>
		/// <remarks>
		/// selectorの値が既に出現した要素は返さず、最初に出現した要素のみ返す
		/// </remarks>
		public static IEnumerable<T> DistinctBy<T, U>(this IEnumerable<T> xs, Func<T, U> selector) {
			var used = new HashSet<U>();
			foreach (var e in xs) {
				// HashSet.Add returns false for an element already seen, so the first element with
				// each key wins and order is kept.
				if (used.Add(selector(e))) {
					yield return e;
				}
			}
		}

		/// <summary>
		/// 判定関数が成立した要素の配列と成立しなかった要素の配列の、2つの配列を返す
		/// </summary>
		/// <typeparam name="T">型</typeparam>
		/// <param name="xs">判定を行うIEnumerable</param>
		/// <param name="pred">判定関数</param>
		/// <returns>判定関数が成立した要素の配列と成立しなかった要素の配列</returns>
		public static Tuple<T[], T[]> Partition<T>(this IEnumerable<T> xs, Predicate<T> pred) {
			List<T> ls = new List<T>(), rs = new List<T>();
			foreach (T e in xs) {
				if (pred(e)) {
					ls.Add(e);
				}
				else {
					rs.Add(e);
				}
			}
			return Tuple.Create(ls.ToArray(), rs.ToArray());
		}

		/// <summary>
		/// IEnumerableが渡された時に全要素の比較で、keyの値が一番小さい要素を返す
		/// </summary>
		/// <typeparam name="T">型</typeparam>
		/// <param name="xs">要素の比較を行うEnumerable</param>
		/// <param name="key">小さい値を比較するために使われる関数</param>
		/// <returns>keyの値が一番小さかった要素</returns>
		public static T MinBy<T, U>(this IEnumerable<T> xs, Func<T, U> key) where U : IComparable<U> {
			// On ties b replaces a, so the last smallest element is returned; an empty sequence
			// throws from Aggregate.
			return xs.Aggregate((a, b) => key(a).CompareTo(key(b)) >= 0 ? b : a);
		}

		/// <summary>
		/// IEnumerableが渡された時に全要素の比較で、keyの値が一番大きい要素を返す
		/// </summary>
		/// <typeparam name="T">型</typeparam>
		/// <param name="xs">要素の比較を行うEnumerable</param>
		/// <param name="key">大きい値を比較するために使われる関数</param>
		/// <returns>keyの値が一番大きかった要素</returns>
		public static T MaxBy<T, U>(this IEnumerable<T> xs, Func<T, U> key) where U : IComparable<U> {
			// On ties the later element wins here too; key is evaluated twice per comparison.
			return xs.Aggregate((a, b) => key(a).CompareTo(key(b)) <= 0 ? b : a);
		}

		/// <summary>
		/// nullを除いた要素の配列を返す
		/// </summary>
		/// <typeparam name="T">要素の型</typeparam>
		/// <param name="xs">要素一覧</param>
		/// <returns>nullを含まない要素の配列</returns>
		public static T[] CollectNotNull<T>(this IEnumerable<T> xs) {
			return xs.Where(e => e != null).ToArray();
		}

		/// <summary>
		/// <see cref="Enum"/>.HasFlagの代替実装
		/// 型が異なる場合はArgumentExceptionを投げる
		/// </summary>
		/// <param name="self">Enumのthis引数</param>
		/// <param name="value">判定したい値</param>
		/// <returns>valueのフラグがすべて立っていればtrue</returns>
		public static bool HasFlag(this Enum self, Enum value) {
			if (self.GetType() != value.GetType()) {
				throw new ArgumentException("対象の型が違う " + self.GetType() + " : " + value.GetType());
			}
			// ToUInt64 throws for enums with negative values; an all-zero value always returns
			// true.
			var us = Convert.ToUInt64(self);
			var uv = Convert.ToUInt64(value);
			return (us & uv) == uv;
		}

		/// <summary>
		/// 改行コード
		/// </summary>
		private static readonly string[] _newlines = new[] { "\r\n", "\n" };
	}
}
