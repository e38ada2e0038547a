namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Predefined positions for use with BannerView.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Positions a banner at the top of the screen.
        /// </summary>
        Top,

        /// <summary>
        /// Positions a banner at the bottom of the screen.
        /// </summary>
        Bottom,
    }
}
