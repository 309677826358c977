// Stand-in for the mobile ad service (ads are not rebuilt): an interstitial loads at once, and
// showing it closes it at once and raises OnAdClosed. An interstitial is used once: after it is
// shown or destroyed it loads no other ad.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd
    {
        bool loaded, used;
        /// <summary>For the tests: how many ads have been shown.</summary>
        public static int Shown;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) => loaded = !used;
        public bool IsLoaded() => loaded;
        public void Destroy() { loaded = false; used = true; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            used = true;
            Shown++;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
