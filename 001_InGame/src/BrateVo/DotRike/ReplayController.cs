using GeneratedCommon.Tasks;
using System.Threading.Tasks;

namespace BrateVo.DotRike
{
    public class ReplayController
	{
		private SocialController _socialController;

		/// <summary>
		/// キャプチャーが可能かどうかを取得する。
		/// </summary>
		public Task<bool> IsAvailableAsync()
		{
			return _socialController.AuthAsync().OnSuccess(() =>
			{
#if UNITY_ANDROID
				return GooglePlayGames.PlayGamesPlatform.Instance.Video.IsCaptureSupported();
#else
				return false;
#endif
			});
		}

		/// <summary>
		/// キャプチャー中かどうかを取得する。
		/// </summary>
		public bool IsRecordingAvailable
        {
			get
			{
#if UNITY_ANDROID
				return false;
#else
				return false;
#endif
			}
		}

		public ReplayController(SocialController socialController)
        {
			_socialController = socialController;
        }

		/// <summary>
		/// キャプチャーを開始する。
		/// </summary>
		public Task<string> StartRecordingAsync()
        {
			return Task.FromResult(string.Empty);
		}

		/// <summary>
		/// キャプチャーのオーバーレイ表示をする。
		/// </summary>
		public Task<string> AndroidShowCaptureOverlayAsync()
		{
			return IsAvailableAsync().OnSuccessWithTask(isAvailable =>
				{
					if (isAvailable)
					{
						var tcs = new TaskCompletionSource<string>();
						GooglePlayGames.PlayGamesPlatform.Instance.Video.IsCaptureAvailable(GooglePlayGames.BasicApi.VideoCaptureMode.File, (status, isCaptureSupported) =>
						{
							if (GooglePlayGames.BasicApi.CommonTypesUtil.StatusIsSuccess(status))
							{
								if (isCaptureSupported)
								{
									GooglePlayGames.PlayGamesPlatform.Instance.Video.ShowCaptureOverlay();
								}
								tcs.TrySetResult(string.Empty);
							}
							else
							{
								tcs.TrySetResult($"Error: {status}");
							}
						});
						return tcs.Task;
					}
					return Task.FromResult(string.Empty);
				});
		}

		/// <summary>
		/// キャプチャーを終了する。
		/// </summary>
		public Task<string> StopRecordingAsync()
        {
			return Task.FromResult(string.Empty);
		}

		/// <summary>
		/// キャプチャーをプレビューで再生する。
		/// </summary>
		public bool Preview()
        {
			return false;
		}

		/// <summary>
		/// キャプチャーを破棄する。
		/// </summary>
		public bool Discard()
		{
			return true;
		}
	}
}
