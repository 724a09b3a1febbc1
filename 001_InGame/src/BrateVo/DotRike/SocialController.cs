using BrateVo.DotRike.Game;
using System;
using System.Threading.Tasks;
using TaskNavigation;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using GooglePlayGames;
using GeneratedCommon.Tasks;
using UnityEngine.SocialPlatforms;

namespace BrateVo.DotRike
{
    /// <summary>
    /// ソーシャルコントローラーを提供するクラス。
    /// </summary>
    public class SocialController
    {
        private readonly GameModel _game;
        private readonly DialogGroup _dialogGroup;
        private TaskCompletionSource<object> _tcs;

        /// <summary>
		/// サインインしているかどうか。
		/// </summary>
		private bool IsSignIn
        {
            get { return _game.OptionModel.IsSignin; }
        }

        /// <summary>
		/// ソーシャル機能を使用できるように認証されているかどうか。
		/// </summary>
		private bool IsAuthenticated
        {
            get { return Social.localUser.authenticated; }
        }

        public SocialController(GameModel game, DialogGroup dialogGroup)
        {
            _game = game;
            _dialogGroup = dialogGroup;
        }


        /// <summary>
		/// サインイン状態にする。
		/// ローカルieにソーシャル機能のサインインに失敗しても設定はサインイン状態に変わる。
		/// </summary>
		/// <returns><c>true</c>, ソーシャル機能のサインインに成功したとき, <c>false</c> 失敗したとき.</returns>
		public Task<bool> SignIn(bool isForce = false)
        {
            if (IsSignIn || isForce)
            {
                return AuthAsync(isForce).Then(_ =>
                {
                    _game.OptionModel.IsSignin = IsAuthenticated;
                    _game.OptionModel.SaveClientConfig();
                    return IsAuthenticated;
                });
            }
            return Task.FromResult(false);
        }

        /// <summary>
        /// ソーシャルIDを認証する。通常は直接呼び出す必要はない。
        /// </summary>
        /// <returns>認証できたかどうか</returns>
        public Task AuthAsync(bool showError = true)
        {
			ConditionalDebug.Log("AuthAsync " + IsAuthenticated);
			if (IsAuthenticated)
            {
                return Task.CompletedTask;
            }

            if (_tcs != null)
            {
                _tcs.TrySetCanceled();
            }
            _tcs = new TaskCompletionSource<object>();
            var tcs = _tcs;

			var spdIdle = WelneLio.TaskHelper.DelayFrame(30 * 60);

			Social.localUser.Authenticate((bool r, String error) =>
            {
                if (r)
                {
					ConditionalDebug.Log("Authenticated, checking achievements name=" + Social.localUser.userName + " id=" + Social.localUser.id);
                    tcs.TrySetResult(null);

                }
                else
                {
                    ConditionalDebug.Log("Failed to authenticate:" + error);
                    tcs.TrySetResult(null);

                    if (showError)
                    {
                        string message = TermDefinition.SocialController.FailedAuthenticate;
                        _dialogGroup.ShowAsync(message).FireAndForget();
                    }
                }
            });

			return Task.WhenAny(spdIdle, tcs.Task).Then(_ => { tcs.TrySetCanceled(); });

        }

        /// <summary>
        /// サインアウト状態にする。
        /// ローカルIDもサインアウト状態に変わる。
        /// </summary>
        /// <returns><c>true</c>, ソーシャル機能のサインアウトに成功したとき, <c>false</c> 失敗したとき.</returns>
        public Task SignOutAsync()
        {
			try
			{
#if UNITY_ANDROID
				((PlayGamesPlatform)Social.Active).SignOut();
#endif
			}
			catch (Exception e)
			{
				return Task.FromException(e);
			}
			_game.OptionModel.IsSignin = false;
			_game.OptionModel.SaveClientConfig();
			return Task.CompletedTask;
        }

        /// <summary>
		/// ゲームセンターのリーダーボードを表示する。
		/// </summary>
		public void ShowLeaderboardUI()
        {
            AuthAsync().OnSuccess(() =>
            {
                Social.ShowLeaderboardUI();
                WelneLio.TaskHelper.DelayFrame(2).OnSuccess(() =>
                {
					// ゲームセンターログイン失敗時
					if (!IsAuthenticated)
                    {
                        _game.OptionModel.IsSignin = false;

						_game.OptionModel.SaveClientConfig();
                    }
                }).FireAndForget();
            }).FireAndForget();
        }

        /// <summary>
        /// レポートスコアを行う。
        /// </summary>
        /// <returns>リザルトを送信できたかどうか</returns>
		public Task ReportScoreAsync(string leaderboardID, long score)
        {
			ConditionalDebug.Log("ReportScoreAsync " + leaderboardID + " score=" + score);
			if (!IsSignIn)
            {
                return Task.CompletedTask;
            }
            if (string.IsNullOrEmpty(leaderboardID))
            {
                return Task.CompletedTask;
            }
            return AuthAsync().OnSuccessWithTask(() =>
            {
				ConditionalDebug.Log("スコア " + score + " を次の Leaderboard に報告します。" + leaderboardID);
				var tcs = new TaskCompletionSource<object>();
                Social.ReportScore(score, leaderboardID, success =>
                {
					ConditionalDebug.Log((success ? "スコア報告は成功しました" : "スコア報告は失敗しました"));
					tcs.TrySetResult(null);
                });
                return tcs.Task;
            });
        }

        public void ReportDungeonResult(System.Collections.Generic.IEnumerable<AdventureResult> results)
        {
            foreach (var result in results)
            {
                ReportDungeonResult(result);
            }
        }

        public void ReportDungeonResult(AdventureResult result)
        {
            var dungeonMaster = result.DungeonMaster;
            //ターンアタッククリアした場合リーダーボードへ記録
            if (result.IsBoosted == false &&
                ((dungeonMaster.IsTimeAttack &&
                  result.ResultType == DungeonResultType.Clear) ||
                 (!dungeonMaster.IsTimeAttack &&
                  result.ResultType.IsNormalResult())))
            {
                var id = dungeonMaster.LeaderboardIds.CurrentPlatformId();
                if (!string.IsNullOrEmpty(id))
                {
                    int value;
                    if (dungeonMaster.DungeonType == DungeonType.Stage)
                    {
                        if (UnityEngine.Application.platform == RuntimePlatform.Android)
                        {
                            value = result.ElapsedSeconds * 1000;
                        }
                        else
                        {
                            value = result.ElapsedSeconds;
                        }
                    }
                    else
                    {
                        value = result.Score;

                    }
                    ReportScoreAsync(id, value);
                }
            }
            //ダンジョンクリアしたときトロフィーへ記録
            if (result.ResultType == DungeonResultType.Clear)
            {
                var id = dungeonMaster.AchievementIds.CurrentPlatformId();
                if (!string.IsNullOrEmpty(id))
                {
                    ReportProgressAsync(id);
                }
            }
        }

        /// <summary>
        /// ゲームセンターのアチーブメントを表示する。
        /// </summary>
        public void ShowAchievementsUI()
        {
            AuthAsync().OnSuccess(() =>
            {
                Social.ShowAchievementsUI();
				WelneLio.TaskHelper.DelayFrame(2).OnSuccess(() =>
				{
                    // ゲームセンターログイン失敗時
                    if (!IsAuthenticated)
                    {
                        _game.OptionModel.IsSignin = false;

						_game.OptionModel.SaveClientConfig();
                    }
                }).FireAndForget();
            }).FireAndForget();
        }

        /// <summary>
        /// レポートプログレスを行う。
        /// </summary>
        /// <returns>リザルトを送信できたかどうか</returns>
        /// <param name="achievementID">Achievement の識別文字列</param>
        public Task ReportProgressAsync(string achievementID)
        {
            if (!IsSignIn)
            {
                return Task.CompletedTask;
            }
			ConditionalDebug.Log("ReportProgressAsync " + achievementID);
			if (string.IsNullOrEmpty(achievementID))
            {
                return Task.CompletedTask;
            }

            return AuthAsync().OnSuccessWithTask(() =>
            {
				ConditionalDebug.Log("アチーブメント" + achievementID + " を送信します。");
				var tcs = new TaskCompletionSource<object>();
                Social.ReportProgress(achievementID, 100d, success =>
                {
					ConditionalDebug.Log((success ? "アチーブメント報告は成功しました" : "アチーブメント報告は失敗しました"));
                    tcs.TrySetResult(null);
                });
                return tcs.Task;
            });
        }
    }
}
