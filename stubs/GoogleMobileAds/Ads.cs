// Stand-in for Google Mobile Ads (GoogleMobileAds.Api). No ad network is reached and nothing is drawn: every load
// succeeds, a banner is shown or hidden as asked, an interstitial opens and closes when shown. The events come in the
// next frame, as the SDK raises them on the main thread.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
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
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            Size = adSize;
            Position = position;
        }

        public event EventHandler<EventArgs> OnAdLoaded;

        public AdSize Size { get; }

        public AdPosition Position { get; }

        public bool IsLoaded { get; private set; }

        /// <summary>A loaded banner shows until hidden.</summary>
        public bool IsVisible { get; private set; }

        public void LoadAd(AdRequest request)
        {
            IsVisible = true;
            UnityEngine.Engine.Later(() =>
            {
                IsLoaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Show() => IsVisible = true;

        public void Hide() => IsVisible = false;
    }

    public class InterstitialAd
    {
        private bool m_Loaded;
        private bool m_Destroyed;

        public InterstitialAd(string adUnitId)
        {
        }

        public event EventHandler<EventArgs> OnAdLoaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public event EventHandler<EventArgs> OnAdOpening;

        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            UnityEngine.Engine.Later(() =>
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
            m_Loaded = false;
            UnityEngine.Engine.Later(() =>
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
