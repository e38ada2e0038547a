/*
 * Declares the lifecycle notifications an implementer fires: loaded, failed with a message,
 * opened, closing, closed and left application.
 */
namespace GoogleMobileAds.Common
{
    // API to handle ad lifecycle notifications.
    internal interface IAdListener
    {
        void FireAdLoaded();

        void FireAdFailedToLoad(string message);

        void FireAdOpened();

        void FireAdClosing();

        void FireAdClosed();

        void FireAdLeftApplication();
    }
}
