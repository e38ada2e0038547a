using GoogleMobileAds.Api;

/// <summary>
/// One bottom banner for the whole game, created and loaded the first time; the scenes then show
/// or hide it.
/// </summary>
public static class AdMobBannerController
{
    public static BannerView bannerView;

    public static void BannerViewLoad()
    {
        if (bannerView != null)
        {
            return;
        }
        bannerView = new BannerView("YOUR_AD_UNIT_ID", AdSize.Banner, AdPosition.Bottom);
        bannerView.LoadAd(new AdRequest.Builder().Build());
    }
}
