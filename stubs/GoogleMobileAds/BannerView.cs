// Stand-in for the Google Mobile Ads SDK (BannerView, AdSize, AdRequest): no ad network. The
// banner works through BannerClient, which only records whether a banner is loaded and shown.
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        readonly BannerClient client = new BannerClient();

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            client.CreateBannerView(adUnitId, adSize, position);
        }

        public void LoadAd(AdRequest request) { client.LoadAd(request); }
        public void Show() { client.ShowBannerView(); }
        public void Hide() { client.HideBannerView(); }
        public void Destroy() { client.DestroyBannerView(); }

        // Not the SDK's: what the stand-in's host shows.
        public bool IsShown { get { return client.loaded && client.shown; } }
    }
}

namespace GoogleMobileAds.Common
{
    internal class BannerClient : IGoogleMobileAdsBannerClient
    {
        internal bool loaded, shown;
        public void CreateBannerView(string adUnitId, GoogleMobileAds.Api.AdSize adSize, GoogleMobileAds.Api.AdPosition position) { }
        public void LoadAd(GoogleMobileAds.Api.AdRequest request) { loaded = true; shown = true; }
        public void ShowBannerView() { shown = true; }
        public void HideBannerView() { shown = false; }
        public void DestroyBannerView() { loaded = shown = false; }
    }
}
