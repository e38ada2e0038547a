using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // API for a native BannerView instance.
    internal interface IGoogleMobileAdsBannerClient
    {
        // Creates a new banner view.
        void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

        // Loads a new ad with the given request.
        void LoadAd(AdRequest request);

        // Shows the BannerView.
        void ShowBannerView();

        // Hides the BannerView.
        void HideBannerView();

        // Deallocates the BannerView.
        void DestroyBannerView();
    }
}
