/*
 * Editor-only logging wrappers over Unity's Debug. `[Conditional("UNITY_EDITOR")]` removes each
 * call, including evaluation of its arguments, wherever that symbol is undefined.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace InGame
{
	/// <summary>
	/// デバック用のログ
	/// </summary>
	public static class DLog
	{
		/// <summary>
		/// ログ
		/// </summary>
		[Conditional("UNITY_EDITOR")]
		public static void D(string format, params object[] args)
		{
			// E and W format with String.Format before logging, while D passes the format and
			// arguments to LogFormat.
			Debug.LogFormat(format, args);
		}

		/// <summary>
		/// エラー
		/// </summary>
		[Conditional("UNITY_EDITOR")]
		public static void E(string format, params object[] args)
		{
			Debug.LogError(String.Format(format, args));
		}

		/// <summary>
		/// 警告
		/// </summary>
		[Conditional("UNITY_EDITOR")]
		public static void W(string format, params object[] args)
		{
			Debug.LogWarning(String.Format(format, args));
		}
	}
}
