/*
 * Wraps AdController with game-level rules. Banner visibility respects HomeModel's HideAdBanner
 * flag, and rewarded movies run as a coroutine exposed as a Task. A reward request first checks
 * for a controller, network reachability and ad readiness, showing dialogs through DialogGroup
 * where a message applies. It then plays the ad behind the loading overlay with audio muted. Push
 * and Pop save and restore whether the banner was visible around screens that must not show it.
 */
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.Game;
using SystemAsync;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.Networking;
using BrateVo.DotRike.Pages;
using WelneLio;

namespace BrateVo.DotRike
{
    public class AdManager
    {
        private HomeModel _homeModel;
        private AdController _adController;
        private DialogGroup _dialogGroup;
        private ILoading _loading;

        public bool IsMovieRewardReady => _adController.IsMovieRewardReady;

        public enum AdType
        {
            DungeonSalvage,
            Meat,
            ExpeditionCompleteInstantly,
            Medal,
            ExpBoost,
            Continue,
        }

        public AdManager(
            GameModel game,
            AdController adController,
            DialogGroup dialogGroup,
            ILoading loading)
        {
            // HomeModel is the only part of the game model that is kept.
            this._homeModel = game.HomeModel;
            this._adController = adController;
            this._dialogGroup = dialogGroup;
            this._loading = loading;
        }

        public bool ShouldShowAdBannerInDungeon()
        {
            if (_homeModel.HideAdBanner.Item)
            {
                return false;
            }

            // The dungeon banner is never shown when the system language is Japanese.
            if (Application.systemLanguage == SystemLanguage.Japanese)
            {
                return false;
            }

            return true;
        }

        public Task<bool> ShowMovieRewardAsync(AdType adType, string soldOutMessage, CancellationToken ct)
        {
            return TaskHelper.StartCoroutine<bool>(c => ShowMovieRewardIterator(c, adType, soldOutMessage, ct));
        }

        private IEnumerator ShowMovieRewardIterator(Action<bool> setResult, AdType adType, string soldOutMessage, CancellationToken ct)
        {
            if (_adController == null)
            {
                // With no controller, the flow reports true without showing anything.
                setResult(true);
                yield break;
            }

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // The network error dialog appears only when a sold-out message was passed; the
                // result is false either way.
                if (!string.IsNullOrEmpty(soldOutMessage))
                {
                    yield return _dialogGroup.ShowAsync(TermDefinition.Common.Error, TermDefinition.AdManager.NetworkNotReachable);
                }
                setResult(false);
                yield break;
            }

            if (!_adController.IsMovieRewardReady)
            {
                if (!string.IsNullOrEmpty(soldOutMessage))
                {
                    yield return _dialogGroup.ShowAsync(soldOutMessage);
                }
                // An ad that is not ready reports true, after showing the sold-out message if
                // there is one.
                setResult(true);
                yield break;
            }
            // The analytics event is sent once the inner flow, including its dialogs, has
            // finished, whatever the ad result.
            yield return ShowMovieRewardIterator(setResult, ct);

            // Unity analytics event
            UnityEngine.Analytics.Analytics.CustomEvent("MovieReward " + adType.ToString());
        }

        private IEnumerator ShowMovieRewardIterator(Action<bool> setResult, CancellationToken ct)
        {
            // The ad is started before the volume is muted; the task is then awaited under the
            // loading overlay, and the saved volume is restored afterwards.
            Task<bool> t = _adController.ShowMovieRewardAsync(ct);
            var soundVolume = AudioListener.volume;
            //広告中は音を消す
            AudioListener.volume = 0;
            yield return _loading.LoadingOn(_ => t);
            AudioListener.volume = soundVolume; // 戻す

            // A faulted task counts as false. The controller completes with false on a failed
            // Unity Ads show, because skips count as true there.
            bool result = !t.IsFaulted && t.Result;
            setResult(result);
            if (result)
            {
                yield break;
            }

            if (!t.IsFaulted)
            {
                // ユーザが途中でスキップした場合
                yield return _dialogGroup.ShowAsync(TermDefinition.Common.Error, TermDefinition.Common.PlayAdvertisingMovieErrorMessage);
            }
            else
            {
                // 何らかの理由でスキップした場合
                yield return _dialogGroup.ShowAsync(string.Format(TermDefinition.Common.SkipAdvertisingMovieMessage));
            }
        }

        public void ShowAdBanner()
        {
            if (_adController != null)
            {
                if (!_homeModel.HideAdBanner.Item)
                {
                    _adController.ShowAdMobBanner();
                }
            }
        }

        public void HideAdBanner()
        {
            if (_adController != null)
            {
                _adController.HideAdMobBanner();
            }
        }

        public void PushAndHideAdBanner()
        {
            // A single saved flag, not a stack. If Push is called twice, the second call records
            // false because the first already hid the banner, so Pop will not show it again.
            _isShowAdMobBanner = _adController != null && _adController.IsShowAdMobBanner;
            HideAdBanner();
        }

        public void PopAndShowAdBanner()
        {
            // Pop shows the banner without the HideAdBanner check that ShowAdBanner applies.
            if (_isShowAdMobBanner)
            {
                if (_adController != null)
                {
                    _adController.ShowAdMobBanner();
                }
            }
        }

        private bool _isShowAdMobBanner;
    }
}
