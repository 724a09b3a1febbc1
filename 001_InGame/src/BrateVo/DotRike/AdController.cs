/*
 * Drives the game's mobile ads: AdMob supplies a bottom banner and interstitials, and Unity Ads
 * supplies rewarded movies. Initialize must run first. It starts Unity Ads, initializes AdMob,
 * builds the shared ad request from TestDeviceIds and loads the banner with that request. Banner
 * visibility is tracked by a flag that the load handler checks, so the banner stays hidden after
 * loading unless ShowAdMobBanner was already called. Interstitial and reward shows return tasks
 * backed by completion sources that the SDK callbacks complete, and each closed or failed
 * interstitial is destroyed and requested again.
 */
using GoogleMobileAds.Api;
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;

namespace BrateVo.DotRike
{
    public class AdController : MonoBehaviour
    {
        // ads
        private AdRequest _adMobRequest;
        private BannerView _bannerView;
        private bool _isShowAdMobBanner;
        private InterstitialAd _interstitial;
        /// <summary>
        /// Created for each interstitial that is actually shown, and completed with true by the
        /// close handler.
        /// </summary>
        private TaskCompletionSource<bool> _interstitialTcs;

        // move
        [Header("AdMob 広告設定")]
        [Tooltip("iOS用アプリID")]
        public string iOSAppId = "YOUR_ADMOB_IOS_APP_ID";
        [Tooltip("Android用アプリID")]
        public string AndroidAppId = "YOUR_ADMOB_ANDROID_APP_ID";
        [Tooltip("iOS用バナー広告ユニットID")]
        public string iOSBannerId = "YOUR_ADMOB_IOS_BANNER_UNIT_ID";
        [Tooltip("Android用バナー広告ユニットID")]
        public string AndroidBannerId = "YOUR_ADMOB_ANDROID_BANNER_UNIT_ID";
        [Tooltip("iOS用インタースティシャル広告ユニットID")]
        public string iOSInterstitialId = "YOUR_ADMOB_IOS_INTERSTITIAL_UNIT_ID";
        [Tooltip("Android用インタースティシャル広告ユニットID")]
        public string AndroidInterstitialId = "YOUR_ADMOB_ANDROID_INTERSTITIAL_UNIT_ID";
        [Tooltip("インタースティシャル広告読み込み失敗時のリトライ間隔（秒）")]
        public long InterstitialLoadRetryIntervalSeconds = 30;

        /// <summary>
        /// Must be at least 1, because the show path takes the count modulo this value and zero
        /// would throw DivideByZeroException. With 1, every ready interstitial is shown.
        /// </summary>
        [Tooltip("インタースティシャル広告を何回に１回表示するか")]
        public int InterstitialFrequencyCap = 1;

        /// <summary>
        /// Read only when CreateAdMobRequest builds the request, so IDs added later by
        /// AddTestDevice reach requests only if the request is built again.
        /// </summary>
        public string[] TestDeviceIds = {
            "YOUR_TEST_DEVICE_ID",
        };
        /// <summary>
        /// Starts at -1 so the first show call lands on 0 and shows. With a cap of 3 the count runs
        /// 0, 1, 2, 0, so the first ready call shows and then every third one does.
        /// </summary>
        private int _interstitialCount = -1;

        internal void Initialize(bool isSmartBanner)
        {
            InitializeUnityAds();
            // AdMob
            AdMobInitialize();
            // RequestAdMobBanner loads with _adMobRequest, so it has to follow AdMobInitialize,
            // which builds that request.
            RequestAdMobBanner(isSmartBanner);
        }

        private void CreateAdMobRequest()
        {
            var builder = new AdRequest.Builder();
            // Each entry is registered as a test device; an empty array yields a plain request.
            foreach (var id in TestDeviceIds)
            {
                builder = builder.AddTestDevice(id);
            }
            _adMobRequest = builder.Build();
        }

        private void AdMobInitialize()
        {
            // The Android app ID is passed on every platform, and the shared request is built only
            // after initialization.
            MobileAds.Initialize(AndroidAppId);
            CreateAdMobRequest();
        }

        private void RequestAdMobBanner(bool isSmartBanner)
        {
            var adUnitId = "unexpected_platform";
            // The placeholder is overwritten at once, so the banner always uses AndroidBannerId.
            adUnitId = AndroidBannerId;

            // Smart banners size themselves to the screen width, while Banner uses the fixed
            // standard size; both are anchored at the bottom.
            _bannerView = new BannerView(
                adUnitId,
                isSmartBanner ? AdSize.SmartBanner : AdSize.Banner,
                AdPosition.Bottom);

            // 広告のロード終了ハンドラを登録
            _bannerView.OnAdLoaded += OnAdMobBannerLoaded;

            _bannerView.LoadAd(_adMobRequest);
        }

        /// <summary>
        /// 広告の高さをDP指定から計算する
        /// </summary>
        /// <param name="dp">DP</param>
        /// <returns>高さ（ピクセル）</returns>
        private static int CalculateBannerHeight(int dp)
        {
            // dp scales both the thresholds and the result. Example: height 1920 and dp 3 give
            // limits 1200 and 2160, so the middle branch returns 150 pixels.
            if (Screen.height <= 400 * dp)
            {
                return 32 * dp;
            }
            if (Screen.height <= 720 * dp)
            {
                return 50 * dp;
            }
            return 90 * dp;
        }

        /// <summary>
        /// バナー広告のY座標をDP指定から計算する
        /// </summary>
        /// <param name="dp">DP</param>
        /// <returns>Y座標（DP）</returns>
        private static int CalculateBannerPositionDpY(int dp)
        {
            //---------
            //---広告---
            //--------- ← 半分
            // サイズ付きでバランス良く配置できるのが下記の計算でした。
            return Mathf.RoundToInt((Screen.height / 2 + Screen.width * 7.26f / 9f - CalculateBannerHeight(dp) / 2) / dp);
        }

        /// <summary>
        /// Builds a fresh interstitial on each call and subscribes both handlers before loading. It
        /// is called from the close handler and the load-retry coroutine.
        /// </summary>
        private void RequestAdMobInterstitial()
        {
            var adUnitId = "unexpected_platform";
            adUnitId = AndroidInterstitialId;

            _interstitial = new InterstitialAd(adUnitId);
            // ロードが失敗した時のコールバック
            _interstitial.OnAdFailedToLoad += OnAdMobInterstitialLoadFailed;
            // 広告が閉じた時のコールバック
            _interstitial.OnAdClosed += OnAdMobInterstitialClosed;
            _interstitial.LoadAd(_adMobRequest);
        }

        /// <summary>
        /// AdMOb検証用のデバイスのハッシュ値を出力する
        /// </summary>
        private void AddTestDevice()
        {
            // Any failure, such as running where the Android Java classes are unavailable, is
            // swallowed and leaves TestDeviceIds unchanged.
            try
            {
                var cResolver = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
                    .GetStatic<AndroidJavaObject>("currentActivity")
                    .Call<AndroidJavaObject>("getContentResolver");
                // Reads the Settings.Secure android_id string through the current activity's
                // content resolver.
                var androidId = new AndroidJavaClass("android.provider.Settings$Secure")
                    .CallStatic<string>("getString", cResolver, "android_id");
                var deviceId = MD5(androidId).ToUpper();
                ConditionalDebug.Log($"============= This device ID={deviceId}, AndroidID={androidId}");
                // AdMobテスト用デバイスID追加
                AddDeviceId(deviceId);
            }
            catch (Exception)
            {
            }
        }

        private void AddDeviceId(string id)
        {
            if (!TestDeviceIds.Contains(id))
            {
                // Arrays have a fixed size, so a new array with the ID appended replaces the old
                // one; the check above skips duplicates.
                TestDeviceIds = TestDeviceIds.ToList().Concat(id.Singleton()).ToArray();
            }
        }

        private string MD5(string source)
        {
            var md5 = System.Security.Cryptography.MD5.Create();
            var ret = md5.ComputeHash(Encoding.UTF8.GetBytes(source));
            md5.Clear();
            // BitConverter renders bytes as XX-XX-…; removing the hyphens leaves 32 hex characters
            // for MD5's 16 bytes.
            return BitConverter.ToString(ret).Replace("-", string.Empty);
        }

        private void OnAdMobBannerLoaded(object sender, EventArgs e)
        {
            // Unsubscribes so only the first load event is handled, and later load events do not
            // re-hide a banner that was shown.
            _bannerView.OnAdLoaded -= OnAdMobBannerLoaded;
            if (!_isShowAdMobBanner)
            {
                HideAdMobBanner();
            }
        }
        
        public bool IsShowAdMobBanner => _isShowAdMobBanner;

        public void ShowAdMobBanner()
        {
            // Until Initialize creates the banner, this method and HideAdMobBanner do nothing and
            // leave the flag unchanged.
            if (_bannerView == null)
            {
                return;
            }
            _bannerView.Show();
            _isShowAdMobBanner = true;
        }

        public void HideAdMobBanner()
        {
            if (_bannerView == null)
            {
                return;
            }
            _bannerView.Hide();
            _isShowAdMobBanner = false;
        }

        Stopwatch _stopWatch = new Stopwatch();

        public Task<bool> ShowAdMobInterstitialAsync(CancellationToken ct)
        {
            // An interstitial that is missing or not yet loaded yields false without advancing the
            // frequency count.
            if (_interstitial == null || !_interstitial.IsLoaded())
            {
                return Task.FromResult(false);
            }
            _interstitialCount = (_interstitialCount + 1) % InterstitialFrequencyCap;
            if (_interstitialCount == 0)
            {
                _interstitialTcs = new TaskCompletionSource<bool>();
                ct.Register(_interstitialTcs);
                _interstitial.Show();
                return _interstitialTcs.Task;
            }
            // Calls skipped by the frequency cap report true, the same as a shown ad.
            return Task.FromResult(true);
        }

        private void OnAdMobInterstitialLoadFailed(object sender, AdFailedToLoadEventArgs e)
        {
            ConditionalDebug.Log($"AdMob interstitial ad load error:{e.Message}");
            // Each load failure starts its own retry coroutine.
            StartCoroutine(AdMobLoadRetryIterator());
        }

        private IEnumerator AdMobLoadRetryIterator()
        {
            do
            {
                // Waits one full interval before the first reachability check.
                yield return new WaitForSeconds(InterstitialLoadRetryIntervalSeconds);
            } while (Application.internetReachability == NetworkReachability.NotReachable);
            if (_interstitial != null)
            {
                // The failed ad object is destroyed before a new one replaces it.
                _interstitial.Destroy();
            }
            RequestAdMobInterstitial();
        }

        private void OnAdMobInterstitialClosed(object sender, EventArgs e)
        {
            if (_interstitialTcs != null)
            {
                // TrySetResult does not throw if the source was already completed.
                _interstitialTcs.TrySetResult(true);
            }
            if (_interstitial != null)
            {
                _interstitial.Destroy();
            }
            // Loading the next interstitial right away keeps one ready for the next show call.
            RequestAdMobInterstitial();
        }

        public bool IsMovieRewardReady => IsUnityAdsReady;

        public Task<bool> ShowMovieRewardAsync(CancellationToken ct)
        {
            return ShowUnityAdsMovieRewardAsync(ct).OnSuccessWithTask(r => Task.FromResult(r));
        }


        #region UnityAds

        [Header("UnityAds設定")]
        [Tooltip("GAME_ID (IOS)")]
        public const string UnityAdsIosGameId = "YOUR_UNITY_ADS_IOS_GAME_ID";
        [Tooltip("GAME_ID (ANDROID)")]
        public const string UnityAdsAndroidGameId = "YOUR_UNITY_ADS_ANDROID_GAME_ID";

        private static string _movieRewardId;
        private static string _movieInterstitialId;

        private string _movieRewardAdKey;
        private string _movieInterstitialAdKey;

        private bool _movieRewardFinisihed;
        private bool _movieInterstitialFinisihed;
        private TaskCompletionSource<bool> _movieRewardTcs;
        private TaskCompletionSource<bool> _moveInterstitialTcs;

        private void InitializeUnityAds()
        {
            if(!Advertisement.isSupported)
            {
                return;
            }
            // Test mode is off, and the Android game ID is used.
            var isTestMode = false;
            Advertisement.Initialize(UnityAdsAndroidGameId, isTestMode);
        }

        /// <summary>
        /// IsReady without an argument checks the default placement.
        /// </summary>
        private bool IsUnityAdsReady => Advertisement.isSupported && Advertisement.IsReady();

        private Task<bool> ShowUnityAdsMovieRewardAsync(CancellationToken ct)
        {
            if(!IsUnityAdsReady)
            {
                return Task.FromResult(false);
            }
            _movieRewardTcs = new TaskCompletionSource<bool>();
            ct.Register(_movieRewardTcs);
            Action<ShowResult> callback = result =>
            {
                // Finished and Skipped both complete with true; Failed and any result not listed
                // complete with false.
                switch (result)
                {
                    case ShowResult.Finished:
                        // スキップなしで再生終了
                        _movieRewardTcs.SetResult(true);
                        break;
                    case ShowResult.Skipped:
                        // 途中でスキップ
                        _movieRewardTcs.SetResult(true);
                        break;

                    default:
                    case ShowResult.Failed:
                        // 失敗
                        _movieRewardTcs.SetResult(false);
                        break;

                }
            };
            Advertisement.Show(null, new ShowOptions
            {
                resultCallback = callback
            });
            // This task completes later, from the result callback.
            return _movieRewardTcs.Task;
        }

        #endregion
    }
}
