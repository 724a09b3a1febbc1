/*
 * Maps the app's ClientPlatformType values to the store names Unity IAP expects and to the
 * platform the app is running on, and picks the entry for the current platform from a per-platform
 * id list.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

namespace BrateVo.DotRike
{
	/// <summary>
	/// ClientPlatformTypeのユーティリティクラス
	/// </summary>
	public static class ClientPlatformTypeExtensions
	{
		/// <summary>
		/// ClientPlatformTypeを取得
		/// </summary>
		/// <param name="clientPlatformType">プラットフォームタイプ</param>
		/// <returns>OSごとに返すunityPlatformName文字列</returns>
		public static string ToUnityPlatformName(this ClientPlatformType clientPlatformType)
		{
			// Only the App Store and Google Play map to a store name; any other type yields null.
			switch (clientPlatformType)
			{
				case ClientPlatformType.AppStore:
					return AppleAppStore.Name;
				case ClientPlatformType.Google:
					return GooglePlay.Name;
				default:
					return null;
			}
		}

		
		/// <summary>
		/// 現在のOSのプラットフォームタイプを返す
		/// </summary>
		public static ClientPlatformType CurrentPlatformType
		{
			get
			{
				switch (Application.platform)
				{
					case RuntimePlatform.Android:
						return ClientPlatformType.Google;
					case RuntimePlatform.IPhonePlayer:
						return ClientPlatformType.AppStore;
					case RuntimePlatform.WebGLPlayer:
						return ClientPlatformType.WindowsStore;
					default:
						// Any runtime other than Android, iPhone or WebGL, including the editor,
						// falls into this case.
						return ClientPlatformType.MacAppStore;
				}
			}
		}

		/// <summary>
		/// プラットフォームIDを返す
		/// </summary>
		/// <param name="platformIds">OSごとのプラットフォームID</param>
		/// <returns>プラットフォームID</returns>
		public static string CurrentPlatformId(this PlatformId[] platformIds)
		{
			if (platformIds == null)
				return null;
			// Returns the first entry whose platform matches; a null array or no match gives null.
			var id = platformIds.FirstOrDefault(x => x.Platform == CurrentPlatformType);
			if (id == null)
				return null;
			return id.ItemId;
		}
	}
}
