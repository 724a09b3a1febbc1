// Stand-in for Google Mobile Ads (GoogleMobileAds.Api). No ad network is reached and nothing is drawn: every load
// succeeds, a banner is shown or hidden as asked, an interstitial opens and closes when shown. The events come in the
// next frame, as the SDK raises them on the main thread. Calls are recorded (MobileAdsStandIn.Calls).
using System;
using System.Collections.Generic;
using System.Threading;

namespace GoogleMobileAds.Api
{
    /// <summary>The stand-in's record of the calls made.</summary>
    public static class MobileAdsStandIn
    {
        internal static readonly List<string> s_Calls = new List<string>();

        static MobileAdsStandIn()
        {
            UnityEngine.Engine.Resetting += s_Calls.Clear;
        }

        public static IReadOnlyList<string> Calls => s_Calls;

        internal static void Later(Action action)
        {
            var context = SynchronizationContext.Current;
            if (context == null)
            {
                action();
            }
            else
            {
                context.Post(_ => action(), null);
            }
        }
    }

    public static class MobileAds
    {
        public static void Initialize(string appId) => MobileAdsStandIn.s_Calls.Add("Initialize " + appId);
    }

    public class AdRequest
    {
        private AdRequest(List<string> testDevices)
        {
            TestDevices = testDevices;
        }

        public List<string> TestDevices { get; }

        public class Builder
        {
            private readonly List<string> m_TestDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                m_TestDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build() => new AdRequest(new List<string>(m_TestDevices));
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize MediumRectangle = new AdSize(300, 250);
        public static readonly AdSize IABBanner = new AdSize(468, 60);
        public static readonly AdSize Leaderboard = new AdSize(728, 90);
        public static readonly AdSize SmartBanner = new AdSize(0, 0, true);

        public AdSize(int width, int height) : this(width, height, false)
        {
        }

        private AdSize(int width, int height, bool smart)
        {
            Width = width;
            Height = height;
            IsSmartBanner = smart;
        }

        public int Width { get; }

        public int Height { get; }

        public bool IsSmartBanner { get; }
    }

    public enum AdPosition
    {
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center,
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class BannerView
    {
        private readonly string m_AdUnitId;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            m_AdUnitId = adUnitId;
            Size = adSize;
            Position = position;
        }

        public event EventHandler<EventArgs> OnAdLoaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public event EventHandler<EventArgs> OnAdOpening;

        public event EventHandler<EventArgs> OnAdClosed;

        public AdSize Size { get; }

        public AdPosition Position { get; }

        public bool IsLoaded { get; private set; }

        /// <summary>A loaded banner shows until hidden.</summary>
        public bool IsVisible { get; private set; }

        public void LoadAd(AdRequest request)
        {
            MobileAdsStandIn.s_Calls.Add("BannerView.LoadAd " + m_AdUnitId);
            IsVisible = true;
            MobileAdsStandIn.Later(() =>
            {
                IsLoaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Show() => IsVisible = true;

        public void Hide() => IsVisible = false;

        public void Destroy()
        {
            IsVisible = false;
            IsLoaded = false;
        }

        public string MediationAdapterClassName() => null;
    }

    public class InterstitialAd
    {
        private readonly string m_AdUnitId;
        private bool m_Loaded;
        private bool m_Destroyed;

        public InterstitialAd(string adUnitId)
        {
            m_AdUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public event EventHandler<EventArgs> OnAdOpening;

        public event EventHandler<EventArgs> OnAdClosed;

        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request)
        {
            MobileAdsStandIn.s_Calls.Add("InterstitialAd.LoadAd " + m_AdUnitId);
            MobileAdsStandIn.Later(() =>
            {
                if (m_Destroyed)
                {
                    return;
                }
                m_Loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() => m_Loaded && !m_Destroyed;

        /// <summary>A loaded ad opens and the user closes it; an ad shown once is used up.</summary>
        public void Show()
        {
            if (!IsLoaded())
            {
                return;
            }
            MobileAdsStandIn.s_Calls.Add("InterstitialAd.Show " + m_AdUnitId);
            m_Loaded = false;
            MobileAdsStandIn.Later(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Destroy()
        {
            m_Destroyed = true;
            m_Loaded = false;
        }
    }
}
