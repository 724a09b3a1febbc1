using UnityEngine;

namespace InGame {
	/// <summary>
	/// 実行時チェック用のClass
	/// </summary>
	public static class Assert {
		/// <summary>
		/// trueであることを調べる
		/// </summary>
		/// <param name="b">検査対象</param>
		public static void IsTrue(bool b) {
#if ASSERT
			if (!b) {
				Debug.LogError("Assert: NOT TRUE");
			}
#endif
		}

		/// <summary>
		/// falseであることを調べる
		/// </summary>
		/// <param name="b">検査対象</param>
		public static void IsFalse(bool b) {
#if ASSERT
			if (b) {
				Debug.LogError("Assert: NOT FALSE");
			}
#endif
		}

		/// <summary>
		/// nullであることを調べる
		/// </summary>
		/// <param name="obj">検査対象</param>
		public static void IsNull(object obj) {
#if ASSERT
			if (obj != null) {
				Debug.LogError("Assert: NOT NULL");
			}
#endif
		}

		/// <summary>
		/// nullでないことを調べる
		/// </summary>
		/// <param name="obj">検査対象</param>
		public static void IsNotNull(object obj) {
#if ASSERT
			if (obj == null) {
				Debug.LogError("Assert: IS NULL");
			}
#endif
		}

		/// <summary>
		/// nullでないことを調べる
		/// 引数付き
		/// </summary>
		/// <param name="obj">検査対象</param>
		/// <param name="format">書式</param>
		/// <param name="args">引数</param>
		public static void IsNotNull(object obj, string format, params object[] args) {
#if ASSERT
			if (obj == null) {
				var message = string.Format(format, args);
				Debug.LogErrorFormat("Assert: IS NULL - {0}", message);
			}
#endif
		}

		/// <summary>
		/// 失敗した場合のデバッグログ出力
		/// </summary>
		public static void Fail() {
#if ASSERT
			Debug.LogError("Assert: FAIL");
#endif
		}

		/// <summary>
		/// 失敗した場合のデバッグログ出力
		/// 引数付き
		/// </summary>
		/// <param name="format">書式</param>
		/// <param name="args">引数</param>
		public static void Fail(string format, params object[] args) {
#if ASSERT
			var message = string.Format(format, args);
			Debug.LogErrorFormat("Assert: FAIL - {0}", message);
#endif
		}
	}
}
