// Stand-in for Google Mobile Ads (GoogleMobileAds.Api). No ad network is reached and nothing is drawn: every load
// succeeds, an interstitial opens and closes when shown. The events come in the next frame, as the SDK raises them
// on the main thread.
using System;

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
        private AdRequest()
        {
        }

        public class Builder
        {
            public Builder AddTestDevice(string deviceId) => this;

            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
        public static readonly AdSize SmartBanner = new AdSize();

        private AdSize()
        {
        }
    }

    public enum AdPosition
    {
        Bottom,
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public event EventHandler<EventArgs> OnAdLoaded;

        public void LoadAd(AdRequest request) => UnityEngine.Engine.Later(() => OnAdLoaded?.Invoke(this, EventArgs.Empty));

        public void Show()
        {
        }

        public void Hide()
        {
        }
    }

    public class InterstitialAd
    {
        private bool m_Loaded;
        private bool m_Destroyed;

        public InterstitialAd(string adUnitId)
        {
        }

        /// <summary>Never raised: every load succeeds.</summary>
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request) => UnityEngine.Engine.Later(() => m_Loaded = true);

        public bool IsLoaded() => m_Loaded && !m_Destroyed;

        /// <summary>A loaded ad opens and the user closes it; an ad shown once is used up.</summary>
        public void Show()
        {
            if (!IsLoaded())
            {
                return;
            }
            m_Loaded = false;
            UnityEngine.Engine.Later(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }

        public void Destroy() => m_Destroyed = true;
    }
}
